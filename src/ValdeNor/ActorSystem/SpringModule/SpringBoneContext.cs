/*
 * Serializable setup for one spring bone: a child bone name, collider names, stiffness and drag
 * forces, a spring force vector, a collision toggle with a radius, and a FreezeAxis from
 * Framework.SpringBones.
 */
using System;
using Framework.SpringBones;
using UnityEngine;

namespace ValdeNor.ActorSystem.SpringModule
{
	[Serializable]
	public struct SpringBoneContext
	{
		public string name;

		public string childBoneName;

		public string[] colliderNames;

		public float stiffnessForce;

		public float dragForce;

		public Vector3 springForce;

		public bool checkCollision;

		public float radius;

		public FreezeAxis freezeAxis;
	}
}
