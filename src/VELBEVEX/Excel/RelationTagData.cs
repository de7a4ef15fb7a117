/*
 * Holds a list of serializable rows as a Unity asset, each row pairing two character IDs with a
 * relation string. Param keeps its values in private serialized fields so Unity saves them, and
 * exposes them only through plain get/set properties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Excel
{
    public class RelationTagData : ScriptableObject
    {
        public List<Param> param = new List<Param>();

        [System.Serializable]
        public  class Param
        {
            [SerializeField]
            private int characterID_1;
            [SerializeField]
            private int characterID_2;
            [SerializeField]
            private string relation;

            public int CharacterID_1
            {
                get { return characterID_1; }
                set { characterID_1 = value; }
            }

            public int CharacterID_2
            {
                get { return characterID_2; }
                set { characterID_2 = value; }
            }

            public string Relation
            {
                get { return relation; }
                set { relation = value; }
            }

            /// <summary>
            /// Copies all three fields from another row; being virtual, a subclass can extend the
            /// copy.
            /// </summary>
            public virtual void SetData(Param param)
            {
                this.characterID_1 = param.characterID_1;
                this.characterID_2 = param.characterID_2;
                this.relation = param.relation;
            }
        }
    }

}
