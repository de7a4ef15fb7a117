/*
 * Wraps one chapter from the main story list response: its ID, its title, and one StoryScenario
 * per MainList entry, kept in response order. A null or empty MainList leaves Scenarios null, and
 * the finalizer clears each slot and the array reference.
 */
using UnityEngine;

namespace ValdeNor.Story
{
	/// <summary>　ストーリー情報　</summary>
	public class ChapterData
	{
		/// <summary>コンストラクタ</summary>
		public ChapterData(VELBEVEX.Network.StoryMainList.ResponseBody.BasicData.ChapterData data)
		{
			ChapterID = data.ChapterId;
			Title = data.ChapterTitle;
			// Scenarios is null, not a zero-length array, when MainList is null or empty, so
			// callers must null-check before reading Length.
			Scenarios = data.MainList != null && data.MainList.Length > 0 ? new StoryScenario[data.MainList.Length] : null;
			if (data.MainList != null && data.MainList.Length > 0)
			{
				for (int i = 0; i < data.MainList.Length; i++)
				{
					Scenarios[i] = new StoryScenario(data.MainList[i]);
				}
			}
		}

		#region プロパティ
		/// <summary>章ID</summary>
		public int ChapterID { get; set; }
		/// <summary>章タイトル</summary>
		public string Title { get; set; }
		/// <summary>シナリオ</summary>
		public StoryScenario[] Scenarios { get; set; }
		#endregion

		~ChapterData()
		{
			if (Scenarios != null)
			{
				for (int index = 0 ; index < Scenarios.Length ; index++)
				{
					Scenarios[index] = null;
				}
			}
			Scenarios = null;
		}
	}
}
