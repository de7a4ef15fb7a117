// Stand-in for UnityEngine.SystemInfo (the Unity engine is not available here): each value comes
// from an environment variable when it is set (GAME_GPU_NAME, GAME_DEVICE_MODEL, GAME_DEVICE_ID,
// GAME_MEMORY_MB, GAME_OS), else from a plain default.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string Env(string variable, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static string graphicsDeviceName { get { return Env("GAME_GPU_NAME", "Stand-in GPU"); } }

        public static string deviceModel { get { return Env("GAME_DEVICE_MODEL", "Stand-in Device"); } }

        /// <summary>GAME_DEVICE_ID, else a hex id derived from this machine's name (the same on every run).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var value = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(value)) return value;
                using (var sha = SHA1.Create())
                {
                    var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }

        /// <summary>The memory in megabytes.</summary>
        public static int systemMemorySize
        {
            get
            {
                int mb;
                return int.TryParse(Environment.GetEnvironmentVariable("GAME_MEMORY_MB"), out mb) ? mb : 4096;
            }
        }

        public static string operatingSystem { get { return Env("GAME_OS", Environment.OSVersion.ToString()); } }
    }
}
