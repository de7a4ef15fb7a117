/*
 * Serializable named group of bone indexes with a dynamicRatio value.
 */
using System;

namespace ValdeNor.ActorSystem.SpringModule
{
	[Serializable]
	public struct SpringConnectionContext
	{
		public string name;

		public int[] boneIndexes;

		public float dynamicRatio;
	}
}
