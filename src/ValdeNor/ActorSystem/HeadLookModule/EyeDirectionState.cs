/*
 * Holds 2D directions for the left and right eyes, together with a manual flag.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.HeadLookModule
{
	public struct EyeDirectionState
	{
		public bool manual;

		public Vector2 eyeL;

		public Vector2 eyeR;
	}
}
