/*
 * Shows one dancer in the menu: a room background picked at random, a 3D actor, three tabs for
 * profile, killer tricks and voice lines, and buttons into the Soul Link and Dressing Room scenes.
 * Init takes the dancer and the starting tab from the scene data, adds the tab handlers and then
 * switches on the starting tab. The killer trick list and the voice list are built the first time
 * their tab opens, not at start. base.Init runs only once the actor is placed. voiceDisposer holds
 * the voice playback in progress and is disposed whenever that playback is stopped.
 */
using CRI.Adx2;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using ValdeNor.Dancer;
using ValdeNor.Scenario;
using ValdeNor.SoulLink;
using SceneManage.Scene;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    public class DancerDetails : MenuChildScene
    {
        [SerializeField]
        private Image roomImage = null;
        private readonly string roomBgPath = "CharacterRoomBgData";

        [SerializeField]
        private UI.ToggleContent profileToggle = null;
        [SerializeField]
        private UI.ToggleContent killerTrickToggle = null;
        [SerializeField]
        private UI.ToggleContent voiceToggle = null;

        [SerializeField]
        private Button soulLinkButton = null;

        [SerializeField]
        private Button roomButton = null;

        [SerializeField]
        private ProfileUI profileUI = null;
        [SerializeField]
        private VoiceController voiceController = null;
        [SerializeField]
        private KillerTrickListUI killerTrickListUI = null;

        [SerializeField]
        private Scenario3d scenario3d = null;
        [SerializeField]
        private ScenarioPlayer scenarioPlayer = null;

        [SerializeField]
        private Vector3 actorPosition = new Vector3(-0.6f, -1.4f, 80f);

        private bool isInitKillerTrickList = false;
        private bool isInitVoice = false;

        private CommonEnums.CharacterID characterID = CommonEnums.CharacterID.Sora;
        private DancerDetailsType selectType;

        private IDisposable voiceDisposer = null;

        private void SetRoomBg()
        {
            roomImage.color = Color.clear;
            VELBEVEX.Excel.CharacterRoomBgData assets = Resources.Load<VELBEVEX.Excel.CharacterRoomBgData>(roomBgPath);
            VELBEVEX.Excel.CharacterRoomBgData.Param data = assets.param.FirstOrDefault(p => p.CharacterID == (int)characterID);
            // Used below as the x anchor, so 0 pins the background to the left edge and 1 pins it
            // to the right.
            int dir = data.LeftOrRight;
            // With ints, Range excludes the upper bound, so index is 0, 1 or 2 and picks one of
            // the three suffixes. For example, BgId 5 with index 2 gives the name BG005_N.
            int index = UnityEngine.Random.Range(0, 3);
            string[] daytime = { "D", "E", "N" };
            string resource = string.Format("BG{0:D3}_{1}", data.BgId, daytime[index]);
            string path = AssetPath.BgImage(resource);

            // AddTo(this) ends the load if this component is destroyed first. A load error is only
            // logged, and the image then stays transparent.
            AssetLoader.LoadAsObservable<Sprite>(path).Subscribe(sprite =>
            {
                roomImage.color = Color.white;
                roomImage.sprite = sprite;

                // Scales the width by the same factor that fits the sprite's height to the image,
                // which keeps its aspect ratio. A 1280-wide, 720-high sprite in a 1080-high image
                // gives a ratio of 1.5 and a width of 1920.
                float ratio = roomImage.rectTransform.rect.height / sprite.rect.height;
                roomImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * ratio, roomImage.rectTransform.sizeDelta.y);
                roomImage.rectTransform.anchorMin = new Vector2(dir, 0);
                roomImage.rectTransform.anchorMax = new Vector2(dir, 1);
                roomImage.rectTransform.anchoredPosition = Vector2.zero;

            }, ex => Debug.LogError("RoomImage Load Error: " + ex.Message)).AddTo(this);
        }

        private void InitIsOnToggle()
        {
            // Turns on the tab named by selectType, and Init calls this only after the handlers
            // are added. A value matching no case leaves every tab as it is.
            switch (selectType)
            {
                case DancerDetailsType.Profile:
                    profileToggle.SetIsOn();
                    break;
                case DancerDetailsType.KillerTrick:
                    killerTrickToggle.SetIsOn();
                    break;
                case DancerDetailsType.Voice:
                    voiceToggle.SetIsOn();
                    break;
            }
        }

        private void SetProfile(bool isOn)
        {
            profileUI.gameObject.SetActive(isOn);
        }

        private void SetKillerTrickList(bool isOn)
        {
            killerTrickListUI.SetActive(isOn);

            // The list is built only on the first opening. Later openings, and any closing, just
            // show or hide it.
            if (isInitKillerTrickList || !isOn)
            {
                return;
            }
            killerTrickListUI.SetKillerTrickList(characterID);
            isInitKillerTrickList = true;
        }


        private void SetVoice(bool isOn)
        {
            voiceController.SetActive(isOn);

            // Closing the tab stops any voice in progress and ends its playback subscription.
            // Reopening it once the list has loaded does nothing more.
            if (isInitVoice || !isOn)
            {
                if (!isOn)
                {
                    if (voiceController.IsPlaying)
                    {
                        scenarioPlayer.Stop();
                        if (voiceDisposer != null)
                        {
                            voiceDisposer.Dispose();
                            voiceDisposer = null;
                        }
                    }
                    voiceController.ClearVoiceScenario();
                }
                return;
            }

            // The first opening requests this dancer's voice list. isInitVoice is set only after
            // the response has filled the controller, with PlayVoice as the callback for each
            // entry.
            VELBEVEX.Network.DancerVoiceList request = new VELBEVEX.Network.DancerVoiceList((int)characterID);
            request.OnRequestAsObservable<VELBEVEX.Network.DancerVoiceList>().Subscribe(nwData =>
            {
                voiceController.SetVoiceList(nwData.ResponseData, PlayVoice);
                isInitVoice = true;
            }).AddTo(this);
        }

        public void PlayVoice(VoiceContent voiceContent)
        {
            // Tapping the voice that is already playing is ignored. Tapping another one first
            // clears the current voice, stops it and disposes its playback.
            if (voiceController.IsPlaying)
            {
                if (voiceController.PlayVoiceID == voiceContent.VoiceID)
                {
                    return;
                }

                voiceController.ClearVoiceScenario();
                scenarioPlayer.Stop();
                if (voiceDisposer != null)
                {
                    voiceDisposer.Dispose();
                    voiceDisposer = null;
                }
            }
            SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());

            voiceController.PlayVoice();

            // Formats each ID as three digits, so dancer 3 and voice 12 give vo_houshu_c003_012.
            string voiceLabel = string.Format("vo_houshu_c{0:D3}_{1:D3}", (int)characterID, voiceContent.VoiceID);
            // ContinueWith makes Play start only after Initialize has finished. The subscription
            // is kept so that a later tap, a tab change or OnDestroy can dispose it; disposing it
            // also stops the completion handler from running.
            voiceDisposer = scenarioPlayer.Initialize(voiceLabel, null, new[] { "VOICE_MENU" }, true).ContinueWith(_ => scenarioPlayer.Play(voiceLabel))
                .Subscribe(result =>
                {
                }, () =>
                {
                    // When the voice ends on its own, the actor returns to its default pose only
                    // if the controller still records this voice as playing. The entry's images
                    // and the controller's voice state are reset either way.
                    if (voiceContent.VoiceID == voiceController.PlayVoiceID)
                    {
                        DefaultActor();
                    }
                    voiceContent.SetVoiceContentImages(VoiceContentType.NotActive);
                    voiceController.ClearVoice();
                }).AddTo(this);
        }

        public void DefaultActor()
        {
            // Each call is subscribed with no handlers, so the pose, face and gaze changes start
            // together and their results are dropped.
            scenario3d.PoseChara((Scenario.CharaId)characterID, "adv100001", 0.5f, 0f, DG.Tweening.Ease.InOutCubic).Subscribe();
            scenario3d.ChangeFace((Scenario.CharaId)characterID, 1, 0.5f, 0f).Subscribe();
            scenario3d.LookAt((Scenario.CharaId)characterID, LookAtTarget.Front, 10f, 0f, false).Subscribe();
        }

        public override void Init(Action initEndEvent)
        {
            // The dancer and the tab of DancerDetailsSceneData, the room and the profile, then the tabs joined.
            if (SceneData is DancerDetailsSceneData) { characterID = ((DancerDetailsSceneData)SceneData).CharacterID; selectType = ((DancerDetailsSceneData)SceneData).DancerDetailsType; }
            SetRoomBg();
            profileUI.SetProfile((int)characterID);
            profileToggle.actionOnToggle += isOn =>
            {
                // The tap sound plays and the tab is recorded only after initialisation has ended
                // and only when this tab differs from selectType, so the starting tab opens
                // silently. For this test to work, ToggleID must equal the matching
                // DancerDetailsType value.
                if (IsInitEnd && isOn && profileToggle.ToggleID != (int)selectType)
                {
                    SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
                    selectType = DancerDetailsType.Profile;
                    // Switching to the profile or killer trick tab stops the voice sound category.
                    // The voice tab's handler does not do this.
                    SoundManager.Stop(SoundCategory.VOICE, -1);
                }
                SetProfile(isOn);
            };

            killerTrickToggle.actionOnToggle += isOn =>
            {
                if (IsInitEnd && isOn && killerTrickToggle.ToggleID != (int)selectType)
                {
                    SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
                    selectType = DancerDetailsType.KillerTrick;
                    SoundManager.Stop(SoundCategory.VOICE, -1);
                }
                SetKillerTrickList(isOn);
            };

            voiceToggle.actionOnToggle += isOn =>
            {
                if (IsInitEnd && isOn && voiceToggle.ToggleID != (int)selectType)
                {
                    SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
                    selectType = DancerDetailsType.Voice;
                }
                SetVoice(isOn);
            };

            InitIsOnToggle();

            soulLinkButton.OnClickAsObservable().Subscribe(_ =>
            {
                SoulLinkSceneData data = new SoulLinkSceneData(characterID, SceneManage.Scene.Scenes.SoulLink, new[] { SceneManage.Scene.Scenes.SoulLink });
                ChangeChildScene(SceneManage.Scene.Scenes.SoulLink, data);
            }).AddTo(this);

            roomButton.OnClickAsObservable().Subscribe(_ =>
            {
                DressingRoomSceneData data = new DressingRoomSceneData(
                   characterID,
                   DressingRoomType.DressingRoom,
                   SceneManage.Scene.Scenes.DressingRoom,
                   new SceneManage.Scene.Scenes[] { SceneManage.Scene.Scenes.DressingRoom });
                ChangeChildScene(SceneManage.Scene.Scenes.DressingRoom, data);

            }).AddTo(this);

            // Loads the actor's animations, places the actor at actorPosition and sets its default
            // pose. base.Init is called only after all of that, so the end-of-init callback comes
            // after the actor is set up.
            scenario3d.OnLoadScenarioActorAnimation((Scenario.CharaId)characterID, data =>
            {
                scenario3d.AnimationClips = data.animations;
                scenario3d.SetChara((Scenario.CharaId)characterID, actorPosition, 1, null, true, true).Subscribe(_ =>
                {
                    DefaultActor();
                    base.Init(initEndEvent);
                }).AddTo(this);
            }).AddTo(this);
        }

        private void OnDestroy()
        {
            // Only the voice playback is kept in a field. The other subscriptions end through
            // AddTo(this).
            if (voiceDisposer != null)
            {
                voiceDisposer.Dispose();
                voiceDisposer = null;
            }
        }
    }
}
