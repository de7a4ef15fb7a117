/*
 * A typed timeline event that reads Entity from its parent track, casts it to TEntity, and routes
 * initialization, trigger and reverse to typed overloads. Only a null cast result skips the call;
 * there is no check for a destroyed object.
 */
namespace CynoTra
{
	public class TimelineEvent<TEntity> : TimelineEvent
		where TEntity : class
	{
		/// <summary>
		/// Playerを取得
		/// </summary>
		public TEntity Entity {
			get {
				return m_parent ? m_parent.Entity as TEntity : null;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();

			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null) {
				OnInitialize(entity);
			}
		}

		protected virtual void OnInitialize(TEntity entity)
		{

		}

		/// <summary>
		/// Trigger and Reverse are sealed here, so subclasses respond only through the typed
		/// overloads.
		/// </summary>
		protected sealed override void Trigger()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null) {
				Trigger(entity);
			}
		}

		protected virtual void Trigger(TEntity entity)
		{

		}

		protected sealed override void Reverse()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null) {
				Reverse(entity);
			}
		}

		protected virtual void Reverse(TEntity entity)
		{

		}
	}
}
