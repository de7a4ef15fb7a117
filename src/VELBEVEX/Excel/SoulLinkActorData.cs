/*
 * Holds a list of serializable rows as a Unity asset, each row giving a character ID, a facial ID
 * and a pose name. The private fields carry SerializeField so Unity stores them, and the
 * properties only read and write them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Excel
{
    public class SoulLinkActorData : ScriptableObject
    {
        public List<Param> param = new List<Param>();

        [System.Serializable]
        public  class Param
        {
            [SerializeField]
            private int characterID;
            [SerializeField]
            private int facialID;
            [SerializeField]
            private string poseName;

            public int CharacterID
            {
                get { return characterID; }
                set { characterID = value; }
            }

            public int FacialID
            {
                get { return facialID; }
                set { facialID = value; }
            }

            public string PoseName
            {
                get { return poseName; }
                set { poseName = value; }
            }

            /// <summary>
            /// Overwrites this row's three fields with those of the given row, field by field.
            /// </summary>
            public virtual void SetData(Param param)
            {
                this.characterID = param.characterID;
                this.facialID = param.facialID;
                this.poseName = param.poseName;
            }
        }
    }

}
