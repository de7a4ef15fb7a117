// Stand-in for UnityEngine.ScreenOrientation (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>The orientation of the screen, with Unity's numeric values.</summary>
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }
}
