/*
 * Static shortcuts that pass BGM, SE and voice labels to SoundManager and return its PlayInfo.
 */
namespace CRI.Adx2
{
	/// <summary>
	/// サウンド関連ユーティリティ.
	/// </summary>
	public class SoundUtility
	{
		public static PlayInfo PlayBGM(string label)
		{
			return SoundManager.PlayBgm(label);
		}

		public static PlayInfo PlaySE(string label)
		{
			return SoundManager.PlaySe(label);
		}

		public static PlayInfo PlayVoice(string label)
		{
			return SoundManager.PlayVoice(label);
		}
	}
}
