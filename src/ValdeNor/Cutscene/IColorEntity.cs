/*
 * Anything whose Unity Color can be read and assigned.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	public interface IColorEntity
	{
		Color color
		{
			get;
			set;
		}
	}
}
