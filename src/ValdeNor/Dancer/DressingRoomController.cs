/*
 * Drives a costume-selection screen that shows a background, builds a list of costume entries, and
 * spawns a rotatable 3D actor wearing the chosen costume. Init fills the list and calls
 * ChangeCostume, which marks the worn entry, refreshes the details panel and rebuilds the actor
 * through CreateActor. When the player picks a new costume, the effect, voice and pose play after
 * the actor rebuild finishes; in ChangeCostume mode a team update request is sent first.
 * CreateActor reads animData once a build completes, so LoadActorAnimation must have delivered its
 * data before then. costumeID, actor and changeAnimCoroutine are shared by all of these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using ValdeNor.Character;
using ValdeNor.Menu;
using ValdeNor.ActorSystem;
using ValdeNor.Team;
using VELBEVEX.Network;
using UnityEngine.UI;
using Game.UIEventTrigger;
using VELBEVEX.Excel;
using VELBEVEX.AssetBundle;

namespace ValdeNor.Dancer
{
    /// <summary>
    /// 衣装選択画面管理
    /// </summary>
    public class DressingRoomController : MonoBehaviour
    {
        [SerializeField] Image bgImage = default;
        [SerializeField] CostumeDetails costumeDetails = default;

        [SerializeField] GameObject changeCostumeUIObj = default;
        [SerializeField] GameObject dressingRoomUIObj = default;
        [SerializeField] UIEventTrigger rotLeftButton = default;
        [SerializeField] UIEventTrigger rotRightButton = default;
        [SerializeField] UIEventTrigger dragTrigger = default;

        [SerializeField] Transform contentParent = default;
        /// <summary>
        /// Entries are cloned alternately from the Up and Down templates, starting with Up.
        /// </summary>
        [SerializeField] CostumeContent costumeContentUp = default;
        [SerializeField] CostumeContent costumeContentDown = default;

        [SerializeField] Vector3 actorPosition = new Vector3(0, 0, 0);
        [SerializeField] Transform actorParent = default;
        [SerializeField] float rotSpeed = 100;

        [SerializeField] ParticleSystem wearingEffectPrefab = default;
        [SerializeField] Vector3 effectPosition = new Vector3(0, 1, 0);
        /// <summary>
        /// Created on first use as a child of the current actor, so destroying the actor also
        /// destroys the effect; Unity then reports it as null, and it is created again for the next
        /// actor.
        /// </summary>
        ParticleSystem wearingEffect;

        Actor actor;
        Scenario.ScenarioActorAnimationData animData;
        /// <summary>
        /// Name of a Resources asset holding one row per character, with a background ID and a
        /// side.
        /// </summary>
        readonly string roomBgPath = "CharacterRoomBgData";
        /// <summary>
        /// characterID 5 gives "adv005001".
        /// </summary>
        string poseNameFormat = "adv{0:D3}001";
        string defaultPoseName = "adv100001";
        /// <summary>
        /// characterID 5 and voiceID 2 give "VO_KIGAE_C005_002".
        /// </summary>
        string voiceFormat = "VO_KIGAE_C{0:D3}_{1:D3}";
        /// <summary>
        /// The actor is built far off screen and moved to actorPosition only after its build
        /// completes.
        /// </summary>
        Vector3 actorCreatePosition = new Vector3(0, 1000, 0);

        int characterID = 1;
        int costumeID = 1;
        /// <summary>
        /// Starts at 0, so the first pick is from 1, 2 and 3.
        /// </summary>
        int voiceID;
        bool isChangeCostume;
        /// <summary>
        /// Flips after each entry is created, so the two templates alternate through the list.
        /// </summary>
        bool isUpContent = true;

        List<CostumeContent> costumeContentList = new List<CostumeContent>();
        DressingRoomType roomType;
        Coroutine changeAnimCoroutine;

        readonly string trickVoiceFormat = "VO_PART_C{0:D3}_021";
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the limit is 10 to 19 and the voice
        /// plays after 11 to 20 counted flicks.
        /// </summary>
        const int minTrickCount = 10;
        const int maxTrickCount = 20;
        int trickCount;
        int trickCountLimit = maxTrickCount;
        bool isRightFlick = true;
        /// <summary>
        /// Cleared when a drag ends, so the first move of every drag counts as one flick.
        /// </summary>
        bool isFirstFlick;

        void Start()
        {
            rotLeftButton.LongPressAction = () =>
            {
                OnPointerDown(true);
            };
            rotRightButton.LongPressAction = () =>
            {
                OnPointerDown(false);
            };
            dragTrigger.DragAction = OnDragRot;
            dragTrigger.EndDragObjectAction = () =>
            {
                isFirstFlick = false;
            };
            trickCountLimit = Random.Range(minTrickCount, maxTrickCount);
        }

        /// <summary>
        /// Called repeatedly while a rotate button is held, so the turn is scaled by frame time.
        /// With rotSpeed 100 at 60 fps, each call turns about 1.67 degrees. The X and Z angles are
        /// reset to 0.
        /// </summary>
        void OnPointerDown(bool isLeft)
        {
            var vec = isLeft ? rotSpeed * Time.deltaTime : -rotSpeed * Time.deltaTime;
            actor.transform.localEulerAngles = new Vector3(0, actor.transform.localEulerAngles.y + vec, 0);
        }

        void OnDragRot(Vector2 vec)
        {
            // The drag delta is measured in percent of screen width, so the same gesture turns the
            // same amount on any resolution. With a 1000-pixel-wide screen, a 20-pixel drag gives
            // 2, and then 2 × 100 × 0.016 = 3.2 degrees.
            var value = vec.x / (Screen.width * 0.01f) * rotSpeed * Time.deltaTime;
            actor.transform.localEulerAngles = new Vector3(0, actor.transform.localEulerAngles.y + value, 0);
            // A negative value (leftward drag) is passed as a right flick.
            FlickTrick(value < 0);
        }

        /// <summary>
        /// 左右に回転したときに呼ぶ
        /// </summary>
        /// <param name="isRight"></param>
        void FlickTrick(bool isRight)
        {
            // The previous direction is kept so that only a change of direction adds to the count.
            bool tmp = isRightFlick;
            isRightFlick = isRight;

            if (!isFirstFlick)
            {
                isFirstFlick = true;
                trickCount++;
                Debug.LogFormat("isFirstFlick {0}", trickCount);
            }
            else if (tmp != isRightFlick)
            {
                trickCount++;
                Debug.LogFormat("Flick {0}", trickCount);
            }

            // Once the count passes the limit, the character voice plays, the count resets and a
            // new random limit is drawn.
            if (trickCount > trickCountLimit)
            {
                CRI.Adx2.SoundManager.PlayVoice(string.Format(trickVoiceFormat, characterID));
                trickCount = 0;
                trickCountLimit = Random.Range(minTrickCount, maxTrickCount);
                Debug.LogFormat("next {0}", trickCountLimit);
            }
        }

        /// <summary>
        /// スキルツリーボタンイベント
        /// </summary>
        /// <returns></returns>
        public System.IObservable<Unit> SkillTreeButtonClick()
        {
            return costumeDetails.SkillTreeButtonClick();
        }

        /// <summary>
        /// 初期化（チーム編成用）
        /// </summary>
        /// <param name="charaID"></param>
        /// <param name="roomType"></param>
        /// <param name="initEndEvent"></param>
        public void Init(int charaID, DressingRoomType roomType, System.Action initEndEvent)
        {
            // Team-building path: the starting costume comes from the selected dancer of the
            // current team, not from an argument.
            characterID = charaID;
            this.roomType = roomType;
            SetBGImage();
            CRI.Adx2.SoundManager.LoadCueSheet("VOICE_PART");
            changeCostumeUIObj.SetActive(roomType == DressingRoomType.ChangeCostume);
            dressingRoomUIObj.SetActive(roomType == DressingRoomType.DressingRoom);
            var dancerData = SingletonMonoBehaviour<TeamManager>.Instance.CurrentTeam.SelectDancer;
            costumeID = dancerData.CostumeID;
            var costumeDatas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCostumeDataList((CommonEnums.CharacterID)characterID);
            // The templates are switched on while they are cloned so that the clones start active,
            // and the templates are hidden again afterwards.
            costumeContentUp.gameObject.SetActive(true);
            costumeContentDown.gameObject.SetActive(true);
            for (int i = 0; i < costumeDatas.Count; i++)
            {
                CreateCostumeContent(costumeDatas[i]);
            }
            costumeContentUp.gameObject.SetActive(false);
            costumeContentDown.gameObject.SetActive(false);
            // isChangeCostume is still false here, so the first actor build plays no effect or
            // voice.
            ChangeCostume(costumeID, initEndEvent);
        }

        /// <summary>
        /// 初期化（図鑑用）
        /// </summary>
        /// <param name="data"></param>
        /// <param name="roomType"></param>
        /// <param name="initEndEvent"></param>
        /// <param name="costumeID"></param>
        public void Init(DancerCostume.ResponseBody.BasicData data, DressingRoomType roomType, System.Action initEndEvent, int costumeID = 1)
        {
            characterID = data.CharacterId;
            this.roomType = roomType;
            // Collection path: the starting costume comes from the argument, which defaults to 1.
            this.costumeID = costumeID;
            SetBGImage();
            CRI.Adx2.SoundManager.LoadCueSheet("VOICE_PART");
            costumeContentUp.gameObject.SetActive(true);
            costumeContentDown.gameObject.SetActive(true);
            for (int i = 0; i < data.DancerCostumeList.Length; i++)
            {
                CreateCostumeContent(data.DancerCostumeList[i]);
            }
            costumeContentUp.gameObject.SetActive(false);
            costumeContentDown.gameObject.SetActive(false);
            ChangeCostume(costumeID, initEndEvent);
        }

        /// <summary>
        /// 背景画像設定
        /// </summary>
        void SetBGImage()
        {
            // The image stays transparent until the sprite has loaded.
            bgImage.color = Color.clear;
            var bgData = Resources.Load<CharacterRoomBgData>(roomBgPath);
            var root = bgData.param.FirstOrDefault(p => p.CharacterID == characterID);
            // Used as the X value of both anchors, so 0 pins the background to the left edge and 1
            // pins it to the right edge.
            int dir = root.LeftOrRight;
            // Picks index 0 to 2 to choose one of three suffixes.
            int num = Random.Range(0, 3);
            string[] times = new string[3] { "D", "E", "N" };
            // BgId 12 with index 1 gives "BG012_E".
            string path = string.Format("BG{0:D3}_{1}", root.BgId, times[num]);

            AssetLoader.LoadAsObservable<Sprite>(AssetPath.BgImage(path))
                .Subscribe(
                    sprite =>
                    {
                        bgImage.color = Color.white;
                        bgImage.sprite = sprite;
                        // The sprite is scaled to the image height while keeping its aspect ratio.
                        // A 1080-high rect with a 540-high sprite gives scale 2, so a 960-wide
                        // sprite becomes 1920 wide.
                        var scale = bgImage.rectTransform.rect.height / sprite.rect.height;
                        bgImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, bgImage.rectTransform.sizeDelta.y);
                        bgImage.rectTransform.anchorMin = new Vector2(dir, 0);
                        bgImage.rectTransform.anchorMax = new Vector2(dir, 1);
                        bgImage.rectTransform.anchoredPosition = Vector2.zero;
                    },
                    ex => Debug.LogError("SetImage Error: " + ex.Message)
                ).AddTo(this);
        }

        public System.IObservable<Scenario.ScenarioActorAnimationData> LoadActorAnimation()
        {
            // Stores the loaded data as a side effect, because CreateActor adds its animations to
            // every new actor.
            return Scenario.ScenarioActorAnimationData.LoadAsObservable().Do((data) => animData = data);
        }

        /// <summary>
        /// Actor作成
        /// </summary>
        /// <returns></returns>
        System.IObservable<Unit> CreateActor()
        {
            if (actor != null)
            {
                // The old actor is destroyed first. Its child effect goes with it.
                Destroy(actor.gameObject);
            }
            if(changeAnimCoroutine!=null)
            {
                // The running pose coroutine refers to the old actor, so it is stopped.
                StopCoroutine(changeAnimCoroutine);
            }

            var actorObj = new GameObject("Actor", typeof(Actor));
            var newActor = actorObj.GetComponent<Actor>();
            actor = newActor;
            actorObj.transform.SetParent(actorParent, actorCreatePosition, Quaternion.Euler(0, 180, 0), Vector3.one);
            var context = new ActorContext();

            return context.SetCostumeAsync(characterID, costumeID)
                .ContinueWith(_ => newActor.BuildAsyncAsObservable(context, ActorContext.Module.IK | ActorContext.Module.Interact | ActorContext.Module.Dance))
                .Where(_ => newActor == actor)
                .Do((_) =>
                {
                    actor.Pose.Animation.cullingMode = UnityEngine.AnimatorCullingMode.AlwaysAnimate;
                    actor.Pose.Animation.AddClip(animData.animations);
                    actor.Pose.Animation.PrepareAdditiveAnimation();
                    // Moved from the off-screen build position into view only now.
                    actorObj.transform.localPosition = actorPosition;
                    actor.Spring.Reset(10);
                    actor.Pose.Animation.CrossFade(defaultPoseName, 0.3f);
                    actor.Facial.SetPreset(1, 0f);
                });
        }

        void CreateCostumeContent(DancerCostume.ResponseBody.BasicData.DancerCostumeData data)
        {
            // Wraps server costume data so it can share the CostumeData path.
            var costumeData = new CostumeData(data.DancerCostume);
            CreateCostumeContent(costumeData, data.IsOpenCostume, data.CardId);
        }

        /// <summary>
        /// 衣装UI作成
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isOpen"></param>
        /// <param name="cardID"></param>
        void CreateCostumeContent(CostumeData data, bool isOpen = true, int cardID = 1)
        {
            // The clone is parented under contentParent, so list order follows creation order.
            var costume = isUpContent ? Instantiate<CostumeContent>(costumeContentUp, contentParent) : Instantiate<CostumeContent>(costumeContentDown, contentParent);
            isUpContent = !isUpContent;
            costume.Set(data, characterID, isOpen, cardID);
            costume.wearButtonClick()
                .Subscribe(_ =>
                {
                    // Pressing the button for the costume already worn does nothing.
                    if (costumeID != costume.costumeData.CostumeID)
                    {
                        // Marks the change as player-made so that the effect and voice play after
                        // the rebuild.
                        isChangeCostume = true;
                        ChangeCostume(costume.costumeData.CostumeID);
                    }
                })
                .AddTo(this);
            costumeContentList.Add(costume);
        }

        /// <summary>
        /// コスチュームデータにあるコスチュームIDとコスチュームContent内にあるコスチュームデータのコスチュームIDが一致する場合に取得
        /// </summary>
        /// <returns></returns>
        public CostumeContent GetCostumeContent()
        {
            // Returns null when no entry matches the current costumeID.
            var content = costumeContentList.FirstOrDefault(c => c.costumeData.CostumeID == this.costumeID);
            return content;
        }

        /// <summary>
        /// 衣装の変更
        /// </summary>
        /// <param name="costumeID"></param>
        /// <param name="createActorFinished"></param>
        void ChangeCostume(int costumeID, System.Action createActorFinished = null)
        {
            // The old entry must be looked up before costumeID is overwritten, because the lookup
            // uses that field.
            var nowContent = GetCostumeContent();

            if (nowContent != null)
            {
                nowContent.SetWearing(false, roomType);
            }

            this.costumeID = costumeID;
            var nextContent = GetCostumeContent();
            nextContent.SetWearing(true, roomType);
            costumeDetails.SetDetails(nextContent, roomType);

            CreateActor()
                .Subscribe(_ =>
                {
                    ChangeCostume();
                    // Runs only when this build is still the current actor, because CreateActor
                    // drops superseded builds.
                    createActorFinished?.Invoke();
                })
                .AddTo(this);
        }

        void ChangeCostume()
        {
            // Only player-made changes reach this block. The flag is cleared afterwards in every
            // case.
            if (isChangeCostume)
            {
                if (roomType == DressingRoomType.ChangeCostume)
                {
                    // Sends the current team ID, the selected dancer index plus one, and the new
                    // costume ID.
                    var team = new TeamCostume(SingletonMonoBehaviour<TeamManager>.Instance.CurrentTeamID,
                        SingletonMonoBehaviour<TeamManager>.Instance.CurrentTeam.SelectDancerIndex + 1, costumeID);

                    team.OnRequestAsObservable<TeamCostume>()
                            .Subscribe(nwData => SingletonMonoBehaviour<TeamManager>.Instance.GetTeam(nwData.ResponseData.TeamId).ChangeCostume(nwData.ResponseData),
                            () =>
                            {
                                if(changeAnimCoroutine!=null)
                                {
                                    StopCoroutine(changeAnimCoroutine);
                                }
                                // Stopped first so that two pose sequences never overlap on the
                                // actor.
                                changeAnimCoroutine = StartCoroutine(ChangeCostumePoseAnim());
                            })
                            .AddTo(this);
                }
                else
                {
                    changeAnimCoroutine = StartCoroutine(ChangeCostumePoseAnim());
                }
            }
            isChangeCostume = false;
        }

        IEnumerator ChangeCostumePoseAnim()
        {
            //PlayEffect
            if (wearingEffect == null)
            {
                wearingEffect = Instantiate(wearingEffectPrefab, actor.gameObject.transform);
                wearingEffect.transform.localPosition = effectPosition;
            }
            wearingEffect.Play();

            CRI.Adx2.SoundManager.PlaySe("SE_SYS_KIGAE_EFFECT");

            //セリフ再生
            var list = new List<int> { 1, 2, 3 };
            // Removes the last voice so that the same line is never played twice in a row. After
            // 2, the pick is 1 or 3.
            list.Remove(voiceID);
            voiceID = list[Random.Range(0, list.Count)];

            CRI.Adx2.SoundManager.PlayVoice(string.Format(voiceFormat, characterID, voiceID));

            //アニメーション変更
            actor.Pose.Animation.CrossFade(string.Format(poseNameFormat, characterID), 0.3f);
            // The character pose is held for one second before it blends back to the default pose.
            yield return new WaitForSeconds(1f);
            actor.Pose.Animation.CrossFade(defaultPoseName, 0.3f);
            // Cleared so that later stop checks skip a finished coroutine.
            changeAnimCoroutine = null;
        }

        void OnDestroy()
        {
            // Releases the cue sheet loaded by both Init overloads.
            CRI.Adx2.SoundManager.UnloadCueSheet(new string[] { "VOICE_PART" });

            for (int i = 0; i < costumeContentList.Count; i++)
            {
                // Each cloned entry is destroyed explicitly, along with its wear-button
                // subscription tied to this object.
                Destroy(costumeContentList[i].gameObject);
                costumeContentList[i] = null;
            }

            costumeContentList.Clear();
            costumeContentList = null;
            changeAnimCoroutine = null;
            wearingEffect = null;

            animData = null;
        }
    }
}
