/*
 * Copies one panel record from the network layer into a local object, converting the numeric
 * reward and story codes into their enums. The grid position and the link to the previous panel's
 * ID are kept as plain ints.
 */
using VELBEVEX.Network;

namespace ValdeNor.SkillTree
{
    public class PanelData
    {
        public PanelData(CommonSkillTree.PanelData data)
        {
            PosX            = data.PosX;
            PosY            = data.PosY;
            PrevPanelID     = data.PrevPanelId;
            // A plain cast, so a code with no matching RewardType member is kept as an unnamed
            // enum value rather than rejected.
            RewardType      = (RewardType)data.RewardType;
            RewardValue     = data.RewardValue;
            RewardName      = data.RewardName;
            StoryType       = (Story.StoryType)data.StoryType;
            StoryNumber     = data.StoryNumber;
        }

        public int PosX { get; set; }
        public int PosY { get; set; }
        public int PrevPanelID { get; set; }
        public RewardType RewardType { get; set; }
        public int RewardValue { get; set; }
        public string RewardName { get; set; }
        public Story.StoryType StoryType { get; set; }
        public int StoryNumber { get; set; }
    }
}
