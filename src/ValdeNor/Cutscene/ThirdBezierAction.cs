/*
 * Applies the same timed-section scheme with four control points per curve, driven by
 * CynoTraBezierThread. ThirdBezierDivisionData holds one section: the inherited time at which it
 * starts, four points, an easing mode and a curve. ThirdBezierAction builds the curve on enter and
 * reinitializes it for the current section on each update. It writes one position at the end of
 * each update, snaps to the last section's end on exit, and restores the entered position on
 * reverse exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// One section of the path; it lasts from its time until the next division's time, or the
    /// action's end for the last entry.
    /// </summary>
    [Serializable]
    public sealed class ThirdBezierDivisionData : CynoTra.TimelineItemDivisionData
    {
        public Vector3 Position1;

        public Vector3 Position2;

        public Vector3 Position3;

        public Vector3 Position4;

        public AnimationCurveType animationCurve;

        /// <summary>
        /// Defaults to an ease-in-out from 0 to 1 over 0..1, so a new section starts and ends
        /// slowly when Single or Multi is chosen.
        /// </summary>
        public AnimationCurve singleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    }

    /// <summary>
    /// Section points replace the base points rather than offset them, so each section draws its
    /// own full curve.
    /// </summary>
    public sealed class ThirdBezierAction
        : CynoTra.TimelineAction<ITransformEntity>, CynoTra.IDivisionData, IAnimationCurve
    {
        [SerializeField]
        Vector3 m_position1;

        [SerializeField]
        Vector3 m_position2;

        [SerializeField]
        Vector3 m_position3;

        [SerializeField]
        Vector3 m_position4;

        /// <summary>
        /// Searched in list order by OnUpdated, which relies on ascending times. The last entry
        /// sets where OnExit leaves the entity.
        /// </summary>
        [SerializeField]
        List<ThirdBezierDivisionData> m_divisionList;

        /// <summary>
        /// Easing mode of the base section only; each division carries its own.
        /// </summary>
        [SerializeField]
        AnimationCurveType m_animationCurve;

        [SerializeField]
        AnimationCurve m_singleCurve;

        [SerializeField]
        AnimationCurve m_multiCurveX;

        [SerializeField]
        AnimationCurve m_multiCurveY;

        [SerializeField]
        AnimationCurve m_multiCurveZ;

        [SerializeField]
        bool m_isNotLink;

        #region ﾊﾟﾗﾒｰﾀｰ退避

        //元のﾊﾟﾗﾒｰﾀｰに戻す時に使用する

        Vector3 m_prevPosition;

        #endregion

        #region IAnimationCurve

        public List<ThirdBezierDivisionData> divisionList
        {
            get
            {
                return m_divisionList;
            }
            set
            {
                m_divisionList = value;
            }
        }

        public AnimationCurveType animationCurve
        {
            get
            {
                return m_animationCurve;
            }
            set
            {
                m_animationCurve = value;
            }
        }

        public AnimationCurve singleCurve
        {
            get
            {
                return m_singleCurve;
            }
            set
            {
                m_singleCurve = value;
            }
        }

        public AnimationCurve multiCurveX
        {
            get
            {
                return m_multiCurveX;
            }
            set
            {
                m_multiCurveX = value;
            }
        }

        public AnimationCurve multiCurveY
        {
            get
            {
                return m_multiCurveY;
            }
            set
            {
                m_multiCurveY = value;
            }
        }

        public AnimationCurve multiCurveZ
        {
            get
            {
                return m_multiCurveZ;
            }
            set
            {
                m_multiCurveZ = value;
            }
        }

        public bool isNotLink
        {
            get
            {
                return m_isNotLink;
            }
            set
            {
                m_isNotLink = value;
            }
        }
        #endregion

        #region 内部使用
        /// <summary>
        /// One instance is reused across sections, and Initialize swaps its control points before
        /// every sample.
        /// </summary>
        CynoTraBezierThread m_bezier;
        #endregion

        #region 独自の初期化処理
        /// <summary>
        /// Records the position for OnReverseExit before any update moves the entity.
        /// </summary>
        protected override void OnEnter(ITransformEntity trans)
        {
            m_bezier = new CynoTraBezierThread(m_position1, m_position2, m_position3, m_position4);
            m_bezier.Initialize(m_position1, m_position2, m_position3, m_position4);

            //==============================
            // 終了後に元の位置に戻す
            //==============================
            m_prevPosition = trans.position;
        }

        /// <summary>
        /// Does not touch m_prevPosition, so a later reverse exit restores the position from the
        /// last forward enter.
        /// </summary>
        protected override void OnReverseEnter(ITransformEntity trans)
        {
            m_bezier = new CynoTraBezierThread(m_position1, m_position2, m_position3, m_position4);
            m_bezier.Initialize(m_position1, m_position2, m_position3, m_position4);
        }

        /// <summary>
        /// Ends exactly at parameter 1 of the last section's curve, or of the base curve without
        /// divisions, so the final position does not depend on the last frame's time.
        /// </summary>
        protected override void OnExit(ITransformEntity trans)
        {
            if (m_bezier != null)
            {
                if (m_divisionList != null && m_divisionList.Count > 0)
                {
                    ThirdBezierDivisionData ds = m_divisionList[m_divisionList.Count - 1];
                    m_bezier.Initialize(ds.Position1, ds.Position2, ds.Position3, ds.Position4);
                }
                trans.position = m_bezier.GetPointAtTime(1f);
                m_bezier = null;
            }
        }

        /// <summary>
        /// Leaving backwards past the start puts the entity back where forward enter found it.
        /// </summary>
        protected override void OnReverseExit(ITransformEntity trans)
        {
            trans.position = m_prevPosition;
            m_bezier = null;
        }
        #endregion

        protected override void OnUpdated(ITransformEntity trans)
        {
            // Recreates the curve when an update arrives after an exit cleared it. Every branch
            // below calls Initialize before sampling, so construction alone is enough here.
            if (m_bezier == null)
            {
                m_bezier = new CynoTraBezierThread(m_position1, m_position2, m_position3, m_position4);
            }

            // Starts from the current position, so an easing mode other than None, Single or Multi
            // in the undivided case leaves the entity where it is.
            Vector3 move = trans.position;
            float runningTime = this.RunningTime;
            float t = runningTime / this.duration;

            if (m_divisionList == null || m_divisionList.Count <= 0)
            {
                m_bezier.Initialize(m_position1, m_position2, m_position3, m_position4);
             
                switch (m_animationCurve)
                {
                    case AnimationCurveType.None:
                        {
                            move = m_bezier.GetPointAtTime(t);
                        }
                        break;

                    case AnimationCurveType.Single:
                    case AnimationCurveType.Multi:
                        {
                            move = m_bezier.GetPointAtTime(m_singleCurve.Evaluate(t));
                        }
                        break;
                }
            }
            else
            {
                float divisionDuration = 0f;
                AnimationCurveType type = AnimationCurveType.None;

                // Example with divisions at 1 and 2 in a 3-second action: RunningTime 0.5 uses the
                // base points at ratio 0.5 / 1. Exactly 1 gives ratio 1, the base curve's end.
                if (runningTime <= m_divisionList[0].time)
                {
                    divisionDuration = m_divisionList[0].time;
                    type = m_animationCurve;
                    m_bezier.Initialize(m_position1, m_position2, m_position3, m_position4);
                    move = UpdateData(runningTime, divisionDuration, m_animationCurve, m_singleCurve);
                }
                else if (m_divisionList[m_divisionList.Count - 1].time <= runningTime)
                {
                    // From the last division to the end: RunningTime 2.5 gives 0.5 / (3 - 2) = 0.5
                    // on the last section's curve.
                    ThirdBezierDivisionData ds = m_divisionList[m_divisionList.Count - 1];
                    float running = runningTime - ds.time;
                    divisionDuration = this.duration - ds.time;
                    type = ds.animationCurve;
                    m_bezier.Initialize(ds.Position1, ds.Position2, ds.Position3,ds.Position4);
                    move = UpdateData(running, divisionDuration, type, ds.singleCurve);

                }
                else
                {
                    // prev ends at the last division at or before the running time and current at
                    // the first one after it. This branch only runs strictly between the first and
                    // last times, so the loop always breaks with current at least 1. Example: 1.5
                    // gives prev 0, current 1 and ratio 0.5 / 1.
                    int prev = 0;
                    int current = 0;
                    //==============================
                    // 分割ﾃﾞｰﾀを先頭から見ていき最初にみつけた最初に超えたﾃﾞｰﾀをｾｯﾄする
                    //==============================
                    for (int i = 0; i < m_divisionList.Count; i++)
                    {
                        if (runningTime >= m_divisionList[i].time)
                        {
                            prev = i;
                        }
                        else
                        {
                            current = i;
                            break;
                        }
                    }

                    //==============================
                    // 割合算出
                    //==============================
                    ThirdBezierDivisionData prevData = m_divisionList[prev];
                    ThirdBezierDivisionData currentData = m_divisionList[current];
                    float running = runningTime - prevData.time;
                    divisionDuration = currentData.time - prevData.time;
                    type = prevData.animationCurve;
                    m_bezier.Initialize(prevData.Position1,prevData.Position2,prevData.Position3,prevData.Position4);
                    move = UpdateData(running, divisionDuration, type, prevData.singleCurve);
                }
            }
            // Single position write per update, made after the branch has chosen the point.
            trans.position = move;
        }

        /// <summary>
        /// Divides by the section length, then samples with the section's easing. The parameter
        /// m_animationCurve hides the field. Any mode other than None, Single or Multi yields
        /// Vector3.zero.
        /// </summary>
        Vector3 UpdateData(float runningTime, float duration, AnimationCurveType m_animationCurve, AnimationCurve single)
        {
            float t = runningTime / duration;
            Vector3 updateData = Vector3.zero;
            switch (m_animationCurve)
            {
                case AnimationCurveType.None:
                    {
                        updateData = m_bezier.GetPointAtTime(t);
                    }
                    break;

                case AnimationCurveType.Single:
                case AnimationCurveType.Multi:
                    {
                        updateData = m_bezier.GetPointAtTime(single.Evaluate(t));
                    }
                    break;
            }
            return updateData;
        }

        //==============================
        // スキップが入った時でも処理されるかを分割ﾃﾞｰﾀ毎に用意したかった
        // １つのActionの中の分割で何をしたいのかが分かりずらくなると思い諦め
        //==============================
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }

        #region IDivisionData
        /// <summary>
        /// Names the division data after the timeline item itself.
        /// </summary>
        string CynoTra.IDivisionData.name
        {
            get
            {
                return base.name;
            }
        }

        // 各ﾃﾞｰﾀにｱｸｾｽできるためを是非使用されたし。。。
        public CynoTra.TimelineItemDivisionData this[int index]
        {
            // Exposes each section as its base division type, with no null check on the list.
            get { return m_divisionList[index]; }
        }
        public int Count
        {
            get { return m_divisionList.Count; }
        }
        #endregion
    }
}
