/*
 * Serializable CCD IK chain, defined by its target part, a name and the names of its bones.
 */
using System;

namespace ValdeNor.ActorSystem.IKModule
{
	[Serializable]
	public struct CCDIKContext
	{
		public ActorIKID part;

		public string name;

		public string[] boneNames;
	}
}
