/*
 * Card story sort values skip 1 and 2, jumping from All to Three.
 */
using UnityEngine;

namespace ValdeNor.Story
{
	public enum CardStorySortType
	{
		All   = 0,

		Three = 3,

		four  = 4,

		five  = 5
	}

}
