// Stand-in for UnityEngine.TouchScreenKeyboard (the Unity engine is not available here): no
// on-screen keyboard shows here; Open keeps the text it was given.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public static bool isSupported { get { return false; } }
        public static bool visible { get { return false; } }

        public string text { get; set; }
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard(text ?? string.Empty);
        }
    }
}
