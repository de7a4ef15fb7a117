/*
 * Plays eyelid blinks on the facial parts matching blinkPartId. A blink is a coroutine with two
 * phases: it stages the close weights on those parts and ramps them over closeDuration, then
 * stages the saved open pose and ramps back over openDuration. It calls each part's SetTo and
 * UpdateWeight itself. Auto-blink uses Unity's Invoke with a random delay, and AutoBlink schedules
 * the next one after each blink. SetParam must run, directly or through Setup or SetupAsync,
 * before any blink, since yBlink reads param and closeWeights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public sealed class ActorBlinkController : MonoBehaviour
    {
        [SerializeField]
        ActorFacialController facialController;

        [SerializeField]
        ActorBlinkParam param;

        [SerializeField]
        FacialPartID blinkPartId;

        Coroutine blinkCoroutine;

        FacialTargetState[] closeWeights;
        /// <summary>
        /// Pose the eyes return to when a blink ends; kept across back-to-back blinks so a blink
        /// restarted midway does not record half-closed eyes as open.
        /// </summary>
        FacialTargetState[] openWeights;

        [SerializeField]
        bool isAutoBlink = false;
        Coroutine autoBlinkCoroutine;

        bool dontBlink = false;

        public ActorBlinkController()
        {
        }


        void Awake()
        {
            if ( param != null )
            {
                closeWeights = GetCloseWeights();
            }
        }

        void OnEnable()
        {
            if ( isAutoBlink )
            {
                SetAutoBlink();
            }
        }

        void OnDisable()
        {
            // Cancels every pending Invoke on this component, including a scheduled AutoBlink;
            // OnEnable schedules a new one when auto-blink is on.
            CancelInvoke();
        }

        public void Setup( ActorFacialContext context, ActorFacialController facialController, Animator animator )
        {
            this.facialController = facialController;
            SetParam( ActorBlinkParam.Load() );
        }

        public IObservable<ActorBlinkParam> SetupAsync( ActorFacialContext context, ActorFacialController facialController, Animator animator )
        {
            this.facialController = facialController;
            // SetParam runs only as the loaded asset passes through Do, so nothing is applied
            // until the caller subscribes.
            return ActorBlinkParam.LoadAsObservable()
                .Do( x => SetParam( x ) )
                ;
        }

        public void SetParam( ActorBlinkParam param )
        {
            this.param = param;
            closeWeights = GetCloseWeights();
            if ( isAutoBlink && isActiveAndEnabled )
            {
                SetAutoBlink();
            }
        }

        public FacialPartID BlinkPartId
        {
            get { return blinkPartId; }
            set
            {
                if ( blinkPartId == value ) return;
                blinkPartId = value;
            }
        }

        public void StopBlink()
        {
            if ( blinkCoroutine != null )
            {
                StopCoroutine( blinkCoroutine );
                blinkCoroutine = null;
            }
        }

        public void Blink()
        {
            // Read before StopBlink clears blinkCoroutine; true means this blink cuts into one
            // already running, so yBlink keeps the open pose saved earlier.
            bool wasBlinking = IsBlinking;
            StopBlink();
            // Checked after StopBlink, so a refused call still cancels a blink in progress.
            if ( blinkPartId == FacialPartID.None || dontBlink ) return;
            blinkCoroutine = StartCoroutine( yBlink( wasBlinking ) );
        }

        IEnumerator yBlink( bool keepOpenWeights )
        {
            // The open pose is captured when a blink starts from open eyes, so changes made during
            // the blink are overwritten on reopening.
            if ( !keepOpenWeights || openWeights == null )
            {
                openWeights = GetOpenWeights();
            }

            foreach ( var part in facialController.GetParts( blinkPartId ) )
            {
                // SetTo sends every target of the part that closeWeights does not name toward 0,
                // so other shapes on the blink parts fade out while the eyes close.
                part.SetTo( closeWeights );
            }

            float time = 0f;
            while ( time < param.closeDuration )
            {
                time += Time.deltaTime;

                foreach ( var part in facialController.GetParts( blinkPartId ) )
                {
                    // The last frame can push time past the duration, and UpdateWeight clamps the
                    // ratio: closeDuration 0.1 with 0.04 s frames gives 0.4, 0.8, then 1.2 clamped
                    // to 1. A closeDuration of 0 skips the loop, so the eyes never close before
                    // reopening.
                    part.UpdateWeight( time / param.closeDuration );
                }

                yield return null;
            }

            foreach ( var part in facialController.GetParts( blinkPartId ) )
            {
                part.SetTo( openWeights );
            }

            time = 0f;
            while ( time < param.openDuration )
            {
                time += Time.deltaTime;

                foreach ( var part in facialController.GetParts( blinkPartId ) )
                {
                    part.UpdateWeight( time / param.openDuration );
                }

                yield return null;
            }

            blinkCoroutine = null;
        }

        FacialTargetState[] GetOpenWeights()
        {
            return facialController.GetWeights( FacialPartID.Eyebrow | FacialPartID.Eye );
        }

        FacialTargetState[] GetCloseWeights()
        {
            return new FacialTargetState[]
            {
                new FacialTargetState
                {
                    name    = param.eyeTargetName,
                    weight  = 100f,
                },
                new FacialTargetState
                {
                    name    = param.eyebrowTargetName,
                    weight  = 100f,
                },
            };
        }

        public bool IsBlinking { get { return blinkCoroutine != null; } }

        public bool DontBlink
        {
            get { return dontBlink; }
            set
            {
                if ( dontBlink == value ) return;
                dontBlink = value;
                if ( dontBlink && IsBlinking )
                {
                    // Only stops the coroutine; the weights stay where the interrupted blink left
                    // them.
                    StopBlink();
                }
            }
        }

        public bool IsAutoBlink
        {
            get { return isAutoBlink; }
            set
            {
                if ( isAutoBlink != value )
                {
                    isAutoBlink = value;

                    if ( isAutoBlink )
                    {
                        SetAutoBlink();
                    }
                    else
                    {
                        CancelInvoke( "AutoBlink" );
                    }
                }
            }
        }

        void SetAutoBlink()
        {
            if ( isAutoBlink )
            {
                // Clears a pending call first so repeated setup never queues a second AutoBlink.
                CancelInvoke( "AutoBlink" );
            }
            if ( param == null ) return;
            // Float Random.Range may return either bound; with min 2 and max 5 the next blink
            // comes 2 to 5 seconds later.
            Invoke( "AutoBlink", UnityEngine.Random.Range( param.autoBlinkIntervalMin, param.autoBlinkIntervalMax ) );
        }

        public void AutoBlink()
        {
            Blink();
            // Rescheduling after each blink gives every interval its own random delay instead of a
            // fixed repeat.
            SetAutoBlink();
        }
    }
}
