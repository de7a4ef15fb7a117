/*
 * A generic timeline action that reads its parent's Entity, casts it to TEntity and passes each
 * lifecycle callback on to a typed overload with the same name. The one exception is OnUpdate,
 * which goes to OnUpdated. Every untyped override is sealed, so subclasses can hook in only
 * through the TEntity overloads. Except during termination, a callback is skipped when the cast
 * gives null or when Equals(null) reports true, which it does for a destroyed Unity object.
 */
namespace CynoTra
{
	public class TimelineAction<TEntity> : TimelineAction
		where TEntity : class
	{
		/// <summary>
		/// Playerオブジェクトを取得
		/// </summary>
		public TEntity Entity {
			get {
				// Returns null when there is no parent, or when the parent's Entity is not a
				// TEntity.
				return m_parent ? m_parent.Entity as TEntity : null;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		protected sealed override void OnInitialize()
		{
			base.OnInitialize();

			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnInitialize(entity);
			}
		}

		protected virtual void OnInitialize(TEntity entity)
		{

		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		protected sealed override void OnTerminate()
		{
			// Unlike the other callbacks, this hands the cast result on without a check, so an
			// OnTerminate(TEntity) override may receive null. It runs before base.OnTerminate.
			OnTerminate(m_parent.Entity as TEntity);
			base.OnTerminate();
			
		}

		protected virtual void OnTerminate(TEntity entity)
		{

		}

		/// <summary>
		/// TimeLineの開始.
		/// </summary>
		protected sealed override void OnEnter()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnEnter(entity);
			}
		}

		protected virtual void OnEnter(TEntity entity)
		{

		}

		/// <summary>
		/// TimeLineの終了,
		/// </summary>
		protected sealed override void OnExit()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnExit(entity);
			}
		}

		protected virtual void OnExit(TEntity entity)
		{

		}

		protected sealed override void OnReverseEnter()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnReverseEnter(entity);
			}
		}

		protected virtual void OnReverseEnter(TEntity entity)
		{

		}

		protected sealed override void OnReverseExit()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnReverseExit(entity);
			}
		}

		protected virtual void OnReverseExit(TEntity entity)
		{

		}

		/// <summary>
		/// TimeLine更新
		/// </summary>
		protected sealed override void OnUpdate()
		{
			TEntity entity = m_parent.Entity as TEntity;
			if (entity != null && !entity.Equals(null)) {
				OnUpdated(entity);
			}
		}

		protected virtual void OnUpdated(TEntity entity)
		{

		}

		public sealed override void OnPause()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnPause(entity);
			}
		}

		protected virtual void OnPause(TEntity entity)
		{

		}

		public sealed override void OnResume()
		{
			TEntity entity = m_parent.Entity as TEntity;

			if (entity != null && !entity.Equals(null)) {
				OnResume(entity);
			}
		}

		protected virtual void OnResume(TEntity entity)
		{

		}
	}
}
