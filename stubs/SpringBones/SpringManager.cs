// Stand-in for the spring bone package's SpringManager (the package is not available here): holds the connections it drives and
// counts down a reset, the frames during which the bones are held at rest; nothing is simulated.
using UnityEngine;

namespace Framework.SpringBones
{
    public class SpringManager : MonoBehaviour
    {
        public SpringConnection[] springConnections = new SpringConnection[0];

        private int resetFrames;

        /// <summary>Holds the bones at rest for the given number of frames.</summary>
        public void Reset(int frames = 1)
        {
            resetFrames = Mathf.Max(resetFrames, frames);
        }

        /// <summary>Puts the bones at rest at once, ending any reset under way.</summary>
        public void ForceReset()
        {
            resetFrames = 0;
        }

        private void LateUpdate()
        {
            if (resetFrames > 0)
            {
                resetFrames--;
            }
        }
    }
}
