using UniRx;

namespace ValdeNor.Menu.Common
{
    public partial class UserBaseInfo
    {
        /// <summary>
        /// Shows the user's name and title and joins the title and help buttons; runs once, before
        /// the first Active call.
        /// </summary>
        private void Init()
        {
            this.isInit = true;
            // The scene held the title list popup as the title button's prefab.
            if (this.playerTitlePopupPrefab == null) this.playerTitlePopupPrefab = UnityEngine.Resources.Load<UI.TitleListPopup>("UI/TitleListPopup");

            SetUserName();
            LoadTitleImage();

            this.titleButton.OnClickAsObservable().Subscribe(OnTitleButtonClick).AddTo(this);
            this.firstTransitButton.OnClickAsObservable().Subscribe(OnFirstTransitClick).AddTo(this);
        }
    }
}
