/*
 * Serializable entry that maps a named facial expression, tagged with a FacialPartID, to ShpeInfo
 * items, each pairing a blend shape name with its shape index.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
	[Serializable]
	public struct ActorFacialBlendShapeContext
	{
		[Serializable]
		public struct ShpeInfo
		{
			public string name;

			public int shapeIndex;
		}

		public string name;

		public FacialPartID part;

		public ActorFacialBlendShapeContext.ShpeInfo[] shapes;
	}
}
