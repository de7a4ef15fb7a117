/*
 * Settings asset, loaded lazily from Resources, mapping quality-level indexes to render heights;
 * GetResolution returns 0 for any index outside heights, e.g. index 2 of {360, 720}.
 */
using UnityEngine;

namespace Garvetra
{
	public class CameraScreenSettings : ScriptableObject
	{
		private static CameraScreenSettings s_instance;

		public static CameraScreenSettings Instance
		{
			get
			{
				if (!s_instance) {
					s_instance =
						Resources.Load<CameraScreenSettings>("CameraScreenSettings");
				}
				return s_instance;
			}
		}

		public int[] heights;

		public int GetResolution(int index)
		{
			return ((index < 0) || (heights.Length <= index))
				? 0 : heights[index];
		}
	}
}
