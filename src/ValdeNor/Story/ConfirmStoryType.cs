namespace ValdeNor.Story {
	/// <summary>
	/// There are no explicit values, so the declaration order sets Read=0 through Lock=4.
	/// </summary>
	public enum ConfirmStoryType {
		Read,
		Close,
		LockCard,
		LockEvent,
		Lock,
	}
}
