/*
 * Contract for scene transitions whose Enter and Exit run as enumerators.
 */
using System.Collections;

namespace SceneManage {
	interface ISceneTransition {
		IEnumerator Enter();
		IEnumerator Exit();
	}
}
