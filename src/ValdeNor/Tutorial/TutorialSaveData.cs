/*
 * Stores tutorial progress as a JsonSaveData subclass with itself as the type argument: the
 * tutorial gacha response data, the user info response data, and a flag for whether the download
 * has started. Each value is a private SerializeField backing field, which Unity's serializer can
 * reach, exposed through a plain get/set property.
 */
using Game.Require;
using VELBEVEX;
using VELBEVEX.Network.Common;
using static VELBEVEX.Network.TutorialGacha;
using static VELBEVEX.Network.UserInfo;
using UnityEngine;
using VELBEVEX.Network;

namespace ValdeNor.Tutorial
{
    public class TutorialSaveData : JsonSaveData<TutorialSaveData>
    {
        /// <summary>
        /// The properties do no checks or conversion: a setter replaces the stored value and a
        /// getter returns it as it is.
        /// </summary>
        [SerializeField]
        private global::VELBEVEX.Network.TutorialGacha.ResponseBody.BasicData gachaData;
        [SerializeField]
        private global::VELBEVEX.Network.UserInfo.ResponseBody.BasicData userInfo;
        [SerializeField]
        private bool isDownloadStarted;

        public global::VELBEVEX.Network.TutorialGacha.ResponseBody.BasicData GachaData
        {
            get => gachaData;
            set => gachaData = value;
        }

        public global::VELBEVEX.Network.UserInfo.ResponseBody.BasicData UserInfo
        {
            get => userInfo;
            set => userInfo = value;
        }
        
        public bool IsDownloadStarted
        {
            get => isDownloadStarted;
            set => isDownloadStarted = value;
        }
    }
}
