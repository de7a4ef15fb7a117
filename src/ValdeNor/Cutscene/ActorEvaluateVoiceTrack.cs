using UnityEngine;
using CynoTra;
using ValdeNor.Cutscene;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.DanceModule;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 判定ボイス用トラック.
	/// </summary>
	public class ActorEvaluateVoiceTrack : ActorTrack
	{
	}
}
