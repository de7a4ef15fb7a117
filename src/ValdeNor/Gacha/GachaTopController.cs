/*
 * Builds the gacha top screen from a gacha list response: one tab toggle per gacha type, one
 * content panel per gacha grouped by type, and one carousel dot per panel of the selected type.
 * currentType and currentNum name the shown panel. Init sets them, then tabs, arrow buttons and
 * flicks all route through ChangeGachaContent, which fades panels, wraps the index and keeps dots
 * and tab in step. Init clears the objects from an earlier call before rebuilding, so it can run
 * again. The history and terms buttons open popups that are destroyed when their open sequence
 * completes.
 */
using System.Collections.Generic;
using System.Linq;
using CRI.Adx2;
using Game;
using Game.FlickTrigger;
using Game.Require;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.Common;
using ValdeNor.Download;
using ValdeNor.Item;
using ValdeNor.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
	public class GachaTopController : MonoBehaviour
	{
		[SerializeField] private Button gachaHistoryButton;
		[SerializeField] private Button VariousTermsButton;
		[SerializeField] private Button leftArrow;
		[SerializeField] private Button rightArrow;

		[SerializeField] private Text paidStarText;
		[SerializeField] private Text freeStarText;
		[SerializeField] private Text ticketText;

		[SerializeField] private FlickTrigger flickTrigger;
		[SerializeField] private ToggleContent gachaTypeContent;
		[SerializeField] private Transform gachaTypeContentParent;
		[SerializeField] private GachaContent gachaContent;
		[SerializeField] private Transform gachaContentParent;
		[SerializeField] private Transform carouselTrans;
		[SerializeField] private Image carousel;

		[SerializeField] private DownloadMovie loadingMovie;

		//限界ブーストの表示
		[SerializeField] private GameObject limitBoostObj;
		[SerializeField] private Text boostNumText;
		[SerializeField] private Image boostBarFill;
		[SerializeField] private GameObject plusImageObj;

		[SerializeField] private GachaHistoryPopup gachaHistoryPopupPrefab;
		[SerializeField] private VariousTermsPopup variousTermsPopupPrefab;

		/// <summary>
		/// Display caps: 1200 tickets show as 999; 1200 boosts show as 999 with plusImageObj shown.
		/// </summary>
		private const int maxTicketNum = 999;
		private const int maxLimitBoostNum = 999;

		//選択されたカルーセルの色
		[Header("選択されたカルーセルの色")]
		[SerializeField] private Color carouselSelectColor = Color.cyan;
		//デフォルトでのカルーセルの色
		[Header("デフォルトでのカルーセルの色")]
		[SerializeField] private Color carouselDefaultColor = Color.black;

		//ガチャタイプ一覧
		private Dictionary<int, ToggleContent> gachaTypeContentDict = new Dictionary<int, ToggleContent>();
		//ガチャデータ一覧
		private Dictionary<int, List<GachaContent>> gachaContentDict = new Dictionary<int, List<GachaContent>>();
		//子ガチャの数だけ生成したカルーセル
		private Image[] carousels;
		//各ガチャの名前
		private string[] GachaTypeNames;

		//ガチャタイプ
		private int currentType = (int)GachaType.Default;
		/// <summary>
		/// Set by arrows and flicks before ChangeDirection, and reset to 0 after each change.
		/// </summary>
		private int direction = 0;
		/// <summary>
		/// Index of the shown panel within gachaContentDict[currentType] and of its dot in
		/// carousels; it survives a repeated Init and is checked again there.
		/// </summary>
		private int currentNum = 0;

		public void Init(GachaList.ResponseBody.BasicData data)
		{
			Debug.Log("start of GachaTopController.Init()");

			// This order must follow the GachaType values, since CreateGachaTypeContent takes the
			// name at value minus one, so type value 1 gets the first name.
			GachaTypeNames = new string[] {
				LocalizeTextManager.GetText(TextType.Gacha.GachaTypeDefault),
				LocalizeTextManager.GetText(TextType.Gacha.GachaTypeEvent),
				LocalizeTextManager.GetText(TextType.Gacha.GachaTypeBirthday),
				LocalizeTextManager.GetText(TextType.Gacha.GachaTypeCompensation),
				LocalizeTextManager.GetText(TextType.Gacha.GachaTypePoint) };

			// Destroys the toggles, panels and dots from an earlier Init so they are not
			// duplicated.
			Clear();

			paidStarText.text = data.UserData.PaidStarValue.ToString();
			freeStarText.text = data.UserData.FreeStarValue.ToString();

			// A missing ticket item shows 0; counts above maxTicketNum show the cap.
			ItemData ticketData = GachaManager.Instance.TicketList.FirstOrDefault(t => t.ItemID == 2);
			if (ticketData != null)
			{
				ticketText.text = ticketData.ItemCount <= maxTicketNum ? ticketData.ItemCount.ToString() : maxTicketNum.ToString();
			}
			else
			{
				ticketText.text = "0";
			}

			//限界ブースト回数とゲージの描画
			limitBoostObj.SetActive(data.LimitBoostNum != 0 || data.LimitBoostGaugeValue != 0);
			boostNumText.text = data.LimitBoostNum <= maxLimitBoostNum ? data.LimitBoostNum.ToString() : maxLimitBoostNum.ToString();
			// The gauge value is scaled by 0.01, so 50 fills half the bar and 100 fills it.
			boostBarFill.fillAmount = data.LimitBoostGaugeValue * 0.01f;
			plusImageObj.SetActive(data.LimitBoostNum > maxLimitBoostNum);

			// The toggle template stays active while it is cloned so its clones are active, and it
			// is turned off afterwards. The panel template is off, so every panel starts hidden
			// until one is shown below.
			gachaTypeContent.gameObject.SetActive(true);
			gachaContent.gameObject.SetActive(false);
			// The scene's tab group lets the template stay off, so its clones start off.
			if (gachaTypeContent.group != null) { gachaTypeContent.group.allowSwitchOff = true; gachaTypeContent.isOn = false; }

			for (int i = 0; i < data.GachaList.Length; i++)
			{
				// The first gacha in the list picks the starting type.
				if (i == 0)
				{
					currentType = data.GachaList[i].GachaType;
				}

				CreateGachaTypeContent((GachaType)data.GachaList[i].GachaType);
				CreateGachaContent(data.GachaList[i]);
			}

			gachaTypeContent.gameObject.SetActive(false);

			// A currentNum kept from an earlier Init is reset to 0 if it no longer fits the
			// starting type's list, for example 3 when that type now has 2 panels.
			if (gachaContentDict[currentType] != null)
			{
				//走査されているガチャタイプが範囲外だったら
				if ((currentNum < 0 || gachaContentDict[currentType].Count <= currentNum))
				{
					currentNum = 0;
				}
			}

			// When GachaManager already holds a selected gacha, the panel with the same ID is
			// selected instead; with duplicate IDs the last match wins.
			if (GachaManager.Instance.GachaInfoData != null)
			{
				var info = GachaManager.Instance.GachaInfoData;

				if (gachaContentDict.ContainsKey((int)info.GachaType))
				{
					for (int i = 0; i < gachaContentDict[(int)info.GachaType].Count; i++)
					{
						if (gachaContentDict[(int)info.GachaType][i].GachaID == info.GachaID)
						{
							currentType = (int)info.GachaType;
							currentNum = i;
						}
					}
				}
			}

			// Dots are built only after currentType and currentNum are final, since their count
			// comes from that type.
			CreateCarousels();
			gachaContentDict[currentType][currentNum].gameObject.SetActive(true);
			carousels[currentNum].color = carouselSelectColor;
			gachaTypeContentDict[currentType].SetIsOn();

			//チュートリアル終了扱いならパイちゃんを挟み込む
			if (User.User.IsTutorialEnd)
			{
				loadingMovie.gameObject.SetActive(true);
				loadingMovie.SetLoop(true);

				// The loading movie is sized to the shown panel's loading area. The callbacks read
				// currentType and currentNum when they run, so a switch made during loading sends
				// the movie to the panel shown at that time; the other callback hides the movie.
				var movieParent = gachaContentDict[currentType][currentNum].LoadingParent.GetComponent<RectTransform>();
				loadingMovie.GetComponent<RectTransform>().sizeDelta = new Vector2(movieParent.rect.width, movieParent.rect.height);

				loadingMovie.LoadMovie(AssetPath.GachaLoadingMovie(),
					() => gachaContentDict[currentType][currentNum].PlayGachaMovie(loadingMovie),
					() => loadingMovie.gameObject.SetActive(false));
			}

			Debug.Log("end of GachaTopController.Init()");
		}

		/// <summary>
		/// ガチャタイプを生成し、
		/// 各ガチャタイプを管理する辞書に格納
		/// </summary>
		/// <param name="gachaType"></param>
		private void CreateGachaTypeContent(GachaType gachaType)
		{
			// Many gachas can share a type; only the first one creates its toggle.
			if (gachaTypeContentDict.ContainsKey((int)gachaType))
			{
				return;
			}

			ToggleContent newData = Instantiate(gachaTypeContent, gachaTypeContentParent);
			newData.Set(GachaTypeNames[(int)gachaType - 1]);
			newData.Set((int)gachaType);

			newData.OnValueChangedAsObservable()
				.Subscribe(isOn =>
					{
						// Off events and re-selecting the shown type are ignored, and a new type
						// always opens at its first panel. Because ChangeGachaContent updates
						// currentType before calling SetIsOn, an on event for the shown type's tab
						// does nothing here.
						if (isOn && (int)gachaType != currentType)
						{
							SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
							ChangeGachaContent(0, (int)gachaType);
						}
					})
				.AddTo(this);

			gachaTypeContentDict.Add((int)gachaType, newData);
		}

		/// <summary>
		/// 各ガチャのデータを生成し、
		/// ガチャタイプをキーとした辞書に格納
		/// </summary>
		/// <param name="data"></param>
		private void CreateGachaContent(GachaList.ResponseBody.BasicData.GachaData data)
		{
			GachaContent newData = Instantiate(gachaContent, gachaContentParent);
			newData.Set(data);

			// Panels of one type are kept in list order, which sets both the arrow order and the
			// dot order.
			if (gachaContentDict.ContainsKey(data.GachaType))
			{
				gachaContentDict[data.GachaType].Add(newData);
			}
			else
			{
				List<GachaContent> tmp = new List<GachaContent>();
				tmp.Add(newData);
				gachaContentDict.Add(data.GachaType, tmp);
			}
		}

		/// <summary>
		/// 方向に応じた処理を入れる
		/// </summary>
		/// <param name="dir"></param>
		private void ChangeDirection(int dir)
		{
			// A zero direction changes nothing; any other value is added to currentNum to form the
			// target index.
			if (dir != 0)
			{
				SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
				ChangeGachaContent(currentNum + dir, currentType);
			}
		}

		/// <summary>
		/// ガチャを切り替えるときの処理
		/// </summary>
		/// <param name="dir">切り替え先のガチャ番号</param>
		public void ChangeGachaContent(int dir, int gachaType)
		{
			// dir is the target index and gachaType the target type. The fade side is chosen
			// before wrapping: with 3 panels at index 2, right gives 3, fades right (2 > 3 is
			// false) and wraps to 0; left at 0 gives -1, fades left and wraps to 2. A type change
			// targets 0, so it fades left unless currentNum was 0.
			bool isLeftChange = currentNum > dir;
			// The old panel is faded and its movie stopped before currentType changes, so both act
			// on the panel being left.
			gachaContentDict[currentType][currentNum].FadeOut(isLeftChange);
			gachaContentDict[currentType][currentNum].StopGachaMovie();
			//ガチャタイプに変更があれば、カルーセルの内容を変更する
			if (currentType != gachaType)
			{
				currentType = gachaType;
				CreateCarousels();
			}
			else
			{
				carousels[currentNum].color = carouselDefaultColor;
			}
			currentNum = dir;

			//指定ガチャナンバーが０未満だったら
			if (dir < 0)
			{
				currentNum = gachaContentDict[currentType].Count - 1;
			}
			//指定ガチャナンバーが初期データ数以上だったら
			else if (dir > gachaContentDict[currentType].Count - 1)
			{
				currentNum = 0;
			}

			gachaContentDict[currentType][currentNum].FadeIn(isLeftChange);
			gachaContentDict[currentType][currentNum].PlayGachaMovie(loadingMovie);

			carousels[currentNum].color = carouselSelectColor;
			// Keeps the tab in step when the change came from an arrow or a flick.
			gachaTypeContentDict[currentType].SetIsOn();

			direction = 0;
		}

		/// <summary>
		/// 各ガチャ上部に表示する、カルーセルの生成
		/// </summary>
		private void CreateCarousels()
		{
			//カルーセルを破壊
			if (carousels != null)
			{
				for (int i = 0; i < carousels.Length; i++)
				{
					Destroy(carousels[i].gameObject);
					carousels[i] = null;
				}
				carousels = null;
			}

			int gachaCount = gachaContentDict[currentType].Count;

			// The template is active only while it is cloned, so the clones are active and the
			// template stays hidden.
			carousel.gameObject.SetActive(true);

			carousels = new Image[gachaCount];

			for (int i = 0; i < gachaCount; i++)
			{
				Image newData = Instantiate(carousel, carouselTrans);
				carousels[i] = newData;
				carousels[i].color = carouselDefaultColor;
			}

			carousel.gameObject.SetActive(false);

			// Arrows and flicking are enabled only when the type has more than one panel.
			SetActiveArrow(gachaContentDict[currentType].Count > 1);
		}

		/// <summary>
		/// ガチャの切替ボタンの表示/非表示切り替え
		/// </summary>
		/// <param name="isActive"></param>
		private void SetActiveArrow(bool isActive)
		{
			flickTrigger.IsActiveFlick = isActive;
			leftArrow.gameObject.SetActive(isActive);
			rightArrow.gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Destroys everything built by Init. carousels is set to null, so the next CreateCarousels
		/// skips its destroy step.
		/// </summary>
		private void Clear()
		{
			foreach (var gachaType in gachaTypeContentDict.Keys)
			{
				Destroy(gachaTypeContentDict[gachaType].gameObject);
			}
			gachaTypeContentDict.Clear();

			foreach (var gachaType in gachaContentDict.Keys)
			{
				foreach (var content in gachaContentDict[gachaType])
				{
					Destroy(content.gameObject);
				}
			}
			gachaContentDict.Clear();

			if (carousels != null)
			{
				for (int i = 0; i < carousels.Length; i++)
				{
					Destroy(carousels[i].gameObject);
					carousels[i] = null;
				}
				carousels = null;
			}
		}

		private void Start()
		{
			// The scene joined the history, terms and arrow buttons.
			gachaHistoryButton.OnClickAsObservable().Subscribe(OnGachaHistoryClick).AddTo(this);
			VariousTermsButton.OnClickAsObservable().Subscribe(OnVariousTermsClick).AddTo(this);
			leftArrow.OnClickAsObservable().Subscribe(OnLeftArrowClick).AddTo(this);
			rightArrow.OnClickAsObservable().Subscribe(OnRightArrowClick).AddTo(this);
		}

		private void OnDestroy()
		{
			Clear();
			gachaTypeContentDict = null;
			gachaContentDict = null;
			carousels = null;
		}

		/// <summary>
		/// フリック時の処理
		/// </summary>
		/// <param name="dir"></param>
		private void OnFlick(int dir)
		{
			// The sign of dir picks the side, and 0 is ignored by ChangeDirection.
			direction = dir;
			ChangeDirection(direction);
		}

		/// <summary>
		/// 左矢印押下時の処理
		/// </summary>
		private void OnLeftArrowClick(Unit _)
		{
			direction = -1;
			ChangeDirection(direction);
		}

		/// <summary>
		/// 右矢印押下時の処理
		/// </summary>
		private void OnRightArrowClick(Unit _)
		{
			direction = 1;
			ChangeDirection(direction);
		}

		/// <summary>
		/// ガチャ履歴ポップアップの表示
		/// </summary>
		private void OnGachaHistoryClick(Unit _)
		{
			GachaHistory request = new GachaHistory();
			// The popup is created only once the history request responds, and it is filled with
			// the response data.
			request.OnRequestAsObservable<GachaHistory>()
				.Subscribe(nwData =>
					{
						PopupAnimatorCustom popupAnimator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(gachaHistoryPopupPrefab);
						GachaHistoryPopup popup = (GachaHistoryPopup)popupAnimator.Popup;
						// When the popup's Open sequence completes, the popup animator object is
						// destroyed; AddTo ties both subscriptions to this component's lifetime.
						popup.Initialize(nwData.ResponseData).Open(false)
							.Subscribe(__ => { }, () => Destroy(popupAnimator.gameObject))
							.AddTo(this);
					})
				.AddTo(this);
		}

		/// <summary>
		/// 各種規約ポップアップの表示
		/// </summary>
		private void OnVariousTermsClick(Unit _)
		{
			// Follows the same pattern as the history popup, but with no request.
			PopupAnimatorCustom popupAnimator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(variousTermsPopupPrefab);
			VariousTermsPopup popup = (VariousTermsPopup)popupAnimator.Popup;
			popup.Initialize().Open(false)
				.Subscribe(__ => { }, () => Destroy(popupAnimator.gameObject))
				.AddTo(this);
		}
	}
}
