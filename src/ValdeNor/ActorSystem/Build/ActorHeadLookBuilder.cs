/*
 * Adds head-look control to the skeleton's GameObject through ActorHeadLookController.Create or
 * CreateAsync. It passes the skeleton, the renderers, the character id, an eye-only flag and a
 * look target offset. With no option, or with enableHeadControll off, eye-only mode is used and
 * the offset is zero.
 */
using System.Collections;
using ValdeNor.ActorSystem.HeadLookModule;
using UniRx;
using UnityEngine;

namespace ValdeNor.ActorSystem.Build
{
    public class ActorHeadLookBuilder : ActorModuleBuilder
    {
        public ActorHeadLookBuilder(ActorBuildWork work)
            : base(work)
        {
        }

        public override void Build(ActorContext.Option option = null)
        {
            // For example, a null option gives eyeOnly true, and an option with enableHeadControll
            // true gives false.
            var eyeOnly    = option == null || !option.enableHeadControll; // メインキャラ以外は視線のみ
            var offsetPos  = option == null ? Vector3.zero : option.lookTargetOffet;
            
            ActorHeadLookController.Create(
                work.skeleton.gameObject, 
                work.skeleton, 
                work.renderers, 
                work.context.CharaId, 
                eyeOnly,
                offsetPos
            );
        }

        public override IEnumerator yBuildAsync(ActorContext.Option option = null)
        {
            var eyeOnly     = option == null || !option.enableHeadControll; // メインキャラ以外は視線のみ
            var targetOffset  = option == null ? Vector3.zero : option.lookTargetOffet;
            
            // Waits until the creation observable completes before the build continues.
            yield return ActorHeadLookController.CreateAsync(
                    work.skeleton.gameObject,
                    work.skeleton,
                    work.renderers,
                    work.context.CharaId,
                    eyeOnly,
                    targetOffset)
                .ToYieldInstruction();
        }
    }
}
