using UniRx;
using VELBEVEX.AssetBundle;
using ValdeNor.UI;

namespace ValdeNor.Menu
{
    public partial class EventMission
    {
        /// <summary>
        /// 背景と一括受取ボタンの設定
        /// </summary>
        private void SetUIs()
        {
            bulkButton.OnClickAsObservable().Subscribe(_ => BulkReceiveMission()).AddTo(this);

            // The event's own background; a failed load leaves the image empty.
            AssetLoader.LoadAsObservable<EventAssetData>(AssetPath.EventAssetBundlePath(eventId), AssetPath.EventAssetDataPath(eventId))
                .Subscribe(data => backgroundImage.sprite = data.Background, ex => backgroundImage.sprite = null)
                .AddTo(this);
        }
    }
}
