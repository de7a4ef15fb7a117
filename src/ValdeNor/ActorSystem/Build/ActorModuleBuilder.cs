using System.Collections;

namespace ValdeNor.ActorSystem.Build
{
    /// <summary>
    /// Base of the builders that add one module each to an actor, working on the shared build work.
    /// </summary>
    public abstract class ActorModuleBuilder
    {
        private readonly ActorBuildWork m_work;

        protected ActorModuleBuilder(ActorBuildWork work)
        {
            m_work = work;
        }

        protected ActorBuildWork work { get { return m_work; } }

        /// <summary>
        /// 同期構築
        /// </summary>
        public abstract void Build(ActorContext.Option option = null);

        /// <summary>
        /// 非同期構築(コルーチン)
        /// </summary>
        public abstract IEnumerator yBuildAsync(ActorContext.Option option = null);

        /// <summary>
        /// Called on every module once all modules of the plan are built.
        /// </summary>
        public virtual void OnPostbuild()
        {
        }
    }
}
