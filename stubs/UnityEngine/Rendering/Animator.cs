// Stand-in for UnityEngine.Animator (the Unity engine is not available here). No controller graph
// exists here, so the animator keeps a current state per the calls it gets: Play enters the named
// state, a trigger enters the state named like the trigger (the convention the game's popups rely
// on), and enabling the animator returns it to its unnamed default state. Every state lasts one
// second of the animator's time (virtual time times speed), so normalizedTime reaches 1 after a
// second. Parameters are stored as values.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private const float StateLength = 1f;
        private const string BaseLayer = "Base Layer.";

        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        private static uint[] crcTable;

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();

        private int stateFullPath;
        private int stateShortName;
        private float stateSeconds;
        private float lastSample;
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public bool applyRootMotion { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set { Sample(); m_Speed = value; }
        }

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            if (name == null) name = string.Empty;
            var table = crcTable ?? (crcTable = BuildCrcTable());
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name)) crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
            lock (hashNames) hashNames[hash] = name;
            return hash;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        /// <summary>Adds the time passed since the last look, while the animator runs.</summary>
        private void Sample()
        {
            float now = Time.time;
            if (isActiveAndEnabled) stateSeconds += (now - lastSample) * m_Speed;
            lastSample = now;
        }

        private void OnEnable()
        {
            EnterState(0, 0, 0f);
        }

        private void OnDisable()
        {
            Sample();
        }

        private void EnterState(int fullPath, int shortName, float normalizedTime)
        {
            stateFullPath = fullPath;
            stateShortName = shortName;
            stateSeconds = normalizedTime * StateLength;
            lastSample = Time.time;
        }

        /// <summary>
        /// Enters the state a hash names (by short name or full path) at the normalized time; with
        /// negative infinity, from the start unless that state already plays, which then goes on.
        /// </summary>
        private void EnterStateByHash(int hash, float normalizedTime)
        {
            bool current = hash == stateFullPath || hash == stateShortName;
            if (float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime))
            {
                if (current) return;
                normalizedTime = 0f;
            }
            if (current) { EnterState(stateFullPath, stateShortName, normalizedTime); return; }
            string name;
            lock (hashNames) hashNames.TryGetValue(hash, out name);
            if (name == null) { EnterState(hash, hash, normalizedTime); return; }
            int dot = name.LastIndexOf('.');
            if (dot >= 0) EnterState(hash, StringToHash(name.Substring(dot + 1)), normalizedTime);
            else EnterState(StringToHash(BaseLayer + name), hash, normalizedTime);
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { EnterStateByHash(stateNameHash, normalizedTime); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sample();
            return new AnimatorStateInfo(stateFullPath, stateShortName, stateSeconds / StateLength, StateLength, m_Speed, false);
        }

        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>Back to the default state.</summary>
        public void Rebind() { EnterState(0, 0, 0f); }

        public void StopPlayback() { }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            triggers.Add(id);
            EnterStateByHash(id, 0f);
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

        public void SetInteger(string name, int value) { integers[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { integers[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return integers.TryGetValue(id, out v) ? v : 0; }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
    }
}
