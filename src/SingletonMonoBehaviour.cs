/*
 * Gives a MonoBehaviour subclass one reachable instance per type: Awake registers the first
 * component that wakes, OnDestroy clears the slot when that component goes, and reading Instance
 * with nothing registered builds a GameObject named after T that survives scene loads.
 */
using UnityEngine;

/// <summary>
/// シングルトン
/// </summary>

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    //インスタンスを外から参照する場合のプロパティ
    //Singletonにしたクラスの使用方法は基本的に次の通り
    //SingletonMonoBehaviour<(自分のクラス)>.Instance.(使いたい関数名)
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                CreateInstance();
            }
            return instance;
        }
    }

    /// <summary>
    /// Overrides must call base.Awake, or the component never registers itself.
    /// </summary>
    protected virtual void Awake()
    {
        if ((instance == null) && (instance != this))//多重設置防止
        {
            instance = this as T;
        }
    }

    public static void CreateInstance()
    {
        if (instance == null)
        {
            var go = new GameObject(typeof(T).ToString());
            // AddComponent runs the new component's Awake at once, so it registers itself before
            // this assignment stores the same object.
            instance = go.AddComponent<T>();
            DontDestroyOnLoad(instance);
        }
    }

    protected static bool Exists()
    {
        return instance != null;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
