/*
 * Exposes a Transform with position, rotation and scale that can be set, where rotation is given
 * as a Vector3.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	public interface ITransformEntity
	{
		Transform transform
		{
			get;
		}

		Vector3 position
		{
			get;
			set;
		}

		Vector3 rotation
		{
			get;
			set;
		}

		Vector3 scale
		{
			get;
			set;
		}
	}
}
