/*
 * Runs the boot scene. The Start coroutine waits until Generator.IsGenerated is true. It then sets
 * a 30 fps frame rate and turns off multi-touch before the saved config is read. Finally it calls
 * ShowLogo and ConfigDataLoad in that order, and ConfigDataLoad applies the saved screen
 * orientation and quality level. Awake fills the attention text from the localized text table
 * before any of this runs.
 */
using System.Collections;
using DG.Tweening;
using Game.Require;
using ValdeNor.LocalizeText;
using ValdeNor;
using ValdeNor.SaveData;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX;

namespace SceneManage.Scene
{
    public partial class Boot : BaseScene
    {
        [SerializeField] private Text bootAttention = default;

        [SerializeField]
        private CanvasGroup backGroundImg = default;
        [SerializeField]
        private CanvasGroup warningWordImg = default;
        [SerializeField]
        private CanvasGroup garvetraLogo = default;
        [SerializeField]
        private Image belvotiaLogo = default;

        [SerializeField]
        private Button skipButton = default;

        [SerializeField] private float duration = 0.4f;
        [SerializeField] private float waitTime = 1.0f;

        private ConfigSaveData data;

        private void Awake()
        {
            bootAttention.text = LocalizeTextManager.GetText(TextType.Boot.Attention);
        }

        /// <summary>
        /// Start is a coroutine that yields one frame at a time while the generator is not ready.
        /// The frame rate, touch, logo and config steps therefore only run after generation has
        /// finished, and they run in the order written.
        /// </summary>
        private IEnumerator Start()
        {
            while (!Generator.IsGenerated)
            {
                yield return null;
            }

            //起動したときはなるべく重くしたくないので、設定ファイルの読み込み前にしておく。
            Application.targetFrameRate = 30;

            Input.multiTouchEnabled = false;

            ShowLogo();
            ConfigDataLoad();
        }

        /// <summary>
        /// The config is loaded fresh and kept in data. IsScreenRotation false locks the screen to
        /// LandscapeLeft, and true hands the orientation to the device through AutoRotation.
        /// </summary>
        private void ConfigDataLoad()
        {
            //コンフィグの設定
            data = JsonSaveData<ConfigSaveData>.Load();
            if (!data.IsScreenRotation)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else
            {
                Screen.orientation = ScreenOrientation.AutoRotation;
            }
            // The saved QualityLevel is passed to QualitySettings unchanged as an index into the
            // project's quality levels.
            QualitySettings.SetQualityLevel(data.QualityLevel);
        }
    }
}
