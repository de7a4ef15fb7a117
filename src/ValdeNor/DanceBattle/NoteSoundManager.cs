/*
 * Throttles judgement sound effects through static state shared by all callers. The long-note loop
 * SE starts once, and later hold requests only raise a counter that StopLongNoteSE counts back
 * down. After a simultaneous-note SE, further NoteType.Same requests are dropped until LateUpdate
 * clears the handle a few frames later. Other labels get an age entry in seDict that LateUpdate
 * increments and then removes. Start and OnDestroy reset the handles and seDict.
 */
using System.Collections.Generic;
using ValdeNor.DanceBattle.Note;
using UnityEngine;
using System.Linq;
using RhythmPackage =  CRI.Adx2.PlayInfo;

namespace ValdeNor.DanceBattle
{
	/// <summary>
	/// ノートのSE管理クラス
	/// </summary>
	public class NoteSoundManager : MonoBehaviour
	{
		/// <summary>
		/// ロングノートのSEの数
		/// </summary>
		private static int longSECount = 0;

		/// <summary>
		/// ロングノートのSE情報
		/// </summary>
		private static RhythmPackage longSeInfo = null;

		/// <summary>
		/// 同時押しのSE情報
		/// </summary>
		private static RhythmPackage doujiSeInfo = null;

		/// <summary>
		/// 判定音フレーム制限用
		/// </summary>
		private static int doujiFrameCount;

		/// <summary>
		/// SE制限数を確認するdictionary
		/// </summary>
		private static Dictionary<string, int> seDict;

		/// <summary>
		/// Perfect判定のSE
		/// </summary>
		public static string PerfectSELabel
		{
            get { return "SE_RHYTHM_PERFECT"; }
		}

		/// <summary>
		/// Great判定のSE
		/// </summary>
		public static string GreatSELabel
		{
            get { return "SE_RHYTHM_GREAT"; }
		}

		/// <summary>
		/// OK判定のSE
		/// </summary>
		public static string OKSELabel
		{
            get { return "SE_RHYTHM_NICE"; }
		}

		/// <summary>
		/// ロングノート判定中のSE
		/// </summary>
		public static string HoldSELabel
		{
			get { return "SE_RHYTHM_LONG_NOTE_LOOP"; }
		}

		/// <summary>
		/// ロングノート判定終了SE
		/// </summary>
		public static string HoldEndSELabel
		{
			get { return "SE_RHYTHM_LONG_NOTE_END"; }
		}

		/// <summary>
		/// ロングノートのSEの終了(キラー判定)SE
		/// </summary>
		public static string HoldPassSELabel
		{
			get { return "SE_RHYTHM_LONG_NOTE_KIRA"; }
		}

		/// <summary>
		/// ロングノートのSE情報
		/// </summary>
		public static RhythmPackage LongSeInfo
		{
			get { return NoteSoundManager.longSeInfo; }
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			longSECount = 0;
			longSeInfo = null;
			doujiSeInfo = null;

			seDict = new Dictionary<string, int>();
		}

		/// <summary>
		/// SEを再生する
		/// </summary>
		public static void PlaySE(string seLabel, NoteType noteType)
		{
			// A hold request while the loop is already playing only counts; two overlapping long
			// notes leave longSECount at 2.
			if (NoteSoundManager.longSeInfo != null && seLabel == HoldSELabel)
			{
				++longSECount;
				return;
			}
			else if (doujiSeInfo != null && noteType == NoteType.Same)
			{
				
				return;
			}

			// Reached for every request not suppressed by the two checks above.
			var soundPlayInfo = CRI.Adx2.SoundManager.PlaySe(seLabel);

			if (seLabel == HoldSELabel)
			{
				// The count starts at 1 for the request that actually started the loop.
				longSECount = 1;
				NoteSoundManager.longSeInfo = soundPlayInfo;
			}
			else if(noteType == NoteType.Same)
			{
				doujiSeInfo = soundPlayInfo;
			}
			else if(!seDict.ContainsKey(seLabel))
			{
				seDict.Add(seLabel, 0);
			}
		}

		private void LateUpdate()
		{
			if(doujiSeInfo != null)
			{
				// 判定音を３フレームだけ流す
				if(doujiFrameCount++ > 2)
				{
					doujiSeInfo = null;
					doujiFrameCount = 0;
				}
			}

			// Keys are copied first because removing from a Dictionary while enumerating it would
			// throw.
			var keys = seDict.Keys.ToArray();

			for (int i = 0; i < keys.Length; i++)
			{
				// Same post-increment rule: a label added with 0 is removed on its fourth
				// LateUpdate.
				if (seDict[keys[i]]++ > 2)
				{
					seDict.Remove(keys[i]);
				}
			}
		}
		
		/// <summary>
		/// LongNote関連のSEを止める
		/// </summary>
		public static void StopLongNoteSE()
		{
			if (NoteSoundManager.longSeInfo != null)
			{
				longSECount -= 1;

				// With a count of 2, the first stop leaves 1 and keeps the loop playing; the
				// second reaches 0, stops it and clears the handle so the next hold starts a new
				// loop.
				if (0 >= NoteSoundManager.longSECount)
				{
					CRI.Adx2.SoundManager.Stop(NoteSoundManager.longSeInfo);
					NoteSoundManager.longSeInfo = null;
				}
			}
		}

		private void OnDestroy()
		{
			seDict.Clear();
			seDict = null;

			longSeInfo = null;

			longSECount = 0;
			doujiSeInfo = null;
		}
	}
}
