/*
 * Builds a paged tutorial screen from a list of records. Init clears earlier pages, clones one
 * content per record under contentParent, then clamps the start page. It then builds carousel
 * markers and arrows, shows and titles the start page, and finally calls InitEnd. contentList,
 * currentNum and these helpers belong to the base controller, so Init must run before paging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Excel;

namespace ValdeNor.Common
{
	/// <summary> 遷移直後に表示する画面処理を司るクラス </summary>
	public class FirstTransitController : BaseRuleController
	{
		[SerializeField]
		protected FirstTransitContent contentPrefab;

		/// <summary> 作成 </summary>
		/// <param name="data"> FirstTransitDataからプラグインを介して取得したListのデータ </param>
		public void Init(List<FirstTransitData.Param> data, bool alwaysShowButton = false, int page = 0)
		{
			Clear();

			// プレハブの管理を表示するとややこしくなるので非アクティブにしておく
			contentPrefab.gameObject.SetActive(false);

			// 各ページの表示用データを作成
			for(int i = 0; i < data.Count; i++)
			{
				CreateContent(data[i]);
			}

			// 表示するページを設定
			currentNum = page;

			// もし範囲外なら先頭ページ表示に設定
			if(currentNum < 0 || contentList.Count <= currentNum)
			{
				currentNum = 0;
			}

			//カルーセルを作成
			CreateCarousels(contentList.Count);

			//矢印設定
			SetActiveArrow();

			// 表示するページのコンテンツは初期表示しておく
			contentList[currentNum].gameObject.SetActive(true);
			// タイトル表示設定をする処理を入れておく
			if(contentList[currentNum] is FirstTransitContent)
			{
				FirstTransitContent tmp = (contentList[currentNum] as FirstTransitContent);
				tmp.SetTitle();
			}

			//開始する前の処理
			InitEnd(alwaysShowButton);
		}

		/// <summary>
		/// Clones come from the prefab deactivated in Init, so every page starts hidden until Init
		/// activates the current one.
		/// </summary>
		private void CreateContent(FirstTransitData.Param data)
		{
			// コンテンツ作成
			var instance = Instantiate(contentPrefab, contentParent);

			// 各ページのデータを設定
			instance.Set(data);

			contentList.Add(instance);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
