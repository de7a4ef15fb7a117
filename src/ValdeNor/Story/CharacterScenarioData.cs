/*
 * Turns per-character story list responses into StoryScenario arrays. CharacterScenarioData has
 * one constructor for each response kind (killer trick, soul link, card). Each copies the
 * character ID and builds one StoryScenario per list entry, and null or empty input leaves
 * StoryScenarios null. StoryCharacterData wraps a whole response by building one
 * CharacterScenarioData per CharacterList entry, and the C# overload is chosen by the entry type.
 * Finalizers null out array slots and references.
 */
using VELBEVEX.Network;
using ValdeNor.User;

namespace ValdeNor.Story
{
	/// <summary>　キャラクリターンシナリオ情報　</summary>
	public class CharacterScenarioData
	{
		/// <summary>キラートリックシナリオ情報の設定</summary>
		public CharacterScenarioData(VELBEVEX.Network.StoryKillerTrickList.ResponseBody.BasicData.CharacterData data)
		{
			CharacterID = data.CharacterId;
			// The killer-trick response fills one shared array from two lists, so its size is the
			// sum of both lengths, with a null list counted as 0.
			int Length = 0;
			if (data.StoryKillerTrickList != null)
			{
				Length += data.StoryKillerTrickList.Length;
			}
			if (data.StorySoulLinkList != null)
			{
				Length += data.StorySoulLinkList.Length;
			}
			// Null when both lists are null or empty, so callers see null rather than a
			// zero-length array.
			StoryScenarios = Length>0 ? new StoryScenario[Length] : null;

			// ソウルリンク情報格納
			if (data.StorySoulLinkList != null && data.StorySoulLinkList.Length > 0)
			{
				// Soul link entries go first, starting at index 0.
				for (int i = 0; i < data.StorySoulLinkList.Length; i++)
				{
					StoryScenarios[i] = new StoryScenario(data.StorySoulLinkList[i]);
				}
			}

			// キラートリック情報格納
			int offset = data.StorySoulLinkList != null ? data.StorySoulLinkList.Length : 0;
			// Killer trick entries follow the soul link entries, using offset as their start. With
			// 2 soul link and 3 killer trick entries, soul links take indexes 0–1 and killer
			// tricks take 2–4.
			if (data.StoryKillerTrickList != null && data.StoryKillerTrickList.Length > 0)
			{
				for (int i = 0; i < data.StoryKillerTrickList.Length; i++)
				{
					StoryScenarios[offset + i] = new StoryScenario(data.StoryKillerTrickList[i]);
				}
			}
		}

		/// <summary>ソウルリンクシナリオ情報の設定</summary>
		public CharacterScenarioData(VELBEVEX.Network.StorySoulLinkList.ResponseBody.BasicData.CharacterData data)
		{
			CharacterID = data.CharacterId;
			// Same null-for-empty rule as above, with only the soul link list as the source.
			StoryScenarios = data.StorySoulLinkList != null && data.StorySoulLinkList.Length > 0 ? new StoryScenario[data.StorySoulLinkList.Length] : null;
			if (data.StorySoulLinkList != null && data.StorySoulLinkList.Length > 0)
			{
				for (int i = 0; i < data.StorySoulLinkList.Length; i++)
				{
					StoryScenarios[i] = new StoryScenario(data.StorySoulLinkList[i]);
				}
			}
		}

		/// <summary>カードストーリーリスト情報の設定</summary>
		public CharacterScenarioData(VELBEVEX.Network.StoryCardList.ResponseBody.BasicData.CharacterData data)
		{
			CharacterID = data.CharacterId;
			// Card stories come from one list; null or empty leaves StoryScenarios null.
			StoryScenarios = data.StoryCardList != null && data.StoryCardList.Length > 0 ? new StoryScenario[data.StoryCardList.Length] : null;
			if (data.StoryCardList != null && data.StoryCardList.Length > 0)
			{
				for (int i = 0; i < data.StoryCardList.Length; i++)
				{
					StoryScenarios[i] = new StoryScenario(data.StoryCardList[i]);
				}
			}
		}

        #region プロパティ
        /// <summary>キャラクターID</summary>
        public int CharacterID { get; set; }
		/// <summary>シナリオリスト</summary>
		public StoryScenario[] StoryScenarios { get; set; }
        #endregion

        ~CharacterScenarioData()
        {
            if (StoryScenarios != null)
            {
                for (int i = 0; i < StoryScenarios.Length; ++i)
                {
                    StoryScenarios[i] = null;
                }
            }
            StoryScenarios = null;
        }
    }

	/// <summary>　キャラクリターンシナリオ情報　</summary>
	public class StoryCharacterData
	{
		/// <summary>キラートリックシナリオ情報の設定</summary>
		public StoryCharacterData(VELBEVEX.Network.StoryKillerTrickList.ResponseBody.BasicData data)
		{
			// CharacterList is read without a null check, so it must be present. An empty list
			// gives a zero-length array, not null.
			CharacterScenarioData = new CharacterScenarioData[data.CharacterList.Length];
			for (int i = 0; i < data.CharacterList.Length; i++)
			{
				CharacterScenarioData[i] = new CharacterScenarioData(data.CharacterList[i]);
			}
		}
		
		/// <summary>ソウルリンクシナリオ情報の設定</summary>
		public StoryCharacterData(VELBEVEX.Network.StorySoulLinkList.ResponseBody.BasicData data)
		{
			// Same shape as the killer-trick overload. The soul link CharacterScenarioData
			// constructor is picked by the entry type.
			CharacterScenarioData = new CharacterScenarioData[data.CharacterList.Length];
			for (int i = 0; i < data.CharacterList.Length; i++)
			{
				CharacterScenarioData[i] = new CharacterScenarioData(data.CharacterList[i]);
			}
		}
		
		/// <summary>カードストーリーリスト情報の設定</summary>
		public StoryCharacterData(VELBEVEX.Network.StoryCardList.ResponseBody.BasicData data)
		{
			// Same again for the card response, with the card CharacterScenarioData constructor.
			CharacterScenarioData = new CharacterScenarioData[data.CharacterList.Length];
			for (int i = 0; i < data.CharacterList.Length; i++)
			{
				CharacterScenarioData[i] = new CharacterScenarioData(data.CharacterList[i]);
			}
		}

        #region プロパティ
        /// <summary>キャラクリターンシナリオ情報</summary>
        public CharacterScenarioData[] CharacterScenarioData { get; set; }
        #endregion

        ~StoryCharacterData()
        {
            if (CharacterScenarioData != null)
            {
                for (int i = 0; i < CharacterScenarioData.Length; ++i)
                {
                    CharacterScenarioData[i] = null;
                }
            }
            CharacterScenarioData = null;
        }
    }
}
