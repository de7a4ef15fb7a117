using UnityEngine;

namespace ValdeNor.UI {
    /// <summary>
    /// カード一覧並び順
    /// ※enum削除・追加時はCardListSortTypeTable実装を確認
    /// </summary>
    public enum CardListSortOptions {
        /// <summary>ゲット日時(降順)</summary>
        ObtainedNew = 0,

        /// <summary>ゲット日時(昇順)</summary>
        ObtainedOld = 1,

        /// <summary>レアリティ(降順)</summary>
        HighRarity = 2,

        /// <summary>レアリティ(昇順)</summary>
        LowRarity = 3,

        /// <summary>パラメータ(降順)</summary>
        HighParameter = 4,

        /// <summary>パラメータ(昇順)</summary>
        LowParameter = 5,
    }
}
