/*
 * Describes one effect prefab and where to place it, and manages the single instance spawned from
 * it. Create instantiates the prefab under the player's transform and places it relative to a
 * locator, the camera or an actor bone. It then starts the particle systems, or destroys the
 * instance if placement fails. Pause and Resume act on every particle system and animator under
 * the instance, and Clear destroys it.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // 再生エフェクト情報
    [System.Serializable]
    public sealed class EffectPlayData
    {
        public GameObject prefab = null; // エフェクトプレハブ 
        public Vector3 position = Vector3.zero; // 位置
        public Vector3 rotate = Vector3.zero; // 回転
        /// <summary>
        /// In the code, -1 places the effect from the team locator and -2 from the camera; other
        /// negative values leave the spawned transform where it is.
        /// </summary>
        public int actorIndex = -1; // 紐づくキャラ(-1でなし)
        public string actorBoneName; // キャラの骨格名
        /// <summary>
        /// Read only for bone placement, where it parents the instance to the bone instead of
        /// setting a world position.
        /// </summary>
        public bool childlize = false; // キャラの子供にするか

        private GameObject m_instance = null; // 生成物

        public EffectPlayData()
        {
        }

        // エフェクトを消す
        public void Clear()
        {
            if (m_instance)
            {
                // DestroyImmediate removes the object at once, and clearing the reference lets
                // Create spawn again.
                GameObject.DestroyImmediate(m_instance);
                m_instance = null;
            }
        }

        // エフェクトを生成
        public void Create(ICutscenePlayer player)
        {
            // Unity's object-to-bool conversion treats an instance destroyed elsewhere as absent,
            // so Create spawns a new one.
            if (!m_instance && prefab != null)
            {
                // Spawned as a child of the player's transform, so the locator branch's local
                // position and rotation are relative to the player.
                m_instance = GameObject.Instantiate(prefab, player.transform);

                // 座標系を変更する
                if (!SetPotition(m_instance.transform, player))
                {
                    GameObject.DestroyImmediate(m_instance, true);
                    return;
                }

                // particle再生
                ParticleSystem[] particles = m_instance.GetComponentsInChildren<ParticleSystem>();
                foreach(var p in particles)
                {
                    // Particles are started only after placement succeeds, so a failed placement
                    // never plays.
                    p.Play();
                }
            }
        }
        
        // 座標を設定する
        private bool SetPotition(Transform trans, ICutscenePlayer player)
        {
            // 0未満ならキャラクター外
            if (actorIndex < 0)
            {
                // ロケーターからの座標指定
                if (actorIndex == -1 && CutsceneActorLocator.Instance != null)
                {
                    // Locator 0 gives the reference orientation and the team's locator gives the
                    // origin.
                    Transform setPosLoc = CutsceneActorLocator.Instance.GetLocator(0);
                    Transform playerLoc = CutsceneActorLocator.Instance.GetLocator(player.TeamIndex);

                    // ロケーターの中心から角度をずらす
                    float diffAngle = Vector3.Angle(setPosLoc.forward, playerLoc.forward);
                    // The offset is turned about world up by the angle between the two locators'
                    // forward vectors; Vector3.Angle is unsigned (0 to 180), so a locator turned
                    // 90 degrees either way gives +90.
                    trans.localPosition = playerLoc.localPosition + (Quaternion.AngleAxis(diffAngle, Vector3.up) * position);
                    trans.localRotation = playerLoc.localRotation * Quaternion.Euler(rotate);
                }
                // カメラからの座標指定
                else if (actorIndex == -2)
                {
                    var cam = player.GetCamera().Body;
                    // World-space placement: an offset of (0,0,5) puts the effect 5 units ahead
                    // along the camera's view direction.
                    trans.position = cam.transform.position + cam.transform.rotation * position;
                    trans.rotation = cam.transform.rotation * Quaternion.Euler(rotate);
                }
                return true;
            }

            ValdeNor.ActorSystem.Actor act = player.GetActor(actorIndex);
            if (act)
            {
                // The bone is looked up by name; a missing actor or bone makes this method return
                // false, and Create then destroys the instance.
                Transform bone = act.Skeleton[actorBoneName];
                if (bone)
                {
                    if (childlize)
                    {
                        // 親がスケールしている場合は子供のスケールをそれに合わせて変更する
                        Vector3 childScale = trans.localScale;
                        Vector3 parentScale = bone.lossyScale;
                        // Dividing by the bone's world scale cancels it after parenting: prefab
                        // scale 1 under a bone scaled 2 becomes 0.5, so the effect keeps its world
                        // size.
                        childScale.x /= parentScale.x;
                        childScale.y /= parentScale.y;
                        childScale.z /= parentScale.z;

                        // 親子関係にしてローカルに値を代入
                        trans.SetParent(bone, false);
                        trans.localPosition = position;
                        // Adds rotate to the Euler angles component by component rather than
                        // composing quaternions.
                        trans.localRotation = Quaternion.Euler(trans.localRotation.eulerAngles + rotate);
                        trans.localScale = childScale;
                    }
                    else
                    {
                        // モデルからのワールド座標指定
                        trans.position = bone.localToWorldMatrix.MultiplyPoint3x4(position);
                        trans.rotation = Quaternion.Euler(trans.rotation.eulerAngles + rotate);
                    }
                    return true;
                }
            }
            return false;
        }
        
        // 一時停止
        public void Pause()
        {
            if (m_instance != null)
            {
                // ParticleSystemを全て取得して止める
                ParticleSystem[] particles = m_instance.GetComponentsInChildren<ParticleSystem>();
                foreach (var p in particles)
                {
                    p.Pause();
                }

                // Animatorを全て取得して止める
                Animator[] animators = m_instance.GetComponentsInChildren<Animator>();
                foreach (var a in animators)
                {
                    // Speed 0 freezes each animator; Resume later sets each speed to
                    // Time.timeScale.
                    a.speed = 0f;
                }
            }
        }

        // 再開
        public void Resume()
        {
            if (m_instance != null)
            {
                // ParticleSystemを全て取得して再生
                ParticleSystem[] particles = m_instance.GetComponentsInChildren<ParticleSystem>();
                foreach (var p in particles)
                {
                    p.Play();
                }

                // Animatorを全て取得して動かす
                Animator[] animators = m_instance.GetComponentsInChildren<Animator>();
                foreach (var a in animators)
                {
                    a.speed = Time.timeScale;
                }
            }
        }
    }
}
