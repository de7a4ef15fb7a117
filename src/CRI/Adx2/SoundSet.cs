/*
 * A ScriptableObject asset holding a version string and a SoundData list.
 */
using UnityEngine;

namespace CRI.Adx2
{
	public class SoundSet : ScriptableObject
	{
		[SerializeField]
		public string version;
		[SerializeField]
		public SoundData[] soundList;
	}
}
