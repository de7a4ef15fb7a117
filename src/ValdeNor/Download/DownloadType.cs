/*
 * Download modes: Default at zero, then First and Tuotorial.
 */
namespace ValdeNor.Download
{
	public enum DownloadType
	{
		Default,
		First,
		Tuotorial
	}
}
