/*
 * An inner node of the timeline tree. Its children are the items array, and it has a serialized
 * parent link that SetParent replaces. Groups and tracks compare by sibling index. timelineData is
 * fetched from the parent, so a group with no parent reports null.
 */
using UnityEngine;
using System;

namespace CynoTra {
	public class TimelineGroup : TimelineObject, IComparable<TimelineGroup>, IComparable<TimelineTrack> {
		[SerializeField] protected TimelineObject m_parent = null;
		public TimelineObject[] items;

		public int CompareTo(TimelineGroup obj)
		{
			return Order.CompareTo(obj.Order);
		}

		public int CompareTo(TimelineTrack obj)
		{
			return Order.CompareTo(obj.Order);
		}

		public sealed override TimelineObject parent {
			get {
				return m_parent;
			}
		}

		public sealed override int childCount {
			get {
				return items.Length;
			}
		}

		public sealed override TimelineObject GetChild(int index)
		{
			return items[index];
		}

		/// <summary>
		/// Returns null here; typed children reach their entity through their parent's Entity, so a
		/// subclass must override this to supply one.
		/// </summary>
		public virtual object Entity {
			get {
				return null;
			}
		}

		public override TimelineData timelineData {
			get {
				return m_parent ? m_parent.timelineData:null;
			}
		}

		public void SetParent(TimelineObject obj)
		{
			m_parent = obj;
		}
	}
}
