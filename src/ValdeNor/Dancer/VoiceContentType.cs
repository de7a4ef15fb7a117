/*
 * Availability of a voice entry: not active, active or locked.
 */
namespace ValdeNor.Dancer
{
	public enum VoiceContentType
	{
		NotActive,
		Active,
		Locked
	}
}
