/*
 * Serializable named collider shape, sized by a radius and a length.
 */
using System;

namespace ValdeNor.ActorSystem.SpringModule
{
	[Serializable]
	public struct SpringColliderContext
	{
		public string name;

		public float radius;

		public float length;
	}
}
