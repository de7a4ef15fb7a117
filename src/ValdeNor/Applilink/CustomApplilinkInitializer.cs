/*
 * When OnApplilinkInitialized runs, it sets the plugin's app id and picks the environment and
 * verbosity from Debug.isDebugBuild. It then watches the saved player id every frame and passes
 * each non-empty value to SetUserId. The subscription ends with this component through AddTo.
 */
using System;
using ValdeNor.User;
using ValdeNor.User.SaveData;
using UniRx;
using UnityEngine;

namespace ValdeNor.Applilink
{
    public class CustomApplilinkInitializer : MonoBehaviour
    {
        /// <summary>
        /// アプリリンク初期化コールバック
        /// </summary>
        private void OnApplilinkInitialized()
        {
            UnityApplilink.AppliId = "YOUR_APPLI_ID";
            UnityApplilink.Env = Debug.isDebugBuild
                ? UnityApplilinkPlugin.Env.DEVELOP
                : UnityApplilinkPlugin.Env.PRODUCTION;
            // Verbosity is 2 in debug builds and 0 otherwise.
            UnityApplilink.Verbose = Debug.isDebugBuild
                ? 2
                : 0;

            //PIDをAPLに教える
            UserMaster.UserSaveData.ObserveEveryValueChanged((x) => x.PlayerId)
                .Where((playerID) => !string.IsNullOrEmpty(playerID))
                .Subscribe((playerID) => { UnityApplilink.SetUserId(playerID); })
                .AddTo(this);
        }
    }
}
