/*
 * Bundles the S, M, L and cut-in sprites of one card with a flag telling whether they are filled.
 * SetData copies another instance's sprite references in and sets IsCached, and Release clears all
 * four sprites and the flag. GetCardSprite maps a size to one of the sprites.
 */
using UnityEngine;

namespace ValdeNor.Card
{
    /// <summary>
    /// インデックス表示用の全サイズのカード画像を格納するデータ
    /// </summary>
    public class CardResourceData : ScriptableObject
    {
        [Header("アイコン用のSサイズ")]
        [SerializeField]
        private Sprite spriteS;

        [Header("カード一覧で表示されるMサイズ")]
        [SerializeField]
        private Sprite spriteM;

        [Header("カード詳細画面で表示されるLサイズ")]
        [SerializeField]
        private Sprite spriteL;

        [Header("キラートリックカットインで表示される")]
        [SerializeField]
        private Sprite spriteCutin;

        #region Setter & Getter

        public Sprite SpriteS { get { return spriteS; } set { spriteS = value; } }
        public Sprite SpriteM { get { return spriteM; } set { spriteM = value; } }
        public Sprite SpriteL { get { return spriteL; } set { spriteL = value; } }
        public Sprite SpriteCutin { get { return spriteCutin; } set { spriteCutin = value; } }
        /// <summary>
        /// Not serialized, so a new instance starts false, and only SetData sets it to true.
        /// </summary>
        public bool IsCached { get; private set; }

        #endregion

        /// <summary>
        /// Copies references, not sprite data, so the source still points at the same sprites.
        /// </summary>
        public void SetData(CardResourceData data)
        {
            IsCached = true;
            spriteS = data.spriteS;
            spriteM = data.spriteM;
            spriteL = data.spriteL;
            spriteCutin = data.spriteCutin;
        }

        public Sprite GetCardSprite(CardSizeType type)
        {
            switch (type)
            {
                case CardSizeType.S:
                    return spriteS;
                case CardSizeType.M:
                    return spriteM;
                case CardSizeType.L:
                    return spriteL;
                case CardSizeType.Cutin:
                    return spriteCutin;
            }
            // L1, L2 and LL have no field here, so they return null, like any other unlisted
            // value.
            return null;
        }

        public void Release()
        {
            IsCached = false;
            spriteS = null;
            spriteM = null;
            spriteL = null;
            spriteCutin = null;
        }
    }

    public enum CardSizeType
    {
        S,      //アイコン用
        M,      //カード一覧のカード
        L,      //カード詳細のカード
        Cutin,  //キラートリックカットイン用
        /// <summary>
        /// L1, L2 and LL are served as a single Sprite through CardResourceType.Large instead of
        /// through CardResourceData.
        /// </summary>
        L1,
        L2,
        LL,
    }

    public enum CardResourceType
    {
        Default,
        Large,
    }
}
