/*
 * A Unity ScriptableObject asset that holds a serialized list of rows, each tying a character ID
 * to a background ID and a left-or-right value. Unity serializes each row's private fields, and
 * the public properties read and write those same fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.Excel
{
    /// <summary> 
    /// CharacterRoomBgDataクラス
    /// </summary>
    public class CharacterRoomBgData : ScriptableObject
    {
        public List<Param> param = new List<Param> ();

        [Serializable]
        public class Param
        {
            [SerializeField]
            private int characterID;
            [SerializeField]
            private int bgId;
            [SerializeField]
            private int leftOrRight;

            public int CharacterID
            {
                get
                {
                    return characterID;
                }
                set
                {
                    characterID = value;
                }
            }
            public int BgId
            {
                get
                {
                    return bgId;
                }
                set
                {
                    bgId = value;
                }
            }
            public int LeftOrRight
            {
                get
                {
                    return leftOrRight;
                }
                set
                {
                    leftOrRight = value;
                }
            }
            /// <summary>
            /// Copies all three fields from the given row into this one, so a null argument throws;
            /// being virtual, a subclass can override it to copy more.
            /// </summary>
            public virtual void SetData (Param param)
            {
                characterID = param.characterID;
                bgId = param.bgId;
                leftOrRight = param.leftOrRight;
            }
        }
    }
}
