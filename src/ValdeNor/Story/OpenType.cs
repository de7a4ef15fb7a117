namespace ValdeNor.Story {
	/// <summary>
	/// Open is 1, so Read is 2 and Lock is 3 by order; inserting a member shifts later values.
	/// </summary>
	public enum OpenType {
		/// <summary> 解放済み </summary>
		Open = 1,
		/// <summary>既読(再生済み)</summary>
		Read,
		/// <summary>未解放</summary>
		Lock,
	}
}
