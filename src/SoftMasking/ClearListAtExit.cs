/*
 * Wraps a list so that disposing the struct, as at the end of a using block, clears that list.
 */
namespace SoftMasking {
	using System.Collections.Generic;

	struct ClearListAtExit<T> : System.IDisposable {
		List<T> _list;
		public ClearListAtExit(List<T> list) {
			_list = list;
		}
		public void Dispose() {
			_list.Clear();
		}
	}
}
