/*
 * Scene data that carries a chosen song from song select to the next scene. It holds the team
 * selection, song and location identity, difficulty and level, demo live data, attribute and card
 * lists, rival data and auto-play settings. Everything is set once in the constructor, and only
 * DemoLevel has a public setter; the previous scene and added scenes go to the SceneData base.
 */
using static VELBEVEX.Network.DancePlay.ResponseBody.BasicData;
using ValdeNor.DanceBattle;
using ValdeNor.Team;
using VELBEVEX.Network.Common;
using SceneManage.Scene;
using VELBEVEX.Network;

namespace ValdeNor.Menu
{
    /// <summary>
    /// IsAutoPlay and AutoPlayInfo are separate arguments, and nothing here ties one to the other.
    /// </summary>
    public class WorksSelectData : SceneData
    {
        /// <summary> TeamSelectData を参照するプロパティ </summary>
        public TeamSelectData TeamSelectData { get; private set; }

        /// <summary> 楽曲データのID </summary>
        public int MusicMasterID { get; private set; }

        /// <summary> 楽曲のID </summary>
        public int MusicID { get; private set; }

        /// <summary> 楽曲名 </summary>
        public string MusicName { get; private set; }

        /// <summary> ロケ地名 </summary>
        public string FieldName { get; private set; }

        /// <summary> ロケ地画像名 </summary>
        public string FieldImageName { get; private set; }

        /// <summary> 楽曲難易度 </summary>
        public MusicDifficulty Difficulty { get; private set; }

        /// <summary>
        /// Numeric level given by the caller; nothing here checks it against Difficulty.
        /// </summary>
        public int MusicLevel { get; private set; }

        /// <summary> デモライブデータ </summary>
        public DemoLevel DemoLevel { get; set; }

        /// <summary> 楽曲配置条件 </summary>
        public MusicAttributeList MusicAttributeList { get; private set; }

        /// <summary> ユーザーカードリスト </summary>
        public UserCardList UserCardList { get; private set; }

        /// <summary> ライバル情報のプロパティ </summary>
        public RivalTeamData RivalData { get; private set; }

        /// <summary> 自動プレイ情報 </summary>
        public AutoPlayInfo AutoPlayInfo { get; private set; }

        /// <summary> 自動プレイでセットされたかのプロパティ </summary>
        public bool IsAutoPlay { get; private set; }

        /// <summary>
        /// Stores every argument by reference without checks, so a null is kept as given;
        /// prevAddScenes defaults to null.
        /// </summary>
        public WorksSelectData(
            TeamSelectData TeamSelectData,
            int musicMasterID,
            int musicID,
            string musicName,
            string fieldName,
            string fieldImageName,
            DemoLevel demoLevel,
            MusicDifficulty difficulty,
            int musicLevel,
            MusicAttributeList musicAttributeList,
            UserCardList userCardList,
            RivalTeamData rivalTeamData,
            bool isAutoPlay,
            AutoPlayInfo autoPlayInfo,
            Scenes prevScene, 
            Scenes[] prevAddScenes = null


        ) :
            base(prevScene, prevAddScenes, false)
        {
            // チーム選択データ
            this.TeamSelectData = TeamSelectData;

            // 楽曲データのID
            this.MusicMasterID = musicMasterID;

            // 楽曲のID
            this.MusicID = musicID;

            // 楽曲名
            this.MusicName = musicName;

            // ロケ地名
            this.FieldName = fieldName;

            // ロケ地画像名
            this.FieldImageName = fieldImageName;

            // 難易度
            this.Difficulty = difficulty;

            this.MusicLevel = musicLevel;

            // デモlive演目
            this.DemoLevel = demoLevel;

            // 楽曲配置条件type
            this.MusicAttributeList = musicAttributeList;

            // ユーザーカードリスト
            this.UserCardList = userCardList;

            // ライバルデータ
            this.RivalData = rivalTeamData;
            // 自動プレイで開始したか
            this.IsAutoPlay = isAutoPlay;
            // 自動プレイ情報
            this.AutoPlayInfo = autoPlayInfo;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~WorksSelectData()
        {
            // Clears six of the reference properties when the object is finalized; RivalData,
            // DemoLevel and AutoPlayInfo keep their values.
            this.TeamSelectData = null;
            this.MusicAttributeList = null;
            this.UserCardList = null;
            this.MusicName = null;
            this.FieldName = null;
            this.FieldImageName = null;
        }
    }
}
