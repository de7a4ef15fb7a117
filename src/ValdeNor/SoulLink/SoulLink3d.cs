/*
 * Drives the two 3D characters on the soul link screen. Init loads three Resources tables that map
 * character IDs to pose and facial presets. LoadActorAnimation must have emitted before
 * CreateActor's build finishes, because the build callback reads animData's clips. Each slot is
 * built out of view, then placed at a fixed share of the camera's width and given its default
 * pose. PlayActorAction switches among the default, item-get and item-present states. The item-get
 * state also plays a particle effect, a sound effect and lip-synced voice, and it keeps
 * IsVoicePlaying true until the voice stream completes or fails.
 */
using VELBEVEX.Excel;
using ValdeNor.Character;
using ValdeNor.Item;
using ValdeNor.Scenario;
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace ValdeNor.SoulLink
{
    /// <summary>
    /// ソウルリンク画面の3D処理
    /// </summary>
    public class SoulLink3d : MonoBehaviour
    {
        [SerializeField]
        private Camera actorCamera;

        [SerializeField]
        private GameObject presentGetEffectPrefab;
        private ParticleSystem presentGetEffect;

        /// <summary>
        /// Set by LoadActorAnimation and read inside CreateActor's build callback.
        /// </summary>
        private ScenarioActorAnimationData animData;
        private SoulLinkActorData soulLinkActorData;
        private SoulLinkActorItemGetData soulLinkActorItemGetData;
        private SoulLinkActorItemPresentData soulLinkActorItemPresentData;

        /// <summary>
        /// Set true when item-get starts and false only in the lip-sync error and completion
        /// handlers.
        /// </summary>
        public bool IsVoicePlaying { get; set; }

        /// <summary>
        /// Per-slot positions. Only y and z are used, because x is computed from the camera in
        /// SetActorPosition.
        /// </summary>
        [Header("Actorの位置")]
        [SerializeField]
        private Vector3[] actorsPosition = new Vector3[2];
        /// <summary>
        /// Per-slot Euler rotations, reapplied by ChangeActor after slots swap.
        /// </summary>
        [Header("Actorの回転")]
        [SerializeField]
        private Vector3[] actorsRotation = new Vector3[2];
        /// <summary>
        /// New actors are spawned 1000 units up while they build, then moved into place in the
        /// build callback.
        /// </summary>
        private Vector3 actorCreatePosition = new Vector3(0f, 1000.0f, 0f);

        /// <summary>
        /// Slot 0 sits on the left and slot 1 on the right. LookAt and ChangeActor assume exactly
        /// these two slots.
        /// </summary>
        private ActorSystem.Actor[] actors = new ActorSystem.Actor[2];
        /// <summary>
        /// Horizontal share of the camera's near-plane width for each slot: 15% for slot 0 and 85%
        /// for slot 1.
        /// </summary>
        private float[] actorScreenRate = new float[] { 0.15f, 0.85f };

        public void Init()
        {
            soulLinkActorData = Resources.Load<SoulLinkActorData>("SoulLinkActorData");
            soulLinkActorItemGetData = Resources.Load<SoulLinkActorItemGetData>("SoulLinkActorItemGetData");
            soulLinkActorItemPresentData = Resources.Load<SoulLinkActorItemPresentData>("SoulLinkActorItemPresentData");

            IsVoicePlaying = false;
        }

        public IObservable<ScenarioActorAnimationData> LoadActorAnimation()
        {
            return ScenarioActorAnimationData.LoadAsObservable().Do(data => animData = data);
        }

        public IObservable<Unit> CreateActor(int index, int charaID)
        {
            var currentContext = new ActorSystem.ActorContext();
            currentContext.SetDefault(charaID);

            // Every actor gets the same object name.
            string actorName = string.Format("Actor");

            // Rebuilding a slot destroys the actor already there before creating the new one.
            if (actors[index] != null)
            {
                Destroy(actors[index].gameObject);
            }

            GameObject actor = new GameObject(actorName, typeof(ActorSystem.Actor));
            actor.transform.SetParent(transform, false);
            actor.transform.position = actorCreatePosition;
            actor.transform.localRotation = Quaternion.Euler(actorsRotation[index]);
            actor.transform.localScale = Vector3.one;

            actors[index] = actor.GetComponent<ActorSystem.Actor>();

            // The build is asked for the IK, Interact and Dance modules. The Do block runs only
            // after the build emits, so placement, clips and pose are applied to a finished actor.
            return actors[index].BuildAsyncAsObservable(currentContext, ActorSystem.ActorContext.Module.IK | ActorSystem.ActorContext.Module.Interact | ActorSystem.ActorContext.Module.Dance).Do(_ => {

                actor.transform.position = SetActorPosition(index);

                actors[index].Spring.Reset(10);
                // AlwaysAnimate keeps the Animator updating even when the renderer is not visible
                // to any camera.
                actors[index].Pose.Animation.cullingMode = AnimatorCullingMode.AlwaysAnimate;

                //Actorの姿勢アニメーション設定
                if (animData.animations.Count > 0)
                    actors[index].Pose.Animation.AddClip(animData.animations);

                actors[index].Pose.Animation.PrepareAdditiveAnimation();

                // Every freshly built actor starts in its character's default pose and face.
                PlayActorAction(ActorDataType.Default, index, charaID);
            });
        }

        /// <summary>
        /// Actorを入れ換える
        /// </summary>
        public void ChangeActor()
        {
            // Swapping the slots and then reapplying position and rotation per index makes the two
            // actors trade sides on screen. Both slots must already hold actors.
            var temp = actors[0];
            actors[0] = actors[1];
            actors[1] = temp;

            for(int i=0;i< actors.Length;i++)
            {
                actors[i].gameObject.transform.position = SetActorPosition(i);
                actors[i].gameObject.transform.localRotation = Quaternion.Euler(actorsRotation[i]);
                actors[i].Spring.Reset(10);
            }
        }

        public void LookAt(bool isLookCamera)
        {
            LookAt(0, isLookCamera);
            LookAt(1, isLookCamera);
        }

        /// <summary>
        /// 目を動かす
        /// </summary>
        public void LookAt(int index, bool isLookCamera)
        {
            if (actors[index] != null)
            {
                // When not facing the camera, each actor looks at the other slot: index 0 targets
                // actors[1] and index 1 targets actors[0].
                Transform point = isLookCamera ? actorCamera.transform : actors[(index == 0 ? 1 : 0)].gameObject.transform;
                actors[index].HeadLook.LookTarget = point;
            }
        }

        public void PlayActorAction(ActorDataType actorDataType, int index, int charaID, int ratingType = 1)
        {
            switch (actorDataType)
            {
                case ActorDataType.Default:
                    // Takes the first row whose CharacterID matches, then applies its pose with a
                    // 0.3 crossfade and its facial preset.
                    var data = soulLinkActorData.param.FirstOrDefault(p => p.CharacterID == charaID);
                    actors[index].Pose.Animation.CrossFade(data.PoseName, 0.3f);
                    actors[index].Facial.SetPreset(data.FacialID);
                    break;
                case ActorDataType.ItemGet:
                    // Raised before the effect and voice start, so callers can tell the reaction
                    // is still running.
                    IsVoicePlaying = true;
                    //エフェクトがなかったら作る
                    if (presentGetEffect == null)
                    {
                        GameObject obj = Instantiate(presentGetEffectPrefab, transform);
                        presentGetEffect = obj.GetComponent<ParticleSystem>();
                    }

                    // Rows are matched on both character and rating type, and ratingType defaults
                    // to 1.
                    var getData = soulLinkActorItemGetData.param.FirstOrDefault(p => p.CharacterID == charaID && p.PleasureRatingType == ratingType);
                    actors[index].Pose.Animation.CrossFade(getData.PoseName, 0.3f);
                    actors[index].Facial.SetPreset(getData.FacialID);

                    //口を閉じて開く
                    int newIndex = actors[index].Facial.GetMouthMaxWeightIndex();
                    actors[index].LipSync.ChangeAaViseme(newIndex);

                    // Voice cue name with three-digit padding: charaID 5 and rating 2 give
                    // VO_ITEM_GET_C005_002.
                    string lipBlockName = string.Format("VO_ITEM_GET_C{0:D3}_{1:D3}", charaID, getData.PleasureRatingType);

                    //エフェクト再生
                    presentGetEffect.transform.position = new Vector3(actors[index].transform.position.x, 0.5f, 0.0f);
                    presentGetEffect.Play(true);
                    // The returned playback info is kept so this sound can be stopped when the
                    // voice ends.
                    var info = CRI.Adx2.SoundManager.PlaySe("SE_SYS_PRESENT");
                    actors[index].Facial.ResetMouth();
                    // The error and completion handlers clean up the same way: they stop the
                    // effect and sound, return the actor to its default pose and clear
                    // IsVoicePlaying. The subscription is tied to this object's lifetime.
                    actors[index].LipSync.LipSync(lipBlockName).Subscribe(_=> {

                        },
                        ex => {
                            presentGetEffect.Stop(true);
                            CRI.Adx2.SoundManager.Stop(info);
                            PlayActorAction(ActorDataType.Default, index, charaID);
                            IsVoicePlaying = false;
                        },
                        () => {
                            presentGetEffect.Stop(true);
                            CRI.Adx2.SoundManager.Stop(info);
                            PlayActorAction(ActorDataType.Default, index, charaID);
                            IsVoicePlaying = false;
                        }).AddTo(this);
                    break;
                case ActorDataType.ItemPresent:
                    // Looks up the character's present pose and face the same way the default case
                    // does.
                    var presentData = soulLinkActorItemPresentData.param.FirstOrDefault(p => p.CharacterID == charaID);
                    actors[index].Pose.Animation.CrossFade(presentData.PoseName, 0.3f);
                    actors[index].Facial.SetPreset(presentData.FacialID);
                    break;
            }
        }

        private Vector3 SetActorPosition(int index)
        {
            // Only the x of the two bottom near-plane corners is used. If they are -2 and 2, slot
            // 0 gets -2 + 0.15 × 4 = -1.4 and slot 1 gets 1.4.
            var nearLeft_pos = actorCamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, actorCamera.nearClipPlane));
            var nearRight_pos = actorCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, actorCamera.nearClipPlane));

            var newX = Mathf.Lerp(nearLeft_pos.x, nearRight_pos.x, actorScreenRate[index]);
            var pos = new Vector3(newX, actorsPosition[index].y, actorsPosition[index].z);

            return pos;
        }

        /// <summary>
        /// Releases the loaded tables and animation data.
        /// </summary>
        private void OnDestroy()
        {
            animData = null;
            soulLinkActorData = null;
            soulLinkActorItemGetData = null;
            soulLinkActorItemPresentData = null;
        }
    }
}
