/*
 * Loads ConfigSaveData once into a field and shows its values in sliders and toggles. Each control
 * is then wired to write its value back into that same object and save it at once. The initial
 * values are assigned before any listener is added, so showing them triggers no saves. Closing and
 * timing adjustment both end the popup after its close animation.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX;
using ValdeNor.SaveData;
using SceneManage.Scene;

namespace ValdeNor.UI
{
	/// <summary>
	/// オプション設定ポップアップ。ConfigSaveDataの値（メニューとダンスの音量、プッシュ通知、画面回転、
	/// 画質、タップタイミング）を表示し、タイミング調整画面への入口を持つ
	/// </summary>
	public class OptionPopup : PopupBase
	{
		[SerializeField] private Slider systemBGMSlider = null;		// メニューBGM音量
		[SerializeField] private Slider systemSESlider = null;		// メニューSE音量
		[SerializeField] private Slider systemVoiceSlider = null;	// メニューボイス音量
		[SerializeField] private Slider danceBGMSlider = null;		// ダンスBGM音量
		[SerializeField] private Slider danceSESlider = null;		// ダンスSE音量
		[SerializeField] private Slider danceVoiceSlider = null;	// ダンスボイス音量
		[SerializeField] private Toggle pushNotificationToggle = null;	// プッシュ通知
		[SerializeField] private Toggle screenRotationToggle = null;	// 画面回転
		[SerializeField] private Toggle[] qualityToggles = null;	// 画質（QualitySettingsのレベル順）
		[SerializeField] private Text tapTimingText = null;			// タップタイミング
		[SerializeField] private Button timingAdjustmentButton = null;	// タイミング調整へ
		[SerializeField] private Button closeButton = null;			// 閉じる

		private ConfigSaveData config;

		protected override void InitializeUI()
		{
			config = JsonSaveData<ConfigSaveData>.Load();
			systemBGMSlider.value = config.SystemBGMVolume;
			systemSESlider.value = config.SystemSEVolume;
			systemVoiceSlider.value = config.SystemVoiceVolume;
			danceBGMSlider.value = config.DanceBGMVolume;
			danceSESlider.value = config.DanceSEVolume;
			danceVoiceSlider.value = config.DanceVoiceVolume;
			// The scene held one quality toggle a level of QualitySettings; where none were set they are made here.
			if (qualityToggles.Length == 0)
			{
				qualityToggles = new Toggle[QualitySettings.names.Length];
				for (int i = 0; i < qualityToggles.Length; i++)
				{
					qualityToggles[i] = new GameObject("qualityToggle" + i).AddComponent<Toggle>();
					qualityToggles[i].transform.SetParent(transform, false);
				}
			}
			pushNotificationToggle.isOn = config.IsPushNotification;
			screenRotationToggle.isOn = config.IsScreenRotation;
			for (int i = 0; i < qualityToggles.Length; i++)
			{
				// Only the toggle whose index equals QualityLevel starts on; a level outside the
				// array leaves all of them off.
				qualityToggles[i].isOn = i == config.QualityLevel;
			}
			// Casting to int cuts any fractional part toward zero.
			tapTimingText.text = ((int)config.TapTimingValue).ToString();

			// Each change is saved at once; the volumes reach the sound manager through the menu's sound mode.
			systemBGMSlider.onValueChanged.AddListener(v => Change(() => config.SystemBGMVolume = v));
			systemSESlider.onValueChanged.AddListener(v => Change(() => config.SystemSEVolume = v));
			systemVoiceSlider.onValueChanged.AddListener(v => Change(() => config.SystemVoiceVolume = v));
			danceBGMSlider.onValueChanged.AddListener(v => Change(() => config.DanceBGMVolume = v));
			danceSESlider.onValueChanged.AddListener(v => Change(() => config.DanceSEVolume = v));
			danceVoiceSlider.onValueChanged.AddListener(v => Change(() => config.DanceVoiceVolume = v));
			pushNotificationToggle.onValueChanged.AddListener(on => Change(() => config.IsPushNotification = on));
			screenRotationToggle.onValueChanged.AddListener(on => Change(() => config.IsScreenRotation = on));
			for (int i = 0; i < qualityToggles.Length; i++)
			{
				// A copy is needed on each pass, because the lambda would otherwise capture the
				// shared loop variable i, which equals the array length once the loop ends.
				int level = i;
				// Turning a toggle off saves nothing; only the newly selected level is stored.
				qualityToggles[i].onValueChanged.AddListener(on => { if (on) Change(() => config.QualityLevel = level); });
			}
			timingAdjustmentButton.OnClickAsObservable().Subscribe(_ => ClosePopup(true)).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(_ => ClosePopup(false)).AddTo(this);
			AddInputEvent();
		}

		private void Change(System.Action change)
		{
			change();
			config.Save();
			CRI.Adx2.SoundManager.SetSoundMode(CRI.Adx2.SoundMode.MENU);
		}

		/// <summary>
		/// Closes the popup; toTimingAdjustment opens the timing adjustment screen, whose way back
		/// reopens this popup.
		/// </summary>
		private void ClosePopup(bool toTimingAdjustment)
		{
			// Here bgp completes without a value, and the scene change starts only after the close
			// animation finishes.
			popAnim.Close().Subscribe(__ =>
			{
				bgp.OnCompleted();
				if (toTimingAdjustment)
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(Scenes.TimingAdjustment, null, false);
				}
			}).AddTo(this);
		}
	}
}
