/*
 * Turns an entity to face a point supplied by the cutscene player. The point is either fixed at
 * from, or moves from from to to over the action's duration. The world rotation at forward enter
 * is kept so reverse exit can restore it, and exit always aims at the point for ratio 1.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class TransformLookAtAction
        : CynoTra.TimelineAction<ITransformEntity>
    {
        public Vector3 worldUp = Vector3.up;
        public PositionInfo from;
        public PositionInfo to;
        public bool interpolate;

        Quaternion m_prevRotation;

        /// <summary>
        /// With interpolate, ratio 0.5 aims halfway between the two positions. Without a player
        /// this returns Vector3.zero, so LookAt faces the world origin.
        /// </summary>
        Vector3 GetPosition(float t)
        {
            ICutscenePlayer player = CutsceneUtility.GetPlayer(timelineData);
            if (player == null)
            {
                return Vector3.zero;
            }

            return interpolate ? Vector3.Lerp(player.GetPosition(from), player.GetPosition(to), t) : player.GetPosition(from);
        }

        protected override void OnEnter(ITransformEntity trans)
        {
            m_prevRotation = trans.transform.rotation;
        }
        protected override void OnReverseEnter(ITransformEntity trans)
        {}

        /// <summary>
        /// Aiming at ratio 1 on exit makes the final facing independent of the last frame's running
        /// time.
        /// </summary>
        protected override void OnExit(ITransformEntity trans)
        {
            trans.transform.LookAt(GetPosition(1f), worldUp);
        }
        protected override void OnReverseExit(ITransformEntity trans)
        {
            trans.transform.rotation = m_prevRotation;
        }

        protected override void OnUpdated(ITransformEntity trans)
        {
            trans.transform.LookAt(GetPosition(RunningTime / duration), worldUp);
        }
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }
    }
}
