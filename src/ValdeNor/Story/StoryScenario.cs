/*
 * Reshapes a scenario entry from any story list response (main, killer trick, soul link, card,
 * event) into one form. Each response-specific constructor sets its own extra fields and story
 * type, then SetScenario copies the shared StoryData fields and parses the character ID list. A
 * separate constructor fills only number, title, open type and value, and leaves the ID list null.
 * StoryMainData wraps the main list response as an array of ChapterData, each of which builds its
 * own StoryScenarios.
 */
using UnityEngine;

namespace ValdeNor.Story
{
	/// <summary>　シナリオリスト　</summary>
	public class StoryScenario
	{
		/// <summary>メインシナリオ情報の設定</summary>
		public StoryScenario(VELBEVEX.Network.StoryMainList.ResponseBody.BasicData.ChapterData.MainData data)
		{
			this.OpenValue = data.OpenLevel;
			// The story type is fixed per constructor. Only the card constructor takes it from the
			// response instead.
			storyType = StoryType.MainStory;
			SetScenario(data.MainStory);
		}

		/// <summary>キラートリックストーリーリストの情報</summary>
		public StoryScenario(VELBEVEX.Network.StoryKillerTrickList.ResponseBody.BasicData.CharacterData.StoryKillerTrickData data)
		{
			this.CardID = data.CardId;
			storyType = StoryType.KillerTrickStory;
			SetScenario(data.KillerTrickStory);
		}

		/// <summary>キラートリックソウルリンクの情報</summary>
		public StoryScenario(VELBEVEX.Network.StoryKillerTrickList.ResponseBody.BasicData.CharacterData.StorySoulLinkData data)
		{
			// TargetID and CatchCopy are set only by the two soul link constructors; the other
			// constructors leave them at their defaults.
			this.TargetID = data.TargetId;
			storyType = StoryType.SoulLinkKillerTrickStory;
			CatchCopy = data.CatchCopy;
			SetScenario(data.SoulLinkStory);
		}

		/// <summary>ソウルリンクストーリーリストの情報</summary>
		public StoryScenario(VELBEVEX.Network.StorySoulLinkList.ResponseBody.BasicData.CharacterData.StorySoulLinkData data)
		{
			this.TargetID = data.TargetId;
			this.OpenValue = data.OpenLevel;
			CatchCopy = data.CatchCopy;
			storyType = StoryType.SoulLinkStory;
			SetScenario(data.SoulLinkStory);
		}

        /// <summary>カードストーリーリストの情報</summary>
        public StoryScenario(VELBEVEX.Network.StoryCardList.ResponseBody.BasicData.CharacterData.StoryCardData data)
		{
			this.CardID = data.CardId;
			// The raw int from the response is cast to StoryType without a range check.
			storyType = (StoryType)data.StoryType;
			SetScenario(data.CardStory);
		}

		/// <summary>イベント情報の設定</summary>
		public StoryScenario(VELBEVEX.Network.StoryEventList.ResponseBody.BasicData.EventData.StoryEventData data)
		{
			this.OpenValue = data.OpenValue;
			storyType = StoryType.EventStory;
			SetScenario(data.EventStory);
		}

		/// <summary>ストーリーアーカイブのテストデータ作成</summary>
		public StoryScenario(int number, string title, OpenType openType = OpenType.Open, int openLevel = 1)
		{
			// No SetScenario call here, so StoryID, Summary and CharacterIDArray keep their
			// defaults, and CharacterIDArray is null.
			StoryNumber = number;
			StoryTitle = title;
			this.OpenType = openType;
			this.OpenValue = openLevel;
		}

		#region プロパティ
		/// <summary>ストーリーのID</summary>
		public int StoryID { get; set; }
		/// <summary>ストーリー番号</summary>
		public int StoryNumber { get; set; }
		/// <summary>シナリオタイトル</summary>
		public string StoryTitle { get; set; }
		/// <summary>オープンタイプ</summary>
		public OpenType OpenType { get; set; }
		/// <summary>シナリオの概要</summary>
		public string Summary { get; set; }
		/// <summary>キャラクターリストの文字列</summary>
		public string CharacterIDListStr { get; set; }
		/// <summary>キャラクターIDリスト</summary>
		public int[] CharacterIDArray { get; set; }
		/// <summary>ストーリーの種類</summary>
		public StoryType storyType { get; set; }
		/// <summary>カードID</summary>
		public int CardID { get; set; }
		/// <summary>ダンスバトルターゲットID</summary>
		public int TargetID { get; set; }
		/// <summary>解放開始値(変動値、スキル等)</summary>
		public int OpenValue { get; set; }
		/// <summary>キャッチコピー</summary>
		public string CatchCopy { get; set; }
		#endregion

		/// <summary>
		/// Copies the shared fields and turns the comma-separated ID string into ints, for example
		/// "3,12,7" into {3, 12, 7}. Every part must parse as an integer. An empty string or a
		/// trailing comma makes int.Parse throw, and a null list string throws at Split.
		/// </summary>
		public void SetScenario(VELBEVEX.Network.CommonStory.StoryData data)
		{
			this.StoryID = data.StoryId;
			this.StoryNumber = data.StoryNumber;
			this.StoryTitle = data.StoryTitle;
			this.OpenType = (OpenType)data.OpenType;
			this.Summary = data.Summary;
			CharacterIDListStr = data.CharacterIdList;
			var stringArray = CharacterIDListStr.Split(char.Parse(","));
			CharacterIDArray = new int[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				CharacterIDArray[i] = int.Parse(stringArray[i]);
			}
		}
	}


    /// <summary>
    /// ストーリーメイン画面情報
    /// </summary>
    public class StoryMainData
    {
        /// <summary>
        /// ストーリーメイン情報
        /// </summary>
        public StoryMainData(VELBEVEX.Network.StoryMainList.ResponseBody.BasicData data)
        {
            // StoryChapterList is null, not empty, when ChapterList is null or empty.
            this.StoryChapterList = (data.ChapterList != null && data.ChapterList.Length > 0) ? new ChapterData[data.ChapterList.Length] : null;
            if (data.ChapterList != null && data.ChapterList.Length > 0)
            {
                for (int index = 0; index < data.ChapterList.Length; ++index)
                {
                    this.StoryChapterList[index] = new ChapterData(data.ChapterList[index]);
                }
            }
        }

        ~StoryMainData()
        {
            if (this.StoryChapterList != null)
            {
                for (int i = 0; i < StoryChapterList.Length; i++)
                {
                    StoryChapterList[i] = null;
                }
            }

            this.StoryChapterList = null;
        }

        #region プロパティ
        /// <summary>Chapterの情報リスト</summary>
        public ChapterData[] StoryChapterList { get; set; }
        #endregion
    }
}
