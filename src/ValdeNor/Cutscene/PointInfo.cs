/*
 * Serializable tagged value in which type picks the kind, while intValue and stringValue carry the
 * payload and stay hidden from the inspector.
 */
using System;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	[Serializable]
	public struct PointInfo
	{
		[HideInInspector]
		public PointType type;

		[HideInInspector]
		public int intValue;

		[HideInInspector]
		public string stringValue;
	}
}
