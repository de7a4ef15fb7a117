/*
 * Shows a Button-backed object on request and runs a one-shot callback when it is tapped. OnActive
 * turns the object on and stores the callback, and the click listener added in Start invokes it
 * and then turns the object off.
 */
using ValdeNor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Game.TapEventTrigger
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class TapEventTrigger : MonoBehaviour
    {
        Action tapAction = null;
        UnityEngine.UI.Button tapButton = null;

        void Start()
        {
            // Imageにはタップ反応をつけないといけない_
            tapButton = GetComponent<UnityEngine.UI.Button>();

            tapButton.onClick.AddListener(OnClick);
        }

        public void OnActive(Action tapAction)
        {
            gameObject.SetActive(true);
            this.tapAction = tapAction;
        }

        void OnClick()
        {
            if(tapAction != null)
            {
                tapAction();
            }

            // Turning the object off after the callback means another tap needs another OnActive
            // call.
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            tapAction = null;
        }
    }
}
