/*
 * Holds per-player sound state on a GameObject: the category, sheet and cue names, the
 * CriAtomSource and its latest playback, callbacks, volume, AISAC value and flags. SoundPlayer
 * derives from it and fills these fields while it plays.
 */
using UnityEngine;

namespace CRI.Adx2
{
	/// <summary>
	/// Sound概要情報クラス
	/// </summary>
	public class SoundInfo : MonoBehaviour
	{
		public int m_category;

		public SoundCategory Category
		{
			// The category is stored as an int in m_category, so the setter and getter cast both
			// ways.
			get { return (SoundCategory)m_category; }
			set { m_category = (int)value; }
		}

		public string m_sheetName;

		public string SheetName
		{
			get { return m_sheetName; }
			set { m_sheetName = value; }
		}

		public CriAtomSource m_source;

		public CriAtomExPlayback m_playback;

		/// <summary>フェードアウト中か.</summary>
		public bool m_isFadeOutProgress;

		public string m_cueName;

		public string CueName
		{
			get { return m_cueName; }
			set { m_cueName = value; }
		}

		/// <summary>
		/// Keeps the volume before category scaling, for example 0.8 while the source itself plays
		/// at 0.8 × 0.5.
		/// </summary>
		public float m_sourceVolume;

		public CriAtomEx.CueInfo m_cueInfo;

		public SoundPlayerDelegate m_playStartDelegate;
		public SoundPlayerDelegate m_playStopDelegate;

		public float m_aisacValue;

		public bool m_isPlayToTheLast;
	}
}
