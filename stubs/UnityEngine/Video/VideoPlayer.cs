// Stand-in for UnityEngine.Video.VideoPlayer (the Unity engine is not available here): a
// placeholder that shows nothing. Preparing completes on the next frame (prepareCompleted); playing
// runs for the clip's length (one second for a URL) in unscaled virtual time, advanced each frame,
// then raises loopPointReached and stops, or starts over when looping.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private const double UrlLength = 1.0;
        private const float FrameRate = 30f;

        private bool preparing;
        private bool playWhenPrepared;
        private bool playing;
        private bool paused;
        private double position;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        /// <summary>
        /// Nothing in this stub raises errorReceived, since no media is ever opened, whereas Unity
        /// raises it when a source fails.
        /// </summary>
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public VideoClip clip { get; set; }
        public string url { get; set; } = string.Empty;
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public RenderTexture targetTexture { get; set; }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get { return playing; } }
        public bool isPaused { get { return paused; } }

        /// <summary>The length of what is to play: the clip's, or one second for a URL.</summary>
        public double length
        {
            get
            {
                if (source == VideoSource.VideoClip) return clip == null ? 0.0 : clip.length;
                return string.IsNullOrEmpty(url) ? 0.0 : UrlLength;
            }
        }

        /// <summary>
        /// The frame rate is a fixed 30 in this stub, whatever the clip, whereas Unity reports the
        /// source's own rate.
        /// </summary>
        public float frameRate { get { return FrameRate; } }
        public ulong frameCount { get { return (ulong)(length * FrameRate); } }

        /// <summary>The play position in seconds.</summary>
        public double time { get { return position; } set { position = System.Math.Max(0.0, System.Math.Min(value, length)); } }

        /// <summary>The frame shown: -1 before the player is prepared.</summary>
        public long frame
        {
            get { return isPrepared ? (long)(position * FrameRate) : -1; }
            set { time = value / (double)FrameRate; }
        }

        private bool HasSource { get { return length > 0.0; } }

        public void Prepare()
        {
            if (isPrepared || preparing || !HasSource) return;
            preparing = true;
        }

        public void Play()
        {
            if (!HasSource) return;
            if (!isPrepared) { Prepare(); playWhenPrepared = true; return; }
            StartPlaying();
        }

        private void StartPlaying()
        {
            if (position >= length) position = 0.0;
            playing = true;
            paused = false;
            started?.Invoke(this);
        }

        public void Pause()
        {
            if (!HasSource) return;
            if (!isPrepared) Prepare();
            playWhenPrepared = false;
            playing = false;
            paused = true;
        }

        public void Stop()
        {
            preparing = false;
            playWhenPrepared = false;
            isPrepared = false;
            playing = false;
            paused = false;
            position = 0.0;
        }

        /// <summary>
        /// Both audio calls have empty bodies in this stub, so no track is switched or routed,
        /// unlike Unity, where they set a track's state and the AudioSource that plays it.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        private void OnEnable()
        {
            if (playOnAwake && HasSource) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (playWhenPrepared && !playing && isActiveAndEnabled)
                {
                    playWhenPrepared = false;
                    StartPlaying();
                }
                return;
            }
            if (!playing) return;
            position += Time.unscaledDeltaTime;
            if (position < length) return;
            if (isLooping)
            {
                position = length > 0.0 ? position % length : 0.0;
                loopPointReached?.Invoke(this);
            }
            else
            {
                position = length;
                playing = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
