/*
 * Plays a judgement voice for the actor during a dance battle, at most once per action instance.
 * OnEnter goes ahead only when the tutorial is over, the instance id is new to the shared
 * CutsceneData.InstanceIDList, no killer-trick interval is running and a dance is under way. A
 * score rate of 1.25 or more draws from ids 1 to 5 and anything lower draws from 6 to 10, skipping
 * ids already in the caller's CutsceneData.LabelList history; the chosen id is then recorded
 * there. OnUpdated drops the handle once the playback is removed, and OnDestroy stops it if it is
 * still held.
 */
using UnityEngine;

using ValdeNor.ActorSystem;
using ValdeNor.DanceBattle;
using CynoTra;
using ValdeNor.User;

using CRI.Adx2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// モーション分岐からモーションが出された可能性があるアクション
	/// 
	/// </summary>
	public sealed class ActorEvaluateVoiceAction : ActorActionBase<Actor, TimelineItemDivisionData>
	{
		private static readonly int[] goodIds = new int[] { 1, 2, 3, 4, 5 };
		private static readonly int[] evenIds = new int[] { 6, 7, 8, 9, 10 };

		private const string evaluateVoiceFormat = "VO_HANTEI_C{0:D3}_{1:D3}";

		private PlayInfo playInfo = null;

		protected override void OnEnter(Actor actor)
		{
			if (!User.User.IsTutorialEnd)
			{
				return;
			}

			#region CutsceneDataのInstanceIDListに一致するInstanceIDが存在する場合リターン
			// The id is registered before the killer-trick and dancing checks, so an instance that
			// returns at those checks still counts as played.
			if (!CutsceneData.InstanceIDList.Contains(GetInstanceID()))
			{
				CutsceneData.InstanceIDList.Add(GetInstanceID());
			}
			else
			{
				return;
			}
			#endregion

			// 最終フェーズなら処理しない
			if(DanceBattleMain.IsKillerTrickInterval)
			{
				return;
			}

			// 踊り中でなければ終了
			if (!DanceBattleMain.IsDancing)
			{
				return;
			}
				
			var caller = actor.Context.CharaId;
			int labelId = 0;
			// スコア条件ボイスを決定
			float scoreRateCondition = DanceBattleUtility.DanceBattle != null ? DanceBattleUtility.DanceBattle.ScoreRateCondition : UnityEngine.Random.Range(0.5f, 1.5f);
			int[] ids = null;
			// 判定がGoodだったら
			if (scoreRateCondition >= 1.25f)
			{
				if (CutsceneData.LabelList.Keys.Contains(caller))
				{
					var idList = goodIds.Where(id => !CutsceneData.LabelList[caller].Contains(id));
					// Example: a history of {1, 3} leaves {2, 4, 5}. Once all five ids are in the
					// history the result is null, those ids are removed from the history and the
					// full pool is used again.
					ids = idList != null && idList.Count() > 0 ? idList.ToArray() : null;
					// GoodIDが取れなかったら
					if (ids == null)
					{
						// GoodIdをリストから削除
						CutsceneData.LabelList[caller].RemoveAll(id => goodIds.Contains(id));
					}
				}
				if (ids == null)
				{
					ids = goodIds;
				}
			}
			// 判定がNiceだったら
			else
			{
				if (CutsceneData.LabelList.Keys.Contains(caller))
				{
					var idList = evenIds.Where(id => !CutsceneData.LabelList[caller].Contains(id));
					ids = idList != null && idList.Count() > 0 ? idList.ToArray() : null;
					// EvenIDが取れなかったら
					if (ids == null)
					{
						// EvenIdをリストから削除
						CutsceneData.LabelList[caller].RemoveAll(id => evenIds.Contains(id));
					}
				}
				if (ids == null)
				{
					ids = evenIds;
				}
			}
				
			// ボイス再生
			labelId = ids[UnityEngine.Random.Range(0, ids.Length)];
			// The index above comes from the int Random.Range, which excludes its upper bound, so
			// every pool entry can be picked. Example: hash 7 and id 3 give "VO_HANTEI_C007_003".
			var label = string.Format(evaluateVoiceFormat, caller.GetHashCode(), labelId);
			playInfo = SoundUtility.PlayVoice(label);
			// CharaIdのリストが存在しなかったら新規で作成して新規で追加する。存在していたら追加するだけ
			if (!CutsceneData.LabelList.Keys.Contains(caller))
			{
				CutsceneData.LabelList[caller] = new List<int>();
			}
			// The id is added to the history after playback starts; a caller with no key yet gets
			// its list created just above.
			CutsceneData.LabelList[caller].Add(labelId);
		}

		protected override void OnUpdated(Actor actor)
		{
			if (playInfo != null)
			{
				// 再生終了
				if (SoundManager.GetStatus(playInfo) == CriAtomExPlayback.Status.Removed)
				{
					playInfo = null;
				}
			}
		}

		private void OnDestroy()
		{
			if(playInfo != null)
			{
				SoundManager.Stop(playInfo, 0.3f);
			}
			playInfo = null;
		}
	}
}
