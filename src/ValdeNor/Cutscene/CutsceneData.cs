/*
 * Root timeline data for a cutscene. It holds the player reference that marks it as initialized,
 * static lookup collections shared by all instances, and conversion of timeline time through any
 * slow-motion actions. GetEffectedTimeByHead walks the slow track's actions forward from the
 * start. GetEffectedTimeByTail walks them backward, measuring from maxTime. In both, every action
 * reached shifts the time by the stretch it adds. Awake publishes the instance's base color scale
 * to a static property.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValdeNor.Cutscene
{
    public sealed class CutsceneData : CynoTra.TimelineData
    {
        [HideInInspector]
        public string bgmGUID;

        /// <summary>
        /// Set from outside through player; being non-null is the only condition IsInitialized
        /// checks.
        /// </summary>
        private ICutscenePlayer m_player = null;

        #region Static
        /// <summary>
        /// Static, so the contents are shared by every CutsceneData and stay until Release empties
        /// them.
        /// </summary>
        private static Dictionary<int, List<int>> labelList = new Dictionary<int, List<int>>();
        public static Dictionary<int, List<int>> LabelList
        {
            get { return labelList; }
        }

        private static List<int> instanceIDList = new List<int>();
        public static List<int> InstanceIDList
        {
            get { return instanceIDList; }
        }

        /// <summary>
        /// Not serialized and not changed anywhere in this class; Awake copies it to the static
        /// BaseColorScale, which reads 0 until an instance has woken.
        /// </summary>
        private float baseColorScale = 0.2f;
        public static float BaseColorScale { get; private set; }
        #endregion

        private void Awake()
        {
            BaseColorScale = baseColorScale;
        }

        public override bool IsInitialized
        {
            get { return (m_player != null); }
        }

        public ICutscenePlayer player
        {
            get { return m_player; }
            set { m_player = value; }
        }

        // 計算したslowtime時間を返す
        public float GetEffectedTimeByHead(float time)
        {
            // Children are visited in order and the loop stops at the first action that starts
            // after time, so the result assumes the actions are ordered by start time.
            var slowTrack = this.GetObjectInChildren<SlowTrack>();
            if (slowTrack)
            {
                for (int i = 0; i < slowTrack.childCount; ++i)
                {
                    SlowAction action = slowTrack.GetChild(i) as SlowAction;
                    if (!action)
                    {
                        continue;
                    }

                    if (time < action.time)
                    {
                        break;
                    }
                    float runningTime = time - action.time;

                    // 実際の時間 * timeScale = 通常の時間
                    float timeScale = action.timeScale;
                    float upperTime = action.duration;
                    // With timeScale 0.5 and duration 2, lowTime is 4. At 3 seconds into the
                    // action reducedTime is min(1.5, 2) + 0 = 1.5, moving time back by 1.5. At 6
                    // seconds in it is 2 + 2 = 4, a fixed lag of 2 once the slow span is passed.
                    float lowTime = 1.0f / timeScale * upperTime;
                    float reducedTime = Mathf.Min(runningTime * timeScale, upperTime) + Mathf.Max(0.0f, runningTime - lowTime);
                    // time is updated in place, so later actions are compared against the already
                    // adjusted value.
                    time = time + (reducedTime - runningTime);
                }
            }
            return time;
        }

        // 計算したslowtime時間を返す(逆再生バージョン)
        public float GetEffectedTimeByTail(float time)
        {
            // 反転させた時間
            float invertTime = this.maxTime - time;

            var slowTrack = this.GetObjectInChildren<SlowTrack>();
            if (slowTrack)
            {
                for (int i = slowTrack.childCount - 1; i >= 0; --i)
                {
                    SlowAction action = slowTrack.GetChild(i) as SlowAction;
                    if (!action)
                    {
                        continue;
                    }
                    if (action.endTime > this.maxTime)
                    {
                        // The clamp is written back to the action itself, not only used locally.
                        action.endTime = this.maxTime;
                    }

                    // Walking backward, the loop stops at the first action that ends at or before
                    // the mirrored time.
                    if (invertTime >= action.endTime)
                    {
                        break;
                    }

                    float runningTime = action.endTime - invertTime;

                    // 実際の時間 * timeScale = 通常の時間
                    // 反転させた通常の時間からどれだけ反転を作用させて実際の時間とするか
                    float timeScale = action.timeScale;
                    float upperTime = action.duration;
                    float lowTime = 1.0f / timeScale * upperTime;
                    float reducedTime = Mathf.Min(runningTime * timeScale, upperTime) + Mathf.Max(0.0f, runningTime - lowTime);

                    // 実際の時間ではどれだけ逆の作用をさせたいか
                    // 反転させた時間を基準にしていて、差分が逆に作用させたい分なので、反転した時間に差分を足してその時間がreducedTime相当になるように調整する
                    invertTime = runningTime - reducedTime + invertTime;
                }
            }
            return invertTime;
        }

        public int GetActorCount()
        {
            // Counts ActorGroup components on this object and its children;
            // GetComponentsInChildren skips inactive objects by default.
            return GetComponentsInChildren<ActorGroup>().Length;
        }

        public static void Release()
        {
            foreach (var pair in labelList)
            {
                // Each inner list is cleared before the dictionary, so lists still referenced
                // elsewhere are emptied as well.
                pair.Value.Clear();
            }
            labelList.Clear();
            instanceIDList.Clear();
        }

        private void OnDestroy()
        {

        }
    }
}
