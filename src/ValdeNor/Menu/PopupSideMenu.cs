/*
 * A side menu item whose action, set in Start after the base setup, creates the configured popup
 * prefab through PopupManager and opens it inside the Init callback. The popup object is destroyed
 * when its open sequence completes.
 */
using UniRx;
using UnityEngine;

using ValdeNor.UI;

namespace ValdeNor.Menu
{
    public class PopupSideMenu : SideMenuItem
    {
        [SerializeField]
        private PopupBase popupPrefab;

        protected override void Start()
        {
            base.Start();

            content = () =>
            {
                var popupAnimatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(popupPrefab);
                var popup = popupAnimatorCustom.Popup;
                popup.Init(() =>
                {
                    popup.Open(false)
                        .Subscribe(x =>
                        {
                        }, () =>
                        {
                            // Destruction happens only on completion; values emitted along the way
                            // are ignored.
                            Destroy(popupAnimatorCustom.gameObject);
                        })
                        .AddTo(this);
                });
            };
        }
    }
}
