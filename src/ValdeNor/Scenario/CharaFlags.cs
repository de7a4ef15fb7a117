/*
 * One power-of-two bit per named character, from 1 up to 0x20000. The negative members are stored
 * in two's complement and set several of those same bits (-100 sets 4, 8, 16 and 128), so a
 * bitwise test on them overlaps with character bits.
 */
namespace ValdeNor.Scenario
{
	public enum CharaFlags
	{
		ソラ = 1,
		零士 = 2,
		まひる = 4,
		ノエル = 8,
		晶 = 0x10,
		蛍 = 0x20,
		創真 = 0x40,
		聖人 = 0x80,
		望 = 0x100,
		光国 = 0x200,
		ゆかり = 0x400,
		おぼろ = 0x800,
		シキ = 0x1000,
		アゲハ = 0x2000,
		九十九 = 0x4000,
		ギンコ = 0x8000,
		蓮太郎 = 0x10000,
		賢人 = 0x20000,
		学園長 = -100,
		その他 = -200,
		複数 = -201
	}
}
