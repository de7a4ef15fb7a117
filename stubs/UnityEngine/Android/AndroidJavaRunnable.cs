// Stand-in for UnityEngine.AndroidJavaRunnable (no Android device here).
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();
}
