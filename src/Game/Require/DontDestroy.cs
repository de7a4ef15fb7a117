/*
 * Singleton base for managers that survive scene loads. The first object to wake claims the static
 * Instance and is kept across scenes, a later copy destroys itself, and the statics are cleared
 * only when the registered object goes away.
 */
using UnityEngine;

namespace Game.Require
{
    /// <summary>
    /// シーンをまたいで残る常駐マネージャーの基底。Generatorが生成し、Initを呼ぶ。
    /// </summary>
    public class DontDestroy<T> : MonoBehaviour where T : DontDestroy<T>
    {
        /// <summary>インスタンス</summary>
        public static T Instance { get; protected set; }

        /// <summary>生成済みか</summary>
        public static bool IsCreated { get; protected set; }

        /// <summary>
        /// Subclasses that override this must call base.Awake(), or Instance and IsCreated are
        /// never set.
        /// </summary>
        protected virtual void Awake()
        {
            // 二つ目は削除する
            if (Instance != null && Instance != this)
            {
                // Destroy is deferred to the end of the frame, so the return is what stops the
                // copy from taking over Instance.
                Destroy(gameObject);
                return;
            }
            // The cast holds because the constraint makes each subclass name itself as T, as in
            // CameraManager : DontDestroy<CameraManager>.
            Instance = (T)this;
            IsCreated = true;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>生成後の初期化</summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Destroying a rejected copy leaves the statics alone, so the object that first claimed
        /// Instance stays registered.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
                IsCreated = false;
            }
        }
    }
}
