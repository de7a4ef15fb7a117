/*
 * Holds one unlock requirement from the network data: which item is needed and how many.
 */
using VELBEVEX.Network;

namespace ValdeNor.SkillTree
{
    public class SkillTreeOpenData
    {
        public SkillTreeOpenData(CommonSkillTree.NeedOpenData data)
        {
            ItemID      = data.ItemId;
            ItemValue   = data.NeedValue;
        }

        public int ItemID { get; set; }
        public int ItemValue { get; set; }
    }
}
