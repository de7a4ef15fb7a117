/*
 * A small mutable value that pairs a character ID with an active-sign flag, both settable after
 * construction.
 */
namespace ValdeNor.Mission
{
    public struct MissionCharacterInfo
    {
        public MissionCharacterInfo(int id, bool isActiveSign)
        {
            CharacterID = id;
            IsActiveSign = isActiveSign;
        }

        public int CharacterID { get; set; }
        public bool IsActiveSign { get; set; }
    }
}
