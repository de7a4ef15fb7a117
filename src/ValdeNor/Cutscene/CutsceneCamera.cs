/*
 * Wraps the cutscene camera rig: a root transform that places it, a body camera, and an effects
 * camera that LateUpdate keeps matched to the body's enabled state, field of view and clip planes
 * each frame. Post-processing goes through the body's PostProcessingBehaviour, found lazily. The
 * held profile, whether created by Profile or passed in, is destroyed with this component.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

namespace ValdeNor.Cutscene
{
	/// <summary>カットシーン用カメラ</summary>
	public class CutsceneCamera : MonoBehaviour
	{
		/// <summary>ルートTransform</summary>
		[SerializeField]
		private Transform root = null;

		/// <summary>本体カメラ</summary>
		[SerializeField]
		private Camera body = null;

		/// <summary>エフェクト用カメラ</summary>
		[SerializeField]
		private Camera fxCamera = null;

		/// <summary>Profile</summary>
		private PostProcessingProfile profile = null;

		/// <summary>PostProcessingBehaviour</summary>
		private PostProcessingBehaviour postProcessingBehaviour = null;

		/// <summary>終了時の処理</summary>
		private void OnDestroy()
		{
			if (profile) {
				// Whichever profile is held at destruction is destroyed immediately, including one
				// passed to SetPostProcessingProfile.
				DestroyImmediate(profile);
				profile = null;
			}
		}

		/// <summary>位置更新後の処理</summary>
		private void LateUpdate()
		{
			// Copied after the body has been moved or reconfigured earlier in the frame, so both
			// cameras render with the same lens.
			fxCamera.enabled		= body				.enabled;
			fxCamera.fieldOfView	= body				.fieldOfView;
			fxCamera.nearClipPlane	= body				.nearClipPlane;
			fxCamera.farClipPlane	= body				.farClipPlane;
		}

		/// <summary>ポストエフェクトのプロファイルを設定する</summary>
		/// <param name="overrideProfile">設定するポストエフェクト</param>
		public void SetPostProcessingProfile(PostProcessingProfile overrideProfile)
		{
			if (overrideProfile == null) {
				return;
			}

			// 遅延してコンポーネントを取得
			if (postProcessingBehaviour == null) {
				// While the body has no such component, the lookup repeats on every call.
				postProcessingBehaviour = body.GetComponent<PostProcessingBehaviour>();
			}

			// コンポーネントがあったら設定
			if (postProcessingBehaviour) {
				profile						= overrideProfile;
				// Without the component the held profile stays as it was and the passed one is
				// ignored.
				postProcessingBehaviour.	profile			= profile;
			}
		}

		/// <summary>カットインのルートTransform登録</summary>
		/// <param name="point">カットインルートポイント/解除の場合はnull</param>
		public void SetRootPoint(Transform point)
		{
			if (point == null) {
				// Null resets the rig to the world origin with no rotation.
				root.			position		= Vector3.zero;
				root.			rotation		= Quaternion.identity;
			} else {
				root.			position		= point.	position;
				root.			rotation		= point.	rotation;
			}
		}

		/// <summary>子である本体Camera</summary>
		public Camera Body { get { return body; } }

		public PostProcessingProfile Profile
		{
			get
			{
				if (profile == null) {
					// A profile created here is not handed to the PostProcessingBehaviour.
					profile	= ScriptableObject.CreateInstance<PostProcessingProfile>();
				}
				return profile;
			}
		}
	}
}
