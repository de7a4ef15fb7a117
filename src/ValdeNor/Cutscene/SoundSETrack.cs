namespace ValdeNor.Cutscene
{
	using CynoTra;

	using UnityEngine;

	/// <summary>
	/// 音效轨道
	/// </summary>
	public sealed class SoundSETrack : TimelineTrack
	{
	}
}
