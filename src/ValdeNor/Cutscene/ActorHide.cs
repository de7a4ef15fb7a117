/*
 * Hides an actor's skin by deactivating the skeleton's SkinRoot object while the action is active,
 * in either playback direction, and reactivates it on exit.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// アクター全体を非表示にする
    /// </summary>
    public sealed class ActorHideAction : TimelineAction<Actor>
    {
        private Actor actor;
        private bool isHide;

        protected override void OnEnter(Actor actor)
        {
            this.actor = actor;
            actor.Skeleton.SkinRoot.gameObject.SetActive(false);
            isHide = true;
        }

        protected override void OnReverseEnter(Actor actor)
        {
            OnEnter(actor);
        }

        protected override void OnUpdated(Actor actor)
        {
            // Reapplies the hidden state every frame, so anything that reactivates the skin during
            // the action is undone.
            actor.Skeleton.SkinRoot.gameObject.SetActive(!isHide);
        }

        protected override void OnExit(Actor actor)
        {
            actor.Skeleton.SkinRoot.gameObject.SetActive(true);
            isHide = false;
        }

        protected override void OnReverseExit(Actor actor)
        {
            OnExit(actor);
        }

        /// <summary>
        /// Restores the skin if the action is destroyed while it is hidden, using the actor stored
        /// at the last enter.
        /// </summary>
        private void OnDestroy()
        {
            if (actor != null)
            {
                actor.Skeleton.SkinRoot.gameObject.SetActive(true);
            }

            isHide = false;
        }
    }

    public class ActorHideTrack : ActorTrack { }
}
