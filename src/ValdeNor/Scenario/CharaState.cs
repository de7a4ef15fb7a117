/*
 * Holds one character's scenario staging: position, Y rotation, face and pose with their
 * durations, look-at target and costume. The default constructor gives a neutral start (rotateY
 * 180, face and costume id 1, empty pose, no look-at target), and the copy constructor duplicates
 * another state.
 */
using System;
using UnityEngine;

namespace ValdeNor.Scenario
{
	public class CharaState
	{
		public Vector3 position;
		public float   rotateY;
		public int     faceId;
		public float   faceDuration;
		public string  poseName;
		public float   poseDuration;
		public LookAtTarget lookAtTarget;
		public int     costumeId;
		public CharaState()
		{
			this.position = Vector3.zero;
			this.rotateY  = 180.0f;
			this.faceId   = 1;
			this.faceDuration = 0.0f;
			this.poseName = String.Empty;
			this.poseDuration = 0.0f;
			this.lookAtTarget = LookAtTarget.None;
			this.costumeId = 1;
		}

		/// <summary>
		/// Copies field by field; Vector3 is a struct, so the copy's position is independent, while
		/// the immutable pose string is shared.
		/// </summary>
		public CharaState(CharaState src)
		{
			this.position = src.position;
			this.rotateY  = src.rotateY;
			this.faceId   = src.faceId;
			this.faceDuration = src.faceDuration;
			this.poseName = src.poseName;
			this.poseDuration = src.poseDuration;
			this.lookAtTarget = src.lookAtTarget;
			this.costumeId    = src.costumeId;
		}
	}
}
