// Stand-in for UnityEngine.ParticleSystem (the Unity engine is not available here): the playing,
// paused and stopped states and the simulated time; no particles exist. A system plays on awake
// and, like Unity's default looping system, plays until stopped.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private bool paused;

        public bool isPlaying { get { return playing; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public bool isEmitting { get { return playing; } }

        /// <summary>The seconds the system has played since it was started.</summary>
        public float time { get; set; }

        private void Awake()
        {
            Play(false);
        }

        /// <summary>This system and, with withChildren, the systems below it.</summary>
        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.isStopped) ps.time = 0f;
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.playing) continue;
                ps.playing = false;
                ps.paused = true;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = false;
                ps.paused = false;
                ps.time = 0f;
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }

        /// <summary>Advances the time by t (from 0 with restart) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t) { Simulate(t, true, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.time = restart ? t : ps.time + t;
                ps.playing = false;
                ps.paused = true;
            }
        }

        /// <summary>True while the system plays or holds paused particles.</summary>
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.playing || ps.paused) return true;
            return false;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
