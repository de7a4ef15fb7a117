// Stand-in for UnityEngine.AudioSource (the Unity engine is not available here): no sound; a
// played clip counts as playing for its length in unscaled virtual time (or until stopped when
// looping).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float position;
        private float lastSample;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }

        private float ClipLength { get { return clip == null ? 0f : clip.length; } }

        /// <summary>Brings the play position up to now; a clip that is not looping stops at its end.</summary>
        private void Sample()
        {
            float now = Time.unscaledTime;
            if (playing)
            {
                position += now - lastSample;
                if (position >= ClipLength)
                {
                    if (loop && ClipLength > 0f) position %= ClipLength;
                    else { playing = false; position = 0f; }
                }
            }
            lastSample = now;
        }

        public bool isPlaying { get { Sample(); return playing; } }

        /// <summary>The play position in seconds.</summary>
        public float time
        {
            get { Sample(); return position; }
            set { Sample(); position = Mathf.Clamp(value, 0f, ClipLength); }
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            Sample();
            if (clip == null) return;
            if (!paused) position = 0f;
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            Sample();
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            Sample();
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void UnPause()
        {
            Sample();
            if (!paused) return;
            paused = false;
            playing = true;
        }
    }
}
