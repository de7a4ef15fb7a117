using UnityEngine;
using UnityEngine.EventSystems;
using ValdeNor.ActorSystem;
using ValdeNor.Scenario;
using VoiceMessageData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.VoiceMessageData;

namespace ValdeNor.Menu
{
    /// <summary>
    /// ホームのキャラクターモデルのタップ処理
    /// </summary>
    public class ModelClickHandler : MonoBehaviour, IPointerClickHandler
    {
        private Home home;

        /// <summary>このキャラクターのホームボイス</summary>
        public VoiceMessageData VoiceData { get; set; }

        public CharaId CharaID { get; private set; }

        /// <summary>立ち位置（0が中央、1が右、2が左）</summary>
        public int PositionID { get; private set; }

        public Actor actor { get; private set; }

        public void Initialize(Home home, CharaId charaId, int positionId)
        {
            this.home = home;
            CharaID = charaId;
            PositionID = positionId;
            actor = GetComponent<Actor>();
        }

        public void SetPositionID(int positionId)
        {
            PositionID = positionId;
        }

        /// <summary>
        /// The home voice the server chose for this character; 1 when none is given.
        /// </summary>
        public int GetVoiceID()
        {
            return VoiceData != null && VoiceData.VoiceId != 0 ? VoiceData.VoiceId : 1;
        }

        /// <summary>
        /// Tapping the centre character plays its voice; tapping a side character brings it to the
        /// centre. Taps are ignored while the home is locked or a voice scenario is playing.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (home == null || home.IsTapLock)
            {
                return;
            }

            if (PositionID == 0)
            {
                home.ScenarioHomeDataPlayback(CharaID, GetVoiceID());
            }
            else if (!home.IsScenarioPlayback)
            {
                home.CharacterPosChange(PositionID);
            }
        }
    }
}
