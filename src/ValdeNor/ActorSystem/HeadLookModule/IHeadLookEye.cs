/*
 * A single eye's 2D direction that can be both read and assigned.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.HeadLookModule
{
	public interface IHeadLookEye
	{
		Vector2 Direction
		{
			get;
			set;
		}
	}
}
