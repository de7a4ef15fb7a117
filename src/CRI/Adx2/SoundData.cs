/*
 * A serializable record of one sound file's name, path, size and hash.
 */
using UnityEngine;

namespace CRI.Adx2
{
	[System.Serializable]
	public class SoundData
	{
		[SerializeField]
		public string name;
		[SerializeField]
		public string path;
		[SerializeField]
		public long size;
		[SerializeField]
		public string hash;
	}
}
