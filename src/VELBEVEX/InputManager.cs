/*
 * Static touch-state queries that read UnityEngine.Input afresh on every access; single and double
 * mean exactly one or exactly two active touches.
 */
using UnityEngine;

namespace VELBEVEX
{
    public static class InputManager
    {
        public static bool IsBeganSingleTap
        {
            get
            {
                bool isBegan = false;

                // Only the first touch's phase is checked; with no touches the count test
                // short-circuits before indexing.
                isBegan = 0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Began;

                return isBegan;
            }
        }

        public static bool IsEndSingleTap
        {
            get
            {
                bool isEnd = false;

                isEnd = 0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Ended;

                return isEnd;
            }
        }

        public static Vector2 SinglePosition
        {
            get
            {
                Vector2 pos = Vector2.zero;

                // Returns Vector2.zero unless there is exactly one touch, which looks the same as
                // a real touch at the origin.
                if(IsSingleTap){
                    pos = Input.GetTouch(0).position;
                }

                return pos;
            }
        }

        public static float DoubleDistance
        {
            get
            {
                float distance = 0f;

                if (IsDoubleTap) {
                    // Example: touches at (0,0) and (3,4) give 5 pixels; any other touch count
                    // gives 0.
                    distance = (Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude;
                }

                return distance;
            }
        }

        public static bool IsSingleTap
        {
            get
            {
                bool isTap = false;

                isTap = (Input.touchCount == 1);

                return isTap;
            }
        }

        public static bool IsDoubleTap
        {
            get
            {
                bool isTap = false;

                isTap = (Input.touchCount == 2);

                return isTap;
            }
        }

        public static bool IsMultiTap
        {
            get
            {
                bool isTap = false;

                // True for two or more touches, unlike IsDoubleTap, which needs exactly two.
                isTap = (1 < Input.touchCount);

                return isTap;
            }
        }
    }
}
