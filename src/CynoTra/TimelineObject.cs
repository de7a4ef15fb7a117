/*
 * An abstract MonoBehaviour base for every node of the timeline tree. It defines parent and child
 * access, and runs initialize, terminate, time update, pause and resume recursively from a node
 * down through its children. Each walk is gated by the node's own m_active flag: an inactive node
 * is skipped together with its whole subtree. Toggling activeSelf runs the activate or deactivate
 * chain at once, but only when the parent chain is active. The search helpers walk the same tree
 * depth first, testing each node before its children.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace CynoTra {
	/// <summary>
	/// タイムラインでタイムを含んでたりしてるやつ.
	/// </summary>
	public abstract class TimelineObject : MonoBehaviour {
		/// <summary>
		/// タイムラインデータの取得.
		/// </summary>
		/// <value>The timeline data.</value>
		public abstract TimelineData timelineData { get; }

		/// <summary>
		/// 親の取得.
		/// </summary>
		/// <value>The parent.</value>
		public abstract TimelineObject parent { get; }

		/// <summary>
		/// 子供の数.
		/// </summary>
		/// <value>The count of the child.</value>
		public abstract int childCount { get; }

		/// <summary>
		/// 子供を取得.
		/// </summary>
		/// <returns>The child.</returns>
		/// <param name="index">Index.</param>
		public abstract TimelineObject GetChild(int index);

		// 有効フラグ
		[SerializeField][HideInInspector] private bool m_active = true;

		protected  TimelineObject() {
		}
		
		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize()
		{
			if (!m_active) {
				return;
			}

			// OnInitialize runs before the children. If an IsInitialized override returns false,
			// the recursion stops here, and the children wait for a later retry from UpdateTime.
			OnInitialize();

			if (!IsInitialized) {
				return;
			}

			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				if (child.m_active) {
					child.Initialize();
				}
			}
		}

		protected virtual void OnInitialize()
		{
		}

		public virtual bool IsInitialized {
			get {
				return true;
			}
		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		public void Terminate()
		{
			if (!m_active) {
				return;
			}

			// A parent's OnTerminate runs before its children's, the same order as initialization.
			OnTerminate();
			
			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				if (child.m_active) {
					child.Terminate();
				}
			}
		}

		protected virtual void OnTerminate()
		{
		}


		/// <summary>
		/// 子供を管理しているオブジェクト内での順番.
		/// </summary>
		/// <returns>The order.</returns>
		public int Order
		{
			get {
				// Order is the Transform sibling index, so sorting follows the Unity hierarchy
				// rather than array position.
				return transform.GetSiblingIndex();
			}
		}

		/// <summary>
		/// 配下のコンポーネントを探す.
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T GetObjectInChildren<T>() where T : TimelineObject 
		{
			// Returns the first match in depth-first pre-order, including this node itself, or
			// null when there is none.
			T result = this as T;
			if (result) {
				return result;
			}

			for (int i = 0; i < childCount; i++) {
				result = GetChild(i).GetObjectInChildren<T> ();
				if (result) {
					return result;
				}
			}

			return null;
		}
		
		/// <summary>
		/// 配下のコンポーネントを探す.
		/// </summary>
		/// <param name="type"></param>
		public TimelineObject GetObjectInChildren(Type type)
		{
			var thisType = this.GetType();

			// Matches the exact type or a subclass. An interface type never matches, because
			// IsSubclassOf does not cover interfaces.
			if (thisType == type || thisType.IsSubclassOf(type)) {
				return this;
			}

			for (int i = 0; i < childCount; i++) {
				TimelineObject result = GetChild(i).GetObjectInChildren(type);
				if (result) {
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// 配下のオブジェクたち.
		/// </summary>
		/// <returns>The objects in children.</returns>
		public IEnumerable<T> GetObjectsInChildren<T>() where T : TimelineObject {
			// Lazily yields this node and then every match below it. Results come in pre-order,
			// and the tree is read during enumeration, not up front.
			var me = this as T;
			if (me) {
				yield return me;
			}
			
			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				foreach (var result in child.GetObjectsInChildren<T>()) {
					yield return result;
				}
			}
		}

		/// <summary>
		/// 本体のアクティブ状態.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		public bool activeSelf {
			get {
				return m_active;
			}
			set {
				if (m_active == value) {
					return;
				}

				m_active = value;
				// When an ancestor is inactive, the flag changes but no callbacks run. A later
				// activation of that ancestor reaches this node through the ancestor's own
				// Activate walk.
				if (parent == null || parent.activeInHierarchy)
				{
					if (m_active) Activate();
					else Deactivate();
				}
			}
		}

		private void Activate()
		{
			// Activation calls OnInitialize directly rather than Initialize, so IsInitialized is
			// not consulted here.
			OnInitialize();

			OnActivate();

			for (int i = 0; i < childCount; i++) {
				TimelineObject child = GetChild(i);
				if (child.m_active) {
					child.Activate();
				}
			}
		}

		protected virtual void OnActivate()
		{
		}

		private void Deactivate()
		{
			// Deactivation runs OnDeactivate before OnTerminate, the reverse of Activate's order.
			OnDeactivate();
			OnTerminate();

			for (int i = 0; i < childCount; i++) {
				TimelineObject child = GetChild(i);
				if (child.m_active) {
					child.Deactivate();
				}
			}
		}

		protected virtual void OnDeactivate()
		{
		}

		/// <summary>
		/// ObjectのアクティブがHierarchy上で有効になっているか.
		/// </summary>
		/// <value><c>true</c> if active in hierarchy; otherwise, <c>false</c>.</value>
		public bool activeInHierarchy {
			get {
				return m_active && (parent == null || parent.activeInHierarchy);
			}
		}

		/// <summary>
		/// 時間の更新.
		/// </summary>
		public virtual void UpdateTime(float time)
		{
			if (!m_active) {
				return;
			}

			// IsInitialized defaults to true. An override that returns false causes Initialize to
			// be retried on every update until it succeeds.
			if (!IsInitialized) {
				Initialize();
				if (!IsInitialized) {
					return;
				}
			}

			OnTimeUpdated(time);

			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				if (child.m_active) {
					child.UpdateTime(time);
				}
			}
		}

		/// <summary>
		/// 時間更新.
		/// </summary>
		/// <param name="time"></param>
		protected virtual void OnTimeUpdated(float time)
		{
		}

		/// <summary>
		/// ポーズ.
		/// </summary>
		public virtual void Pause()
		{
			if (!m_active) {
				return;
			}

			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				// Children that are not initialized are left out of pause and resume. The base
				// node itself does nothing here except recurse.
				if (child.IsInitialized && child.m_active) {
					child.Pause();
				}
			}
		}

		/// <summary>
		/// 再開.
		/// </summary>
		public virtual void Resume()
		{
			if (!m_active) {
				return;
			}

			for (int i = 0; i < childCount; i++) {
				var child = GetChild(i);
				if (child.IsInitialized && child.m_active) {
					child.Resume();
				}
			}
		}
	}
}
