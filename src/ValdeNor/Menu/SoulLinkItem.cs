/*
 * Models soul-link progress for the result screen. ResultSoulLinkList groups one character with
 * its targets, and each TargetSoulLinkList holds one target's before and after level and
 * experience plus a table of SoulLinkTable steps (level, required experience). The response-driven
 * constructors fill the after values and the step table, and BridgeResultData later fills the
 * before values from local data. The other constructors take values directly and leave the step
 * table or the target array null.
 */
using ValdeNor.Character;
using ResultSoulLinkData = VELBEVEX.Network.DanceResult.ResponseBody.BasicData.ResultSoulLinkData;
using TargetSoulLinkData = VELBEVEX.Network.DanceResult.ResponseBody.BasicData.ResultSoulLinkData.TargetSoulLinkData;
using SoulLinkTableData = VELBEVEX.Network.DanceResult.ResponseBody.BasicData.ResultSoulLinkData.TargetSoulLinkData.SoulLinkTableData;


namespace ValdeNor.Menu
{
    /// <summary>
    /// ソウルリンク
    /// </summary>
    public class SoulLinkTable
    {
        public SoulLinkTable(SoulLinkTableData data)
        {
            SoulLinkLevel = data.SoulLinkLevel;
            NeedExp = data.NeedExp;
        }

        /// <summary>
        /// ソウルリンクレベル
        /// </summary>
        public SoulLinkTable(int level, int exp)
        {
            SoulLinkLevel = level;
            NeedExp = exp;
        }

        public int SoulLinkLevel { get; set; }

        public int NeedExp { get; set; }

    }

    public class TargetSoulLinkList
    {
        public TargetSoulLinkList(TargetSoulLinkData data, int charaID)
        {
            TargetID = data.TargetId;
            AfterSoulLinkLevel = data.AfterSoulLinkLevel;
            AfterSoulLinkExp = data.AfterSoulLinkExp;

            //結果画面用
            if (data.SoulLinkTableList != null && data.SoulLinkTableList.Length > 0)
            {
                // Each server step is kept in order. When the server sends none, a single step is
                // built from the local soul link's current Level and NeedExp, so on this path the
                // table is never empty.
                SoulLinkTable = new SoulLinkTable[data.SoulLinkTableList.Length];

                for (int i = 0; i < data.SoulLinkTableList.Length; i++)
                {
					SoulLinkTable[i] = new SoulLinkTable(data.SoulLinkTableList[i]);
				}
            }
            else
            {
                SoulLinkTable = new SoulLinkTable[1];
                // The lookup uses charaID, passed in as the owning character, together with the
                // target ID, and its result is dereferenced directly, so that pair must exist
                // locally.
                var soulLink = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)charaID, (CommonEnums.CharacterID)data.TargetId);
                SoulLinkTable[0] = new SoulLinkTable(soulLink.Level, soulLink.NeedExp);
            }
            
        }

        /// <summary>
        /// ストーリー用
        /// </summary>
        public TargetSoulLinkList(int targetID, int beforeLevel, int afterLevel, int beforeExp, int afterExp)
        {
            // This constructor takes all four values from the caller and leaves SoulLinkTable
            // null.
            TargetID = targetID;
            BeforeSoulLinkLevel = beforeLevel;
            AfterSoulLinkLevel = afterLevel;
            BeforeSoulLinkExp = beforeExp;
            AfterSoulLinkExp = afterExp;
        }

        /// <summary>
        /// ソウルリンク対象ID
        /// 
        /// IDは1から
        /// </summary>
        public int TargetID { get; set; }

        /// <summary>
        /// リザルト前のソウルリンクレベル
        /// </summary>
        public int BeforeSoulLinkLevel { get; set; }

        /// <summary>
        /// リザルト前のソウルリンクの経験値
        /// </summary>
        public int BeforeSoulLinkExp { get; set; }

        /// <summary>
        /// リザルト後のソウルリンクレベル
        /// </summary>
        public int AfterSoulLinkLevel { get; set; }

        /// <summary>
        /// リザルト後のソウルリンクの経験値
        /// </summary>
        public int AfterSoulLinkExp { get; set; }


        /// <summary>
        /// レベルアップ検出用。
        /// リザルト直前の経験値からリザルト直後の経験値へ補完させるためのテーブル
        /// </summary>
        public SoulLinkTable[] SoulLinkTable { get; set; }

        /// <summary>
        /// Finalizer: it clears the step slots and drops the array, and is skipped when no table
        /// was built.
        /// </summary>
        ~TargetSoulLinkList()
        {
            if (SoulLinkTable != null)
            {
                for (int i = 0; i < SoulLinkTable.Length; i++)
                {
                    SoulLinkTable[i] = null;
                }
                SoulLinkTable = null;
            }
        }
    }

    public class ResultSoulLinkList
    {
        /// <summary>
        /// soul_link_start通常ダンス用
        /// </summary>
        public ResultSoulLinkList(ResultSoulLinkData data)
        {
            // data.TargetSoulLinkList must be non-null because its Length sizes the array; each
            // target receives data.CharacterId as its owning character for the fallback lookup.
            CharacterID = data.CharacterId;
            TargetSoulLinkList = new TargetSoulLinkList[data.TargetSoulLinkList.Length];
            for (int j = 0; j < data.TargetSoulLinkList.Length; j++)
            {
                TargetSoulLinkList[j] = new TargetSoulLinkList(data.TargetSoulLinkList[j], data.CharacterId);
            }
        }
        /// <summary>
        /// 特殊ダンスを踊った
        /// </summary>
        public ResultSoulLinkList(int charaID)
        {
            // Only the character ID is set here, so TargetSoulLinkList stays null, and code that
            // loops over targets must handle that.
            CharacterID = charaID;
        }

        /// <summary>
        /// キャラクターID。
        /// 
        /// 0可。
        /// </summary>
        public int CharacterID { get; set; }


        /// <summary>
        /// ソウルリンク対象用
        /// </summary>
        public TargetSoulLinkList[] TargetSoulLinkList { get; set; }

        /// <summary>
        /// Finalizer: when the target array is present, it clears each slot and drops the array.
        /// </summary>
        ~ResultSoulLinkList()
        {
            if (TargetSoulLinkList != null)
            {
                for (int i = 0; i < TargetSoulLinkList.Length; i++)
                {
                    TargetSoulLinkList[i] = null;
                }
                TargetSoulLinkList = null;
            }
        }
    }
}
