/*
 * Creates one T with new T() on the first read of Instance and returns that same object
 * afterwards; each type argument gets its own static instance.
 */
using UnityEngine;

public class SingletonClass<T> where T : new()
{
    private static T instance;

    //インスタンスを外から参照する場合のプロパティ
    //Singletonにしたクラスの使用方法は基本的に次の通り
    // SingletonClass<(自分のクラス)>.Instance.(使いたい関数名)
    public static T Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new T();
                if (null == instance)
                    Debug.LogError(typeof(T) + "is nothing");
            }
            return instance;
        }
    }
}
