/*
 * A static store of the killer tricks available in a battle: one DancerKillerTrick per player
 * character in a dictionary, plus a single RivalKillerTrick built from network data. The Set
 * methods fill it, the Get methods and ActorNum read it, and Release empties both. Readers assume
 * the store is filled: the player lookups throw while the dictionary is still null or when the key
 * is missing. SetActorIndexes is a separate helper that picks the team positions taking part.
 */
using static VELBEVEX.Network.DancePlay.ResponseBody.BasicData;
using ValdeNor.Card;
using ValdeNor.Team;
using System.Collections.Generic;
using System.Linq;
using VELBEVEX.Network.Common;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// 必殺技のクラス
    /// </summary>
    public class DancerKillerTrick
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="killerTrick"></param>
        public DancerKillerTrick(ValdeNor.Character.KillerTrick killerTrick, CardAttribute attribute)
        {
            KillerTrick = killerTrick;
            Attribute = attribute;
        }

        /// <summary>
        /// プレイヤーの必殺技の生成
        /// </summary>
        /// <param name="killerTrickID"></param>
        /// <param name="attribute"></param>
        public DancerKillerTrick(int killerTrickID, string killertrcikName, bool isLong, bool isTrio, CardAttribute attribute)
        {
            // Builds a new KillerTrick from the raw values; the attribute is stored beside it
            // rather than inside it.
            KillerTrick = new ValdeNor.Character.KillerTrick(killerTrickID, killertrcikName, isLong, isTrio);
            Attribute = attribute;
        }

        /// <summary>
        /// 敵の必殺技の生成
        /// </summary>
        /// <param name="killerTrick"></param>
        /// <param name="attribute"></param>
        public DancerKillerTrick(KillerTrickData killerTrick, CardAttribute attribute)
        {
            KillerTrick = new ValdeNor.Character.KillerTrick(killerTrick);
            Attribute = attribute;
        }
        /// <summary>
        /// 必殺技
        /// </summary>
        public ValdeNor.Character.KillerTrick KillerTrick { get; private set; }
        /// <summary>
        /// 必殺技の属性
        /// </summary>
        public CardAttribute Attribute { get; private set; }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~DancerKillerTrick()
        {
            Attribute = CardAttribute.Active;
            KillerTrick = null;
        }
    }

    /// <summary>
    /// 敵の必殺技情報
    /// </summary>
    public class RivalKillerTrick
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        /// <param name="booking"></param>
        /// <param name="generateTiming"></param>
        public RivalKillerTrick(DancerKillerTrick data, int generatorID, int partnerID, bool booking, int generateTiming)
        {
            Data          = data;
            // The raw ints are cast straight to CharacterID without range checks, so any number is
            // accepted.
            GeneratorID   = (CommonEnums.CharacterID)generatorID;
            PartnerID     = (CommonEnums.CharacterID)partnerID;
            IsBooking     = booking;
            GenerateTiming = generateTiming;
        }

        /// <summary>
        /// 必殺技のデータ
        /// </summary>
        public DancerKillerTrick Data { get; private set; }

        /// <summary>
        /// 必殺技キャラクターID
        /// </summary>
        public CommonEnums.CharacterID GeneratorID { get; private set; }

        /// <summary>
        /// 必殺技に参加するキャラクターのID
        /// </summary>
        public CommonEnums.CharacterID PartnerID { get; private set; }

        /// <summary>
        /// 割り込みかどうか
        /// </summary>
        public bool IsBooking { get; private set; }

        /// <summary>
        /// 発生タイミング
        /// </summary>
        public int GenerateTiming { get; private set; }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~RivalKillerTrick()
        {
            this.Data = null;
        }
    }


    /// <summary>
    /// 必殺技のマスタ
    /// </summary>
    public class KillerTrickMaster
    {
        /// <summary>
        /// プレイヤーの必殺技
        /// </summary>
        private static Dictionary<CommonEnums.CharacterID, DancerKillerTrick> playerKillerTrickDict = null;

        /// <summary>
        /// 敵の必殺技
        /// </summary>
        private static RivalKillerTrick rivalKillerTrick;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KillerTrickMaster()
        {
        }

        /// <summary>
        /// 必殺技名の取得
        /// </summary>
        /// <param name="killerTrickID"></param>
        /// <returns></returns>
        public static string GetKillerTrickName(int killerTrickID)
        {
            //プレイヤーの必殺技としてみる
            var playerKiller = GetPlayerKillerTrickWithoutAttribute(killerTrickID);
            // A match among the player entries wins; otherwise the rival trick's name is returned
            // whatever the ID, which requires a rival trick to be set.
            if(playerKiller != null){
                return playerKiller.KillerTrick.KillerTrickName;
            }
            
            //敵の必殺技
            return rivalKillerTrick.Data.KillerTrick.KillerTrickName;
        }

        /// <summary>
        /// プレイヤーの必殺技をセット
        /// </summary>
        /// <param name="killerTrick"></param>
        public static void SetPlayerKillerTrick(CommonEnums.CharacterID characterID, DancerKillerTrick killerTrick)
        {
            if (playerKillerTrickDict == null)
            {
                // Created lazily on first use with room for three entries; it grows if more
                // characters are added.
                playerKillerTrickDict = new Dictionary<CommonEnums.CharacterID, DancerKillerTrick>(3);
            }
            // Indexer assignment, so setting a character again replaces its entry instead of
            // throwing.
            playerKillerTrickDict[characterID] = killerTrick;
        }

        /// <summary>
        /// 敵の必殺技をセット
        /// </summary>
        /// <param name="killerTrick"></param>
        public static void SetRivalKillerTrick(RivalTeamInfoData.RivalKillerTrickData killerTrick, CardAttribute attribute)
        {
            // Replaces any previous rival trick; the generator and main partner IDs come from the
            // network data as ints.
            rivalKillerTrick = new RivalKillerTrick(new DancerKillerTrick(killerTrick, attribute), killerTrick.GeneratorId, killerTrick.MainPartnerId, killerTrick.IsBooking, killerTrick.GenerateTiming);
        }

        /// <summary>
        /// プレイヤーの必殺技を取得
        /// </summary>
        /// <returns></returns>
        public static DancerKillerTrick GetPlayerKillerTrick(CommonEnums.CharacterID characterID, int killerTrickID)
        {
            // Throws KeyNotFoundException when the character was never set, and
            // NullReferenceException before the first SetPlayerKillerTrick or after Release.
            return playerKillerTrickDict[characterID];
        }

        /// <summary>
        /// プレイヤーの属性なし必殺技を取得
        /// </summary>
        /// <returns></returns>
        public static DancerKillerTrick GetPlayerKillerTrickWithoutAttribute(int killerTrickID)
        {
            // A linear scan in dictionary enumeration order. With no match, FirstOrDefault returns
            // a default KeyValuePair whose Value is null, so the result is null rather than an
            // exception. If two characters share an ID, which one comes first is not guaranteed.
            return playerKillerTrickDict.Where(kt => kt.Value.KillerTrick.KillerTrickID == killerTrickID).FirstOrDefault().Value;
        }

        /// <summary>
        /// 敵の必殺技を取得
        /// </summary>
        /// <returns></returns>
        public static RivalKillerTrick GetRivalKillerTrick()
        {
            return rivalKillerTrick;
        }

        /// <summary>
        /// 必殺技開始時に参加するキャラクター数を取得(ローカル、リモート)
        /// </summary>
        /// <returns></returns>
        public static int ActorNum(int killerTrickID, TeamID teamID = TeamID.Player, CommonEnums.CharacterID characterID = CommonEnums.CharacterID.Sora)
        {
            bool isTrio = false;
            if (teamID == TeamID.Player)
            {
                // Throws when the ID matches no player entry, since the lookup then returns null.
                isTrio = GetPlayerKillerTrickWithoutAttribute(killerTrickID).KillerTrick.IsTrio;
            }
            else
            {
                isTrio = GetRivalKillerTrick().Data.KillerTrick.IsTrio;
            }
            // Trio tricks involve three dancers, others two.
            return isTrio ? 3 : 2;
        }

        /// <summary>
        /// 衝突しない番号にして返す
        /// </summary>
        /// <param name="indexes"></param>
        /// <param name="len"></param>
        /// <param name="main"></param>
        /// <param name="sub"></param>
        public static void SetActorIndexes(ref int[] indexes, int len, int main, int sub)
        {
            /// NOTE:ここに来ている時点で必殺技の発動条件はクリアしているので何もしなくて大丈夫
            if (indexes == null || indexes.Length != len)
            {
                // An array that is null or of a different length is replaced by a fresh one sized
                // to the team's member count.
                indexes = new int[TeamManager.MemberNum];
            }

            indexes[0] = main;
            indexes[1] = sub;
            if (len == 3)
            {
                // With main and sub two distinct positions out of 0, 1 and 2, their sum identifies
                // the remaining one: {0,1} sums to 1 and leaves 2, {0,2} sums to 2 and leaves 1,
                // and {1,2} sums to 3 and leaves 0. For example, main 2 and sub 0 give sum 2, so
                // indexes[2] becomes 1.
                var sum = main + sub;
                if (sum == 1)
                {
                    indexes[2] = 2;
                }
                else if (sum == 2)
                {
                    indexes[2] = 1;
                }
                else if (sum == 3)
                {
                    indexes[2] = 0;
                }
            }
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public static void Release()
        {
            if(playerKillerTrickDict != null)
            {
                // Keys are copied to an array first so the loop does not enumerate the dictionary
                // it is writing to.
                CommonEnums.CharacterID[] keys = playerKillerTrickDict.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    playerKillerTrickDict[keys[i]] = null;
                }
                playerKillerTrickDict.Clear();
                // Dropping the dictionary returns the store to its initial state: the next
                // SetPlayerKillerTrick creates a new one, and player lookups fail until then.
                playerKillerTrickDict = null;
            }
            rivalKillerTrick = null;
        }
    }
}
