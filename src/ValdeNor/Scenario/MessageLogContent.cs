using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CRI.Adx2;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// Holds references for one log row only. Start does nothing.
    /// </summary>
    public class MessageLogContent : MonoBehaviour
    {
        [SerializeField]
        private Text charaNameText;
        [SerializeField]
        private Text messageText;
        [SerializeField]
        private Button cvButton;

        // Start is called before the first frame update
        void Start()
        {

        }
    }
}
