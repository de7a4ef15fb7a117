// Stand-in for UnityEngine.Input (the Unity engine is not available here): no devices exist, so
// the host sets the touches, mouse and keys through the public static methods below, and the
// engine's loop calls EndFrame at each frame's end: a key or button goes down for one frame and up
// for one frame, an ended touch disappears, a new or moved touch becomes stationary.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly List<Touch> touchList = new List<Touch>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releaseNextFrame = new HashSet<KeyCode>();
        private static Vector3 mouse;

        static Input()
        {
            EngineHost.Resetting += Clear;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }

        /// <summary>The touches on the screen (only the first while multi-touch is off).</summary>
        public static Touch[] touches
        {
            get { return (multiTouchEnabled ? touchList : touchList.Take(1)).ToArray(); }
        }

        public static int touchCount { get { return multiTouchEnabled ? touchList.Count : Math.Min(1, touchList.Count); } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        private static KeyCode MouseKey(int button) { return (KeyCode)((int)KeyCode.Mouse0 + button); }

        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        /// <summary>The host's touches from now on (replacing those before).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            if (touches != null) touchList.AddRange(touches);
        }

        public static void SetMousePosition(Vector3 position) { mouse = position; }

        /// <summary>A key tap: down (and held) in the coming frame, up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            HoldKey(key);
            releaseNextFrame.Add(key);
        }

        /// <summary>A key goes down in the coming frame and stays held until ReleaseKey.</summary>
        public static void HoldKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        /// <summary>A held key goes up in the coming frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            releaseNextFrame.Remove(key);
            if (held.Remove(key)) up.Add(key);
        }

        public static void PressMouseButton(int button) { HoldKey(MouseKey(button)); }
        public static void ReleaseMouseButton(int button) { ReleaseKey(MouseKey(button)); }

        /// <summary>The host's pointer goes down: the left button and one touch beginning there.</summary>
        internal static void PointerPressed(Vector2 position)
        {
            mouse = position;
            HoldKey(KeyCode.Mouse0);
            SetTouches(new Touch { fingerId = 0, position = position, rawPosition = position, phase = TouchPhase.Began, tapCount = 1 });
        }

        /// <summary>The host's pointer goes up: the left button and the touch end there.</summary>
        internal static void PointerReleased(Vector2 position)
        {
            var previous = touchList.Count > 0 ? touchList[0].position : position;
            mouse = position;
            ReleaseKey(KeyCode.Mouse0);
            SetTouches(new Touch { fingerId = 0, position = position, rawPosition = position, deltaPosition = position - previous, phase = TouchPhase.Ended, tapCount = 1 });
        }

        /// <summary>Called by the engine's loop at the end of each frame.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var key in releaseNextFrame)
                if (held.Remove(key)) up.Add(key);
            releaseNextFrame.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                var t = touchList[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
                {
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    touchList[i] = t;
                }
            }
        }

        private static void Clear()
        {
            touchList.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
            releaseNextFrame.Clear();
            mouse = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
