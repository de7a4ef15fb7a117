// Stand-in for UnityEngine.ExecuteInEditMode (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
