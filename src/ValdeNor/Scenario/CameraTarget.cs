/*
 * Camera targets: None at zero, named characters at 1 through 18, three more at 97 through 99, and
 * Pos1 through Pos5 at 100 through 104.
 */
namespace ValdeNor.Scenario
{
	public enum CameraTarget
	{
		None,
		ソラ,
		零士,
		まひる,
		ノエル,
		晶,
		蛍,
		創真,
		聖人,
		望,
		光国,
		ゆかり,
		おぼろ,
		シキ,
		アゲハ,
		九十九,
		ギンコ,
		蓮太郎,
		賢人,
		アカシ = 97,
		アオシ,
		キタロウ,
		Pos1 = 100,
		Pos2,
		Pos3,
		Pos4,
		Pos5
	}
}
