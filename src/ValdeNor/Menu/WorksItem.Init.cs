using UniRx;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    public partial class WorksItem
    {
        /// <summary>
        /// Keeps the event run on decide; the item's button is joined on the first call. A tap
        /// decides only while the item is the scroll's target and the scroll is at rest.
        /// </summary>
        private void Init(System.Action selectEvent)
        {
            onSelectEvent = selectEvent;
            if (isInit)
            {
                return;
            }

            isInit = true;
            button = GetComponent<Button>();
            button.OnClickAsObservable().Where(IsSelectable).Subscribe(OnSelect).AddTo(this);
        }
    }
}
