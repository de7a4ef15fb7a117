// Stand-in for UnityEngine.AndroidJavaException (no Android device here).
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
