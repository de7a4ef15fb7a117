/*
 * A ScriptableObject asset holding connection settings, with one NetworkTypeSettings entry per
 * NetworkType. The entry matching the selected networkType supplies the protocol, host and initial
 * shared key, while timeout and retry count are global. The matched entry is cached on first use
 * and dropped by Initialize.
 */
using System;
using System.Linq;
using UnityEngine;


namespace VELBEVEX.Network
{
    public class NetworkConfig : ScriptableObject
    {
        public const string ConfigName = "VELBEVEX.Network.Config";

        public bool IsConnectServer => this.isConnectServer;
        [SerializeField] private bool isConnectServer = true;

        [SerializeField] private NetworkType networkType = default(NetworkType);
        [SerializeField] private NetworkTypeSettings[] settingList = default(NetworkTypeSettings[]);
        [SerializeField] private float timeoutSeconds = default(float);
        [SerializeField] private int retryCount = default(int);
        private NetworkTypeSettings currentSettingList;

        public NetworkType Type
        {
            get { return this.networkType; }
        }

        public ProtocolType ProtocolType
        {
            get { return this.CurrentNetworkSettings.ProtocolType; }
        }

        public string HostName
        {
            get { return this.CurrentNetworkSettings.HostName; }
        }

        public string InitialSharedKey
        {
            get { return this.CurrentNetworkSettings.InitialSharedKey; }
        }

        public float TimeoutSeconds
        {
            get { return this.timeoutSeconds; }
        }

        public int RetryCount
        {
            get { return this.retryCount; }
        }

        public int Platform
        {
            get
            {
                var platformType = PlatformType.Unknown;
                platformType = PlatformType.Android;
                // Returns the hash code of PlatformType.Android whatever the device is.
                return platformType.GetHashCode();
            }
        }

        public string Device
        {
            // Keeps the model text before the first dot and strips its spaces; for example "Model
            // X.2" becomes "ModelX".
            get { return SystemInfo.deviceModel.Split('.')[0].Replace(" ", string.Empty); }
        }

        public NetworkTypeSettings CurrentNetworkSettings
        {
            get
            {
                // Finds the first entry whose NetworkType matches and caches it. When none
                // matches, the result is null and the search reruns on the next access. In that
                // case ProtocolType, HostName and InitialSharedKey throw when read.
                return this.currentSettingList ?? (this.currentSettingList = this.settingList.FirstOrDefault(t => t.NetworkType == this.networkType));
            }
        }

        public string InitialApiUrl
        {
            // Builds "<protocol>://<host>/", where the protocol is written as the enum member's
            // name and the result ends with a slash.
            get { return string.Format("{0}://{1}/", this.ProtocolType.ToString(), this.HostName); }
        }

        public void Initialize()
        {
            // Clears the cached entry so that the next CurrentNetworkSettings read searches
            // settingList again.
            this.currentSettingList = null;
        }

        /// <summary>
        /// Stores the settings for each network configuration. 
        /// </summary>
        [Serializable]
        public class NetworkTypeSettings
        {
            [SerializeField] private NetworkType networkType = default(NetworkType);
            [SerializeField] private ProtocolType protocolType = default(ProtocolType);
            [SerializeField] private string hostName = default(string);
            [SerializeField] private string initialSharedKey = default(string);

            public NetworkType NetworkType => this.networkType;
            public ProtocolType ProtocolType => this.protocolType;
            public string HostName => this.hostName;
            public string InitialSharedKey => this.initialSharedKey;
        }
    }
}
