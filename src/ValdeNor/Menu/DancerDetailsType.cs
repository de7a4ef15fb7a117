/*
 * Dancer detail sections: Profile, KillerTrick and Voice.
 */
namespace ValdeNor.Menu
{
	public enum DancerDetailsType
	{
		Profile,
		KillerTrick,
		Voice
	}
}
