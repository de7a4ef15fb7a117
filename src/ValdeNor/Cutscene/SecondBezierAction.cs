/*
 * Moves an ITransformEntity along a three-point Bezier curve over the action's duration,
 * optionally split into timed sections that each carry their own three points and easing. Enter
 * builds the BezierData and remembers the start position. Each update picks the section for the
 * running time, reinitializes the same BezierData with that section's points and samples it at a
 * local 0..1 ratio. Exit snaps to the end of the last section, and reverse exit restores the
 * remembered position. The divisions are also exposed through IDivisionData by index and count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class SecondBezierAction
        : CynoTra.TimelineAction<ITransformEntity>, CynoTra.IDivisionData, IAnimationCurve
    {
        [SerializeField]
        Vector3 m_rotation;
        [SerializeField]
        Vector3 m_position1;

        [SerializeField]
        Vector3 m_position2;

        [SerializeField]
        Vector3 m_position3;

        /// <summary>
        /// Section boundaries: each entry's time is where its section starts. OnUpdated searches
        /// them in list order and relies on the times ascending. The last entry also decides where
        /// OnExit leaves the entity.
        /// </summary>
        [SerializeField]
        List<SecondBezierDivisionData> m_divisionList;

        /// <summary>
        /// Easing mode of the base section only (before the first division, or the whole action
        /// when there are none). Sections carry their own mode.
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

        public List<SecondBezierDivisionData> divisionList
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
        /// One instance is reused for every section, and Initialize swaps its control points. It is
        /// set on enter and reverse enter and cleared on both exits.
        /// </summary>
        BezierData m_bezier;

        #endregion

        #region 独自の初期化処理
     
        /// <summary>
        /// Builds the curve from the base points and records the entity's position, so that
        /// scrubbing back past the start can put it back in OnReverseExit.
        /// </summary>
        protected override void OnEnter(ITransformEntity trans)
        {
            m_bezier = new BezierData(m_position1, m_position2, m_position3);
            m_bezier.Initialize(m_position1, m_position2, m_position3);

            //==============================
            // 終了後に元の位置に戻す
            //==============================
            m_prevPosition = trans.position;
        }

        /// <summary>
        /// Rebuilds the curve but does not overwrite m_prevPosition, so OnReverseExit still
        /// restores the position from the last forward enter.
        /// </summary>
        protected override void OnReverseEnter(ITransformEntity trans)
        {
            m_bezier = new BezierData(m_position1, m_position2, m_position3);
            m_bezier.Initialize(m_position1, m_position2, m_position3);
        }

        /// <summary>
        /// Snaps to the end of the last division section, or to the end of the base curve when
        /// there are no divisions.
        /// </summary>
        protected override void OnExit(ITransformEntity trans)
        {
            // The null check makes a second exit, or an exit without a prior enter, leave the
            // position untouched.
            if (m_bezier != null)
            {
                if (m_divisionList != null && m_divisionList.Count > 0)
                {
                    SecondBezierDivisionData ds = m_divisionList[m_divisionList.Count - 1];
                    m_bezier.Initialize(ds.Position1, ds.Position2, ds.Position3);
                }
                trans.position = m_bezier.GetPointAtTime(1f);
                m_bezier = null;
            }
        }

        /// <summary>
        /// Leaving backwards past the start returns the entity to where it was on forward enter.
        /// </summary>
        protected override void OnReverseExit(ITransformEntity trans)
        {
            trans.position = m_prevPosition;
            m_bezier = null;
        }
        #endregion

        protected override void OnUpdated(ITransformEntity trans)
        {
            float runningTime = this.RunningTime;
            // Global ratio for the undivided case; example: RunningTime 1.5 of a 3-second duration
            // gives t = 0.5. With divisions, each branch below derives a local ratio instead.
            float t = runningTime / this.duration;

            if (m_divisionList == null || m_divisionList.Count <= 0)
            {
                m_bezier.Initialize(m_position1, m_position2, m_position3);

                // None samples at the raw ratio. Single and Multi both sample at
                // m_singleCurve.Evaluate(t), so easing changes the speed along the path but not
                // its shape. Any other value writes no position this frame.
                switch (m_animationCurve)
                {
                    case AnimationCurveType.None:
                        {
                            trans.position = m_bezier.GetPointAtTime(t);
                        }
                        break;

                    case AnimationCurveType.Single:
                    case AnimationCurveType.Multi:
                        {
                            trans.position = m_bezier.GetPointAtTime(m_singleCurve.Evaluate(t));
                        }
                        break;
                }

            }
            else
            {
                float divisionDuration = 0f;
                AnimationCurveType type = AnimationCurveType.None;

                // The first section runs from 0 to the first division time, using the base points
                // and curve. A running time equal to that boundary gives ratio 1, which is the end
                // of the base curve.
                if (runningTime <= m_divisionList[0].time)
                {
                    divisionDuration = m_divisionList[0].time;
                    type = m_animationCurve;
                    m_bezier.Initialize(m_position1, m_position2, m_position3);
                    trans.position = UpdateData(runningTime, divisionDuration, m_animationCurve, m_singleCurve);
                }
                else if (m_divisionList[m_divisionList.Count - 1].time <= runningTime)
                {
                    // The last section runs from the final division time to the action's duration,
                    // using that division's points and easing. Example: duration 3 and last
                    // division at 2, so RunningTime 2.5 gives 0.5 / 1 = 0.5.
                    SecondBezierDivisionData ds = m_divisionList[m_divisionList.Count - 1];
                    float running = runningTime - ds.time;
                    divisionDuration = this.duration - ds.time;
                    type = ds.animationCurve;
                    m_bezier.Initialize(ds.Position1, ds.Position2, ds.Position3);
                    trans.position = UpdateData(running, divisionDuration, type, ds.singleCurve);

                }
                else
                {
                    // The loop leaves prev at the last division at or before the running time and
                    // current at the first division after it. This branch only runs strictly
                    // between the first and last times, so the loop always breaks with current at
                    // least 1. Example: divisions at 1 and 2 with RunningTime 1.5 give prev 0,
                    // current 1 and ratio 0.5 / 1 on prev's curve.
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
                    SecondBezierDivisionData prevData = m_divisionList[prev];
                    SecondBezierDivisionData currentData = m_divisionList[current];
                    float running = runningTime - prevData.time;
                    divisionDuration = currentData.time - prevData.time;
                    type = prevData.animationCurve;
                    m_bezier.Initialize(prevData.Position1, prevData.Position2, prevData.Position3);
                    trans.position = UpdateData(running, divisionDuration, type, prevData.singleCurve);
                }
            }
        }

        /// <summary>
        /// Turns a section-local elapsed time into a point: the ratio is runningTime / duration,
        /// then the same None/Single/Multi handling applies with the passed curve. The parameter
        /// m_animationCurve hides the field, so the section's mode is used. Any other mode returns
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


        /// <summary>
        /// Returns true for every instance, so the base class's skipped-timeline query always gets
        /// yes from this action.
        /// </summary>
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }

        #region IDivisionData
        /// <summary>
        /// Reports the timeline item's own name as the division data name.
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
            // Exposes each section as its base division type. Neither this indexer nor Count
            // checks for a null list, unlike OnUpdated.
            get { return m_divisionList[index]; }
        }
        public int Count
        {
            get { return m_divisionList.Count; }
        }
        #endregion
    }
}
