using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Game.Require;
using VELBEVEX;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ValdeNor
{
    /// <summary>
    /// ゲームセンター使用可否データ
    /// </summary>
    public class SocialPlatformManager : DontDestroy<SocialPlatformManager>
    {
        private enum AchievementType
        {
            Rank10,
            Rank30,
            Rank50,
            Rank70,
            Rank100
        }

        /// <summary>
        /// 実績ID所持用配列
        /// </summary>
        private readonly string[] AchivementIDs = { "ACHIEVEMENT_ID_RANK10", "ACHIEVEMENT_ID_RANK30", "ACHIEVEMENT_ID_RANK50", "ACHIEVEMENT_ID_RANK70", "ACHIEVEMENT_ID_RANK100" };
        /// <summary>
        /// 実績を受け取るコーチランク(AchievementTypeと対応)
        /// </summary>
        private readonly int[] CoachRanks = { 10, 30, 50, 70, 100 };

        public ILocalUser LocalUser => Social.localUser;
        private bool IsSignInFailed { set; get; }

        public override void Init() 
        {
            var config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        #region サインイン，アウト
        /// <summary>
        /// 自動サインインを行うかを確認し行う
        /// </summary>
        /// <returns></returns>
        public void AutoSignIn()
        {
            SocialPlatformSaveData signInData = SocialPlatformSaveData.Load();
            if (signInData.Mode != SocialPlatformSaveData.SignInMode.DisableSignIn)
            {
                SignIn();
            }
        }

        /// <summary>
        /// サインインを行う
        /// </summary>
        /// <returns></returns>
        public void SignIn(Action<bool> onCompleted = null)
        {
            if (Social.localUser.authenticated)
            {
                if (onCompleted != null) onCompleted(true);
                return;
            }

            Social.localUser.Authenticate((bool success) =>
            {
                SocialPlatformSaveData saveData = SocialPlatformSaveData.Load();

                if (success)
                {
                    UnityEngine.Debug.Log("Authentication successful");
                    IsSignInFailed = false;
                    saveData.Mode = SocialPlatformSaveData.SignInMode.AutoSignIn;
                }
                else
                {
#if UNITY_EDITOR
                    PrintUserInfo();
#endif
                    UnityEngine.Debug.Log("Authentication failed");
                    IsSignInFailed = true;
                    if (saveData.Mode == SocialPlatformSaveData.SignInMode.FirstTime)
                    {
                        saveData.Mode = SocialPlatformSaveData.SignInMode.DisableSignIn;
                    }
                }

                saveData.Save();
                if (onCompleted != null) onCompleted(success);
            });
        }

        /// <summary>
        /// サインアウトする
        /// </summary>
        /// <returns></returns>
        public void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
        }
        #endregion

        #region リーダーボード
        /// <summary>
        /// リーダーボードを開く
        /// </summary>
        public void ShowLeaderBoard()
        {
            Social.ShowLeaderboardUI();
        }

        /// <summary>
        /// 実績を開く
        /// </summary>
        public void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }
        #endregion

        #region 実績
        /// <summary>
        /// 現時点のランクで獲得済か確認する
        /// </summary>
        public void CheckAchivement() 
        {
            var userRank = ValdeNor.User.UserMaster.UserData.Rank;
            foreach (AchievementType achievementType in Enum.GetValues(typeof(AchievementType)))
            {
                var index = (int)achievementType;
                if (userRank >= CoachRanks[index])
                {
                    Achived(achievementType);
                }
            }
        }

        private void Achived(AchievementType type, Action<bool> onCompleted = null)
        {
            var id = AchivementIDs[(int)type];
            if (!string.IsNullOrEmpty(id))
            {
                ReportProgress(id, COMPLETE, onCompleted);
            }
        }
        const double COMPLETE = 100d;

        private void ReportProgress(string achivementID, double progress = COMPLETE, Action<bool> onCompleted = null)
        {
            Social.ReportProgress(
                achivementID, 
                progress, 
                (bool success) => 
                {
                    UnityEngine.Debug.Log("実績進捗報告：" + success);
                    if (onCompleted != null) onCompleted(success);
                });
        }
        #endregion

        [Conditional("UNITY_DEBUG")]
        private void PrintUserInfo()
        {
            var sentence = "Username: " + LocalUser.userName
                                + "\nUser ID: " + LocalUser.id
                                + "\nIsUnderage: " + LocalUser.underage;
            UnityEngine.Debug.Log(sentence);
        }

        public class SocialPlatformSaveData : JsonSaveData<SocialPlatformSaveData>
        {
            [SerializeField]
            private SignInMode signInMode;

            public SignInMode Mode
            {
                get { return signInMode; }
                set { signInMode = value; }
            }

            public enum SignInMode
            {
                FirstTime,
                AutoSignIn,
                DisableSignIn
            }
        }
    }
}
