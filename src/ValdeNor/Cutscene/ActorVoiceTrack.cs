using UnityEngine;
using CynoTra;
using ValdeNor.Cutscene;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.DanceModule;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// ボイス用トラック.
	/// </summary>
	public sealed class ActorVoiceTrack : ActorTrack
	{
	}
}
