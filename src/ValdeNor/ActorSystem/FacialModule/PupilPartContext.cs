/*
 * Serializable list of pupil targets, each naming a target, a material and a material property.
 */
using System;

namespace ValdeNor.ActorSystem.FacialModule
{
	[Serializable]
	public struct PupilPartContext
	{
		[Serializable]
		public struct TargetContext
		{
			public string name;

			public string materialName;

			public string propertyName;
		}

		public PupilPartContext.TargetContext[] targetContexts;
	}
}
