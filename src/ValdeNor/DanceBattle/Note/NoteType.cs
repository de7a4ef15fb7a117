/*
 * Note kinds: single, same, and the start, end and passing parts of long notes, with None last.
 */
using System;

namespace ValdeNor.DanceBattle.Note
{
	public enum NoteType
	{
		Single,
		Same,
		LongStart,
		LongEnd,
		LongPassing,
		None
	}
}
