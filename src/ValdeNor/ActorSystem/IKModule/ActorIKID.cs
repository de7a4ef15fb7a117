/*
 * IK target identifiers for hands, toes, ground contacts and finger tips and roots, with Unknown
 * at zero.
 */
namespace ValdeNor.ActorSystem.IKModule
{
	public enum ActorIKID
	{
		Unknown,
		HandL,
		HandR,
		ToeL,
		ToeR,
		GroundL,
		GroundR,
		Mouse,
		FingerLTip,
		FingerRTip,
		FingerLRoot,
		FingerRRoot
	}
}
