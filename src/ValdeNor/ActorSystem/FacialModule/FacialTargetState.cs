/*
 * Named facial target with a weight that the Unity inspector limits to the range 0 to 100.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
	[Serializable]
	public struct FacialTargetState
	{
		public string name;

		[Range(0f, 100f)]
		public float weight;
	}
}
