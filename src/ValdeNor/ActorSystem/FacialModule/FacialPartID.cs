/*
 * Bit flags for facial parts that can be combined with OR; Any and None are both zero, so testing
 * either one with AND never matches.
 */
using System;

namespace ValdeNor.ActorSystem.FacialModule
{
	[Flags]
	public enum FacialPartID
	{
		Any = 0x0,
		None = Any,
		Eyebrow = 0x1,
		Eye = 0x2,
		Mouth = 0x4,
		Pupil = 0x8
	}
}
