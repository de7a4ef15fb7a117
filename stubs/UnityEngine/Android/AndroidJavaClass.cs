// Stand-in for UnityEngine.AndroidJavaClass (no Android device here): static calls go to AndroidDevice.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
