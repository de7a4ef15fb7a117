/*
 * Holds one character's soul-link progress: a character ID, a level, the experience gathered and
 * the experience needed for the next level. It is filled either from a network SoulLinkData record
 * or from plain values. The constructors and both Set overloads assign all four properties.
 * UpdateData changes only level and experience and keeps the character ID.
 */
using UnityEngine;
using VELBEVEX.Network.Common;
using ValdeNor.Team;

namespace ValdeNor.Character
{
    public class SoulLinkData
    {
        public SoulLinkData(VELBEVEX.Network.Common.CharacterData.SoulLinkData data)
        {
            // The record's numeric CharacterId is cast straight to the enum, and its SoulLink and
            // NextMaxExp fields become Level and NeedExp.
            CharacterID = (CommonEnums.CharacterID)data.CharacterId;
            Level = data.SoulLink;
            CurrentExp = data.CurrentExp;
            NeedExp = data.NextMaxExp;
        }

        public SoulLinkData(CommonEnums.CharacterID charaID, int level, int currentExp, int needExp)
        {
            CharacterID = charaID;
            Level = level;
            CurrentExp = currentExp;
            NeedExp = needExp;
        }

        public CommonEnums.CharacterID CharacterID { get; private set; }
        public int Level { get; private set; }
        public int CurrentExp { get; private set; }
        public int NeedExp { get; private set; }

        public void Set(VELBEVEX.Network.Common.CharacterData.SoulLinkData data)
        {
            CharacterID = (CommonEnums.CharacterID)data.CharacterId;
            Level = data.SoulLink;
            CurrentExp = data.CurrentExp;
            NeedExp = data.NextMaxExp;
        }

        public void Set(CommonEnums.CharacterID charaID, int level, int currentExp, int needExp)
        {
            CharacterID = charaID;
            Level = level;
            CurrentExp = currentExp;
            NeedExp = needExp;
        }

        public void UpdateData(int level, int currentExp, int needExp) {
          this.Level = level;
          this.CurrentExp = currentExp;
          this.NeedExp = needExp;
        }
    }
}
