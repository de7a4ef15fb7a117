/*
 * Serializable story data: a list wraps an array of entries, each giving a killer trick's ID,
 * name, long-press and trio flags and a character ID. Unity serialization fills their private
 * fields, and read-only properties expose them.
 */
using System;
using UnityEngine;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// ストーリーで使用する必殺技リスト
    /// </summary>
    [Serializable]
    public class StoryPlayerKillerTrickList
    {
        public StoryPlayerKillerTrickList()
        {
        }

        /// <summary>
        /// 必殺技リスト
        /// </summary>
        public StoryPlayerKillerTrick[] KillerTricks => killerTricks;

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~StoryPlayerKillerTrickList()
        {
            if (killerTricks != null)
            {
                for (int i = 0; i < killerTricks.Length; ++i)
                {
                    KillerTricks[i] = null;
                }
            }
        }

        /// <summary>
        /// The property returns this same array, not a copy, so writing an element through
        /// KillerTricks changes the stored list.
        /// </summary>
        [SerializeField]
        private StoryPlayerKillerTrick[] killerTricks;
    }

    /// <summary>
    /// ストーリーで使用する必殺技情報
    /// </summary>
    [Serializable]
    public class StoryPlayerKillerTrick
    {
        public StoryPlayerKillerTrick()
        {
        }

        /// <summary>
        /// 必殺技ID
        /// </summary>
        public int KillerTrickID => killerTrickID;

        /// <summary>
        /// 必殺技の名前
        /// </summary>
        public string KillerTrickName => killerTrickName;

        /// <summary>
        /// 長押し専用か
        /// </summary>
        public bool IsLong => isLong;

        /// <summary>
        /// 三人技かどうか
        /// </summary>
        public bool IsTrio => isTrio;

        /// <summary>
        /// キャラクターID
        /// </summary>
        public int CharacterID => characterID;

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~StoryPlayerKillerTrick()
        {
            this.killerTrickName = null;
        }

        [SerializeField]
        private int killerTrickID;
        [SerializeField]
        private string killerTrickName;
        [SerializeField]
        private bool isLong;
        [SerializeField]
        private bool isTrio;
        /// <summary>
        /// A plain int, not the CommonEnums.CharacterID enum used by the killer-trick classes, so
        /// it needs a cast before use with them.
        /// </summary>
        [SerializeField]
        private int characterID;
    }
}
