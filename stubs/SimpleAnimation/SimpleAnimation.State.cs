// Stand-in for Unity's SimpleAnimation component (the package is not available here): a clip state and its weight's fade.
using UnityEngine;

public partial class SimpleAnimation
{
    public class State
    {
        private float fadeFrom;
        private float fadeTo;
        private float fadeLength;
        private float fadeTime;

        public State(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        public float weight { get; set; }

        /// <summary>Starts moving the weight to a target; a length of zero or less sets it at once.</summary>
        internal void FadeTo(float target, float length)
        {
            if (length <= 0f)
            {
                weight = target;
                fadeLength = 0f;
                return;
            }
            fadeFrom = weight;
            fadeTo = target;
            fadeLength = length;
            fadeTime = 0f;
        }

        internal void Step(float deltaTime)
        {
            if (fadeLength > 0f)
            {
                fadeTime += deltaTime;
                weight = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeLength);
                if (fadeTime >= fadeLength)
                {
                    fadeLength = 0f;
                }
            }
        }
    }
}
