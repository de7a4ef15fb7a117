/*
 * Holds the details of one playback request; the constructor leaves the ids unset as -1 or 0 and
 * the category as BGM.
 */
namespace CRI.Adx2
{
	/// <summary>
	/// サウンド再生情報クラス.
	/// </summary>
	public class PlayInfo
	{
		public SoundCategory category;
		public int cueId;
		public int blockId;
		public uint instanceId;
		public string cueName;

		public PlayInfo()
		{
			category = SoundCategory.BGM;
			cueId = -1;
			blockId = -1;
			instanceId = 0;
			cueName = null;
		}
	}
}
