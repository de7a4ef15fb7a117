/*
 * Note lifecycle stages in declared order: idle, start fade, busy, evaluated and finish fade.
 */
namespace ValdeNor.DanceBattle.Note
{
	public enum NoteState
	{
		Idle,
		StartFade,
		Busy,
		Evaluated,
		FinishFade
	}
}
