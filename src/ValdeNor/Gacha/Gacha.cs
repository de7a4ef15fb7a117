/*
 * Sets up the gacha menu scene. InitGacha hands the confirmation popup prefab to the shared
 * GachaManager and fills the localized labels, then a GachaList request is sent. Its response goes
 * to SetGachaList, which registers tickets, picks either the server data or the tutorial data, and
 * passes the result to gachaTopController. The menu's base.Init and the manager's next state wait
 * until the request completes, and OnDestroy releases the manager.
 */
using Game.Require;
using VELBEVEX;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.Tutorial;
using ValdeNor.User;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
	public class Gacha : Menu.MenuChildScene
	{
		[SerializeField]
		GachaTopController gachaTopController;

		[SerializeField]
		UI.GachaConfirmationPopup gachaConfirmationPopupPrefab;

		[SerializeField]
		Text variousTermsText;

		[SerializeField]
		Text gachaHistoryText;

		[SerializeField]
		Text paidStarText;

		[SerializeField]
		Text freeStarText;

        [Header("チュートリアル gachaList ")]
        [SerializeField] GachaList.ResponseBody.BasicData tutorialGachaList;

        [Header("チュートリアル userData ")]
        [SerializeField] UserInfo.ResponseBody.BasicData tutorialUserData;

		/// <summary>
		/// If the request errors, the stream ends without OnCompleted, so base.Init and
		/// GachaStateOnNext are not reached on that path.
		/// </summary>
		public override void Init(Action initEndEvent = null)
        {
			Debug.Log("Gacha: Init()");
			// Runs before the request so the manager already holds the popup prefab when the
			// response arrives.
			InitGacha();

			var gachaList = new GachaList();
			gachaList.OnRequestAsObservable<GachaList>()
				.Subscribe
				(
					nwData =>
					{
						Debug.Log("Gacha: OnNext.");
                        SetGachaList(nwData.ResponseData);
                    },
					ex =>
					{
						Debug.Log("Gacha: OnError.");
						Debug.LogError(ex.Message);
					},
					() =>
					{
						Debug.Log("Gacha: OnCompleted.");
						// OnCompleted follows OnNext, so base.Init always sees the list that
						// SetGachaList has already applied.
						base.Init(initEndEvent);
                        SingletonMonoBehaviour<GachaManager>.Instance.GachaStateOnNext();
                    }
				)
				.AddTo(this);
		}

		void InitGacha()
		{
			SingletonMonoBehaviour<GachaManager>.Instance.Init(gachaConfirmationPopupPrefab);

			variousTermsText.text = LocalizeTextManager.GetText(TextType.Title.VariousTerms);
			gachaHistoryText.text = LocalizeTextManager.GetText(TextType.Gacha.History);
			paidStarText.text = LocalizeTextManager.GetText(TextType.Gacha.PaidStar);
			freeStarText.text = LocalizeTextManager.GetText(TextType.Gacha.FreeStar);
		}

		void SetGachaList(GachaList.ResponseBody.BasicData data)
		{
            Debug.Log("start of SetGachaList()");

            // The server's tickets are registered first. In the tutorial branch they are replaced
            // by the tickets from the tutorial list.
            SingletonMonoBehaviour<GachaManager>.Instance.SetItem(data.TicketList);

            if(!User.User.IsTutorialEnd)
            {
                 //チュートリアルデータを再度書き込み
                // The scene held the tutorial's gacha list: it ships in Resources.
                JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Gacha/TutorialGachaList").text, tutorialGachaList);
                // From here, data is the serialized tutorial list, so the rest of this method
                // shows tutorial data instead of the server response.
                data = tutorialGachaList;
                // The tutorial user data is written into the saved tutorial state as well as into
                // UserMaster.
                TutorialSaveData _saveData = JsonSaveData<TutorialSaveData>.Load();
                _saveData.UserInfo = tutorialUserData;
                _saveData.Save();
                
                // チュートリアル用のユーザーデータを再度入力
                UserMaster.Init(tutorialUserData);

                // チュートリアル用のアクション値を再度入力
                UserMaster.UserData.SetCurrentActionValue(30, 30, 60, 0);

                // チュートリアル用のチケットのデータを再度入力
                SingletonMonoBehaviour<GachaManager>.Instance.SetItem(data.TicketList);
            }
            else
            {
                // Star balances from the server are applied only once the tutorial has ended.
                UserMaster.UserData.SetStarValue(data.UserData.FreeStarValue, data.UserData.PaidStarValue);
            }

            MenuController.CommonParamsControl.ActiveStarValue(true);
            // Runs for both branches, after the star display is turned on.
            gachaTopController.Init(data);

			Debug.Log("end of SetGachaList()");
		}

		private void OnDestroy()
		{
			// Pairs with the GachaManager.Init call in InitGacha.
			GachaManager.Release();
		}
	}
}
