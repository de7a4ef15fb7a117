/*
 * Drives the visible side of scenario playback on a Unity canvas: message and bottom-of-screen
 * text, name plate, portraits, background and still images, fades, shakes, zooms on the
 * background, monitor overlay logos, and the caption and menu helpers. Start clears the texts,
 * hides the overlay pieces and records the background's starting position and scale. CameraZoom
 * and CameraReset measure from those recorded values, so Start has to run before either is called.
 * Methods that wait on loading or tweens return UniRx observables that complete when the work
 * ends. The rest change the scene at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using VELBEVEX.AssetBundle;
using ValdeNor.UI;

namespace ValdeNor.Scenario
{
    public class ScenarioView : MonoBehaviour, IScenarioMessageView
    {
        [SerializeField] Text messageText; // 通常のメッセージ
        [SerializeField] Text hashiraText; // 画面下部のメッセージ
        [SerializeField] Text charaName;
        [SerializeField] GameObject selectDialog;
        [SerializeField] GameObject uis;
        [SerializeField] Graphic fadeTarget;
        [SerializeField] RectTransform backgroundRoot;
        [SerializeField] Image background;
        [SerializeField] Image stillImage;
        [SerializeField] RectTransform messageWindow;
        [SerializeField] GameObject namePlate;
        [SerializeField] GameObject hashira; // 画面下部のメッセージ
        [SerializeField] Animator chara2d; // キャラクターの立ち絵
        [SerializeField] GameObject chara2dMask; // キャラクターの立ち絵
        [SerializeField] GameObject chara2dParent; // キャラクターの立ち絵
        [SerializeField] Image chara2dImage; // キャラクターの立ち絵
        [SerializeField] GameObject chara2dSpacer;
        [SerializeField] CaptionPanel captionPanel; // プロンプトとログのキャプション
        [SerializeField] ScenarioMenu menuBar;
        [SerializeField] Material materialSepia;
        [SerializeField] Material materialMonitor;
        [SerializeField] GameObject monitorFrame;
        [SerializeField] GameObject dankiraChLogo;
        [SerializeField] GameObject tvLogo;

        /// <summary>
        /// Captured in Start; CameraZoom offsets from this x value, and CameraReset returns to both
        /// values.
        /// </summary>
        Vector2 initialBgAnchorPos;
        Vector3 initialBgScale;

        void Start()
        {
            messageText.text = string.Empty;
            hashiraText.text = string.Empty;
            initialBgAnchorPos = background.rectTransform.anchoredPosition;
            initialBgScale = background.rectTransform.localScale;
            hashira.SetActive(false);
            monitorFrame.SetActive(false);
            fadeTarget.gameObject.SetActive(false);
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        public void ShowMessage(string message, int slot = 0)
        {
            // Slot 0 writes the regular message window; any other slot value goes to the
            // bottom-of-screen text.
            if (slot == 0)
            {
                messageText.text = message;
            }
            else
            {
                hashiraText.text = message;
            }
        }

        /// <summary>
        /// キャラクター名表示
        /// </summary>
        public void SetCharaName(string name)
        {
            charaName.text = name;
        }

        public void ShowSelectDialog()
        {
            selectDialog.SetActive(true);
        }

        public IObservable<Unit> SetBgImage(string bgName)
        {
            // The sprite is assigned as a side effect of the load. Errors are logged and then
            // still passed on to the subscriber, and nothing loads until someone subscribes.
            return AssetLoader.LoadAsObservable<Sprite>(AssetPath.BgImage(bgName))
                .Do(spr => background.sprite = spr, err =>
                {
                    Debug.LogError("SetImage Error: " + err.Message);
                })
                .AsUnitObservable();
        }

        public void SetBgColor(Color color)
        {
            background.color = color;
        }

        public void CancelBgImage()
        {
            background.sprite = null;
        }

        /// <summary>
        /// UIを非表示
        /// </summary>
        public void Hide()
        {
            uis.SetActive(false);
        }

        /// <summary>
        /// UIを表示
        /// </summary>
        public void Display()
        {
            uis.SetActive(true);
        }

        public void ShowMessageArea()
        {
            // Emptying the text first keeps the previous line from showing while the window
            // reappears.
            messageText.text = string.Empty; // リセット
            messageWindow.gameObject.SetActive(true);
        }

        public void HideMessageArea()
        {
            messageWindow.gameObject.SetActive(false);
        }

        public void ShowHashira()
        {
            hashira.SetActive(true);
            hashira.GetComponent<Game.UIUtility.FadeUI>().FadeIn();
        }

        public void HideHashira()
        {
            // Only an active object is faded out, and it is turned off in the fade's completion
            // callback rather than at once.
            if (hashira.activeSelf)
            {
                hashira.GetComponent<Game.UIUtility.FadeUI>().FadeOut(() =>
                {
                    hashira.SetActive(false);
                });
            }
        }

        public void Show2dChara(CharaId charaId, int faceId)
        {
            // The spacer is shown at once, but the portrait parent only after its sprite has
            // loaded, so a failed load leaves the spacer on and the portrait hidden.
            chara2dSpacer.SetActive(true);

            AssetLoader.LoadAsObservable<Sprite>(AssetPath.Chara2dImage((int)charaId, faceId))
                .Subscribe(spr =>
                {
                    chara2dImage.sprite = spr;
                    chara2dParent.SetActive(true);
                }, err =>
                {
                    Debug.LogError("SetImage Error: " + err.Message);
                });
        }

        public void Hide2dChara()
        {
            chara2dParent.SetActive(false);
            chara2dSpacer.SetActive(false);
        }

        public IObservable<Unit> FadeIn(float duration, Color color, bool killTweenWhenDispose = false)
        {
            // The overlay starts at the given color, alpha included, and its alpha tweens down to
            // 0. On completion the overlay is turned off so it stops covering the screen.
            fadeTarget.gameObject.SetActive(true);
            fadeTarget.color = color;

            return DOTween.ToAlpha(
                () => fadeTarget.color,
                col => fadeTarget.color = col,
                0f, duration)
                .OnComplete(() => fadeTarget.gameObject.SetActive(false))
                .AsObservable(killTweenWhenDispose);
        }

        public IObservable<Unit> FadeOut(float duration, Color color, bool killTweenWhenDispose = false)
        {
            // The message window is hidden first. The overlay then starts fully transparent in the
            // given RGB and fades up to color.a. Unlike FadeIn, it stays active afterwards, so a
            // later FadeIn is what removes it.
            HideMessageArea();
            fadeTarget.gameObject.SetActive(true);
            fadeTarget.color = new Color(color.r, color.g, color.b, 0);

            return DOTween.ToAlpha(
                () => fadeTarget.color,
                col => fadeTarget.color = col,
                color.a, duration).AsObservable(killTweenWhenDispose);
        }

        public IObservable<Unit> ShakeBackground(int magnitude, float duration)
        {
            // Shake strength is 20 units per magnitude step; for example, magnitude 3 gives a
            // strength of 60.
            return backgroundRoot.DOShakeAnchorPos(duration, 20f * magnitude).AsObservable(false);
        }

        public void ClearMessage()
        {
            messageText.text = string.Empty;
            hashiraText.text = string.Empty;
        }

        public void ShakeWindow(float duration)
        {
            // Fixed strength of 20, and no observable is returned, so callers cannot wait for it
            // to finish.
            messageWindow.DOShakeAnchorPos(duration, 20f);
        }

        public void ShowStill(string stillName)
        {
            // AddTo ties the load subscription to this component, so it is disposed when the
            // component's object is destroyed.
            AssetLoader.LoadAsObservable<Sprite>(AssetPath.StillImage(stillName)).Subscribe(sprite =>
            {
                 stillImage.sprite = sprite;
                 stillImage.gameObject.SetActive(true);
                 // The still is sized to the parent's height and keeps the texture's aspect ratio.
                 // For a 1920x1080 texture and a parent 720 high, the aspect is about 1.78 and the
                 // size becomes about 1280x720.
                 float spriteAspect = (float)sprite.texture.width / sprite.texture.height;
                 RectTransform backGroundRect = stillImage.transform.parent.GetComponent<RectTransform>();
                 RectTransform stillImageRect = stillImage.GetComponent<RectTransform>();
                 var spriteSize = new Vector2(backGroundRect.sizeDelta.y * spriteAspect, backGroundRect.sizeDelta.y);
                 stillImageRect.sizeDelta = spriteSize;
            }).AddTo(this);
        }

        public void HideStill()
        {
            stillImage.gameObject.SetActive(false);
        }

        public void ShowNamePlate()
        {
            // The activeSelf checks avoid calling SetActive when the plate is already in the
            // requested state.
            if (!namePlate.activeSelf)
            {
                namePlate.SetActive(true);
            }
        }

        public void HideNamePlate()
        {
            if (namePlate.activeSelf)
            {
                namePlate.SetActive(false);
            }
        }

        public IObservable<Unit> CameraZoom(float scale, float duration, Ease ease, Vector3 dir)
        {
            // A near-zero duration skips tweening, sets position and scale immediately and returns
            // an already-completed observable.
            if (!Mathf.Approximately(duration, 0f))
            {
                // The background's x moves opposite to dir.x by 1000 times the scale, and y
                // position is left alone. With scale 1.5 and dir.x 1, x becomes the starting x
                // minus 1500.
                return Observable.WhenAll(
                    background.rectTransform.DOAnchorPosX(initialBgAnchorPos.x - dir.x * 1000f * scale, duration).SetEase(ease).AsObservable(),
                    background.rectTransform.DOScale(new Vector3(scale, scale, 1f), duration).SetEase(ease).AsObservable()
                    );
            }

            Vector2 p = background.rectTransform.anchoredPosition;
            p.x = initialBgAnchorPos.x - dir.x * 1000f * scale;
            background.rectTransform.anchoredPosition = p;
            Vector3 s = background.rectTransform.localScale;
            s.x = scale;
            s.y = scale;
            background.rectTransform.localScale = s;
            return Observable.ReturnUnit();
        }

        public IObservable<Unit> CameraReset(float duration, Ease ease)
        {
            // Returns the background to the position and scale recorded in Start, tweened or at
            // once under the same near-zero duration rule as CameraZoom.
            if (!Mathf.Approximately(duration, 0f))
            {
                // WhenAll completes once both the position and scale tweens have completed.
                return Observable.WhenAll(
                    background.rectTransform.DOAnchorPos(initialBgAnchorPos, duration).SetEase(ease).AsObservable(),
                    background.rectTransform.DOScale(initialBgScale, duration).SetEase(ease).AsObservable()
                    );
            }

            background.rectTransform.anchoredPosition = initialBgAnchorPos;
            background.rectTransform.localScale = initialBgScale;
            return Observable.ReturnUnit();
        }

        /// <summary>
        /// ポスプロ_セピア
        /// </summary>
        public void FilterSepia()
        {
            this.FilterCancel();
        }

        /// <summary>
        /// ポスプロ_モニター
        /// </summary>
        public void FilterMonitor(Filter.FilterType filterType)
        {
            // Each monitor type shows at most one of the two logos. Any other filter type leaves
            // the logos as they were, but the frame is still turned on below.
            switch (filterType) {
                case Filter.FilterType.MonitorDankiraCh:
                    this.dankiraChLogo.SetActive(true);
                    this.tvLogo.SetActive(false);
                    break;
                case Filter.FilterType.MonitorTv:
                    this.dankiraChLogo.SetActive(false);
                    this.tvLogo.SetActive(true);
                    break;
                case Filter.FilterType.MonitorNoLogo:
                    this.dankiraChLogo.SetActive(false);
                    this.tvLogo.SetActive(false);
                    break;
            }
            monitorFrame.SetActive(true);
        }

        public void FilterCancel()
        {
            this.dankiraChLogo.SetActive(false);
            this.tvLogo.SetActive(false);
            monitorFrame.SetActive(false);
        }

        /// <summary>
        /// バックログアイコン表示
        /// </summary>
        public void ShowPrompt()
        {
            captionPanel.ShowPrompt();
        }

        /// <summary>
        /// バックログアイコン非表示
        /// </summary>
        public void HidePrompt()
        {
            captionPanel.HidePrompt();
        }

        /// <summary>
        /// Showing and hiding the auto-play mark is passed straight to the caption panel.
        /// </summary>
        public void ShowAutoPlayingMark() {
            captionPanel.ShowAutoPlayingMark();
        }

        public void HideAutoPlayingMark() {
            captionPanel.HideAutoPlayingMark();
        }

        /// <summary>
        /// メニューバー非表示
        /// </summary>
        public void HideMenuBar()
        {
            menuBar.Hide();
        }
    }
}
