/*
 * Carries the killer-trick choice for one character: the trick ID, the character using it and up
 * to two targets. These are kept in private fields that Unity serializes through [SerializeField]
 * and can be overwritten with Set. UseKillerTrickArray holds several such choices in a public
 * array.
 */
using System;
using UnityEngine;


namespace ValdeNor.Menu
{
    /// <summary>
    /// 使用するキラートリックデータ
    /// </summary>
    [Serializable]
    public class UseKillerTrick
    {
        /// <summary>
        /// Each field starts at -1 until a constructor or Set writes it.
        /// </summary>
        [SerializeField]
        private int killer_trick_id = -1;

        [SerializeField]
        private int character_id = -1;

        [SerializeField]
        private int target_id1 = -1;

        [SerializeField]
        private int target_id2 = -1;

        /// <summary>
        /// 使用するキラートリックの情報
        /// </summary>
        public UseKillerTrick(int killerTrickID, int chara, int target1, int target2 = 0)
        {
            killer_trick_id = killerTrickID;

            character_id = chara;

            target_id1 = target1;

            // An omitted second target becomes 0, not the -1 field default.
            target_id2 = target2;

        }

        /// <summary>
        /// 使用するキラートリックのID
        /// </summary>
        public int KillerTrickId
        {
            // Only the trick ID can be read from outside; the character and target fields have no
            // getters.
            get
            {
                return killer_trick_id;
            }
        }

        /// <summary>
        /// 使用するキラートリックの情報セット
        /// </summary>
        public void Set(int killerTrickID, int chara, int target1, int target2 = 0)
        {
            killer_trick_id = killerTrickID;

            character_id = chara;

            target_id1 = target1;

            target_id2 = target2;

        }

    }

    /// <summary>
    /// 使用するキラートリックデータ
    /// </summary>
    public class UseKillerTrickArray
    {
        public UseKillerTrick[] useKillerTrick;

        /// <summary>
        /// 使用するキラートリックの情報
        /// </summary>
        public UseKillerTrickArray()
        {

        }

        /// <summary>
        /// Finalizer: it clears the array slots when the array exists and then drops the array.
        /// </summary>
        ~UseKillerTrickArray()
        {
            if (useKillerTrick != null)
            {
                for (int i = 0; i < useKillerTrick.Length; i++)
                {
                    useKillerTrick[i] = null;
                }
            }
            useKillerTrick = null;
        }
    }
}
