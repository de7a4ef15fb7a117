/*
 * Drives a camera from an animated transform: the first clip assignment wraps the Animator's
 * controller in an override controller with speed 0, then swaps the entry whose original clip is
 * named clipName for the given clip. Each LateUpdate copies the animator object's pose onto the
 * target camera, and its local scale gives near/far clip planes and field of view. The component
 * keeps itself enabled only while both a target camera and a clip are set, and Time or
 * NormalizedTime seek the current layer-0 state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValdeNor.Cutscene
{
	public class CameraAnimationBinder : MonoBehaviour
	{
		/// <summary>拘束アニメーター</summary>
		[SerializeField]
		private Animator animator = null;

		/// <summary>差し替えるクリップ名</summary>
		[SerializeField]
		private string clipName = null;

		/// <summary>差し替えコントローラ</summary>
		private AnimatorOverrideController overrideController = null;

		/// <summary>動作させるアニメーション</summary>
		private AnimationClip clip = null;

		/// <summary>アニメーション焦点からのオフセット</summary>
		public Vector3 focusOffset = Vector3.zero;

		/// <summary>アニメーションの焦点(探し当てたらキャッシュ)</summary>
		private Transform locatorCache = null;

		/// <summary>対象のカメラ</summary>
		private Camera target = null;

		/// <summary>ニア/ファークリッププレーンの変更を有効にするかどうか</summary>
		public bool nearFarEnabled = true;

		/// <summary>FOVの変更を有効にするかどうか</summary>
		public bool fovEnabled = true;

		/// <summary>FOVの補正</summary>
		public float fovScale = 1f;

		/// <summary>リソースを複製して作成する</summary>
		/// <returns>アニメーション拘束クラス</returns>
		public static CameraAnimationBinder Create()
		{
			// The prefab must carry a CameraAnimationBinder component, otherwise the returned
			// value is null.
			var resource = Resources.Load<GameObject>("Cutscene/CameraAnimationBinder");
			var obj = Instantiate(resource);
			// DontSave keeps the spawned instance from being saved with the scene.
			obj.hideFlags |= HideFlags.DontSave;
			return obj.GetComponent<CameraAnimationBinder>();
		}

		/// <summary>有効化時の処理</summary>
		private void OnEnable()
		{
			// クリップかターゲットが入っていなかったら無効にする
			if (!target || !clip) {
				// Turning the component on without both a camera and a clip switches it straight
				// back off.
				enabled = false;
			}
		}

		/// <summary>仕上げの位置補正処理</summary>
		private void LateUpdate()
		{
			// Running in LateUpdate lets the camera take the pose after the animator has evaluated
			// this frame.
			Bind();
		}

		/// <summary>対象のカメラ</summary>
		public Camera Target
		{
			get	{ return target; }
			set {
				target	= value;
				// Assigning a camera re-evaluates enablement, so order of setting Target and Clip
				// does not matter.
				enabled	= (target && clip);
			}
		}

		/// <summary>クリップの差し替え</summary>
		public AnimationClip Clip
		{
			get { return clip; }
			set
			{
				clip = value;
				if (clip) {
					// デフォルトコントローラを初期状態から書き換わっていない状態で記憶し、
					// 下記のように状態を復帰させることでGameViewでの見え方が変化してしまうことを防ぐ
					if (overrideController	== null) {
						// The override controller is built only once from the untouched
						// controller, so later assignments still match against the original clip
						// names stored as keys.
						overrideController	= new AnimatorOverrideController(animator.runtimeAnimatorController);
						animator.				runtimeAnimatorController	= overrideController;
						// Speed 0 stops the animator from advancing by itself; the pose changes
						// only when Time or NormalizedTime seeks.
						animator.				speed		= 0f;
					}

					var clipSet = new List<KeyValuePair<AnimationClip, AnimationClip>>();
					overrideController.GetOverrides(clipSet);
					// Matches by the original clip's name; only the first matching entry is
					// replaced.
					int index = clipSet.FindIndex((i) => i.Key.name.Equals(clipName));
					if (index < 0) {
						Debug.LogErrorFormat("Clip[{0}] not found in {1}", clipName, overrideController.name);
					} else {
						// Only the override value changes and the original key is kept, then the
						// whole list is written back.
						clipSet[index]	= new KeyValuePair<AnimationClip, AnimationClip>(clipSet[index].Key, clip);
						overrideController.ApplyOverrides(clipSet);
					}
				}

				// クリップかターゲットが入っていなかったら無効にする
				enabled = (target && clip);
			}
		}

		/// <summary>アニメーションの再生時間</summary>
		public float Time
		{
			get
			{
				if (!clip) {
					return 0f;
				}
				// Normalized state time is converted to seconds, e.g. 0.5 on a 4-second clip gives
				// 2.
				return animator.			GetCurrentAnimatorStateInfo(0).
							normalizedTime * clip.length;
			}
			set
			{
				if (!clip) {
					return;
				}
				// Seeks the current layer-0 state; the seconds are normalized and clamped, so 6 on
				// a 4-second clip gives 1.5, clamped to the end at 1.
				animator.Play(
								animator.	GetCurrentAnimatorStateInfo(0).fullPathHash,
								0,
								Mathf.Clamp01(value / clip.length));
			}
		}

		/// <summary>アニメーションの進行度合%(0f～1f)</summary>
		public float NormalizedTime
		{
			get { return animator.GetCurrentAnimatorStateInfo(0).normalizedTime; }
			set
			{
				animator.Play(
								animator.	GetCurrentAnimatorStateInfo(0).fullPathHash,
								0,
								Mathf.Clamp01(value));
			}
		}

		/// <summary>ターゲット拘束</summary>
		public void Bind()
		{
			if (target == null) {
				return;
			}

			// The locator's world position plus focusOffset goes into the camera's local position.
			target.	transform.localPosition	= locator.position	+ focusOffset;
			target.	transform.localRotation	= locator.rotation;
			if (nearFarEnabled) {
				// Scale channels carry lens values: x is the near plane, y the far plane, z the
				// field of view before fovScale, e.g. z 60 with fovScale 0.5 gives 30.
				target.nearClipPlane	= locator.localScale.x;
				target.farClipPlane		= locator.localScale.y;
			}
			if (fovEnabled) {
				target.fieldOfView	= locator.localScale.z * fovScale;
			}
		}

		/// <summary>現在のアニメーションの焦点</summary>
		private Transform locator
		{
			get {
				// The animator's transform is cached on first use and fetched again if the cached
				// one has been destroyed.
				if (!locatorCache && animator) {
					locatorCache = animator.transform;
				}
				return locatorCache;
			}
		}
	}
}
