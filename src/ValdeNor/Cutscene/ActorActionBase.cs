/*
 * Splits a timeline action's running time into divisions at the times stored in DivisionList, and
 * tracks which division is current so derived actions can react to each one. On each update
 * OnUpdated maps RunningTime to a division index. When that index differs from the stored one,
 * SetDivisionNo stores it and calls OnChangeDivision. Every initialize, enter and exit resets the
 * index to -1, so the first update after any of them always counts as a change. GetRateInDivision
 * gives how far the current time lies between the division's start and end, and the action's
 * duration closes the last division.
 */
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.FacialModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    //-----------------------------------------------------------------------------
    // 基底クラス
    //-----------------------------------------------------------------------------
    public class ActorActionBase<TEntity, TDivision> : CynoTra.TimelineAction<TEntity>, CynoTra.IDivisionData
        where TEntity : Component
        where TDivision : CynoTra.TimelineItemDivisionData, new()
    {
        /// <summary>区切り数</summary>
        public TDivision[] DivisionList = new TDivision[0];

        /// <summary>
        /// -1 means no division has been evaluated yet; evaluated values run from 0 to
        /// DivisionList.Length, so -1 never matches one.
        /// </summary>
        private int m_currentDivision = 0;

        public CynoTra.TimelineItemDivisionData this[int index]
        {
            get { return DivisionList[index]; }
        }

        public int Count
        {
            get { return DivisionList.Length; }
        }

        protected override void OnInitialize(TEntity entity)
        {
            this.m_currentDivision = -1;
        }

        protected override void OnEnter(TEntity entity)
        {
            this.m_currentDivision = -1;
        }

        protected override void OnExit(TEntity entity)
        {
            this.m_currentDivision = -1;
        }

        protected override void OnReverseEnter(TEntity entity)
        {
            this.m_currentDivision = -1;
        }

        protected override void OnReverseExit(TEntity entity)
        {
            this.m_currentDivision = -1;
        }

        protected override void OnUpdated(TEntity entity)
        {
            int currentDivision = GetDivisionNo(RunningTime);
            if (m_currentDivision != currentDivision)
            {
                SetDivisionNo(currentDivision, entity);
            }
        }

        protected virtual void OnChangeDivision(int divisionNo, TEntity entity) { }

        /// <summary>
        /// 現在の区切りを取得する
        /// </summary>
        protected int GetDivisionNo(float time)
        {
            // Returns the first index whose boundary time is not less than the argument. With
            // boundaries 1.0 and 3.0, time 2.0 yields 1, and time 4.0 yields 2, the index past the
            // last boundary.
            for (int i = 0, max = DivisionList.Length; i < max; ++i)
            {
                if (time <= DivisionList[i].time)
                {
                    return i;
                }
            }
            return DivisionList.Length;
        }

        /// <summary>
        /// 現在の区切りを取得する
        /// </summary>
        protected int currentDivision { get { return m_currentDivision; } }

        /// <summary>
        /// 送られた区切りを設定する
        /// 区切りが変更された時のみ、OnChangeDivisionが呼ばれる
        /// </summary>
        protected void SetDivisionNo(int divisionNo, TEntity entity)
        {
            m_currentDivision = Mathf.Min(divisionNo, DivisionList.Length);
            OnChangeDivision(m_currentDivision, entity);
        }

        /// <summary>
        /// 区切りの間の何パーセントか
        /// </summary>
        protected float GetRateInDivision(float currentTime)
        {
            // Example with boundaries 1.0 and 3.0 and duration 5: in division 1 at time 2.0 the
            // span is 1.0 to 3.0, which gives 0.5. In division 2 at time 4.0 the span is 3.0 to
            // 5.0, which also gives 0.5.
            var prevTime = (m_currentDivision == 0) ? 0f : DivisionList[m_currentDivision - 1].time;
            var nextTime = (m_currentDivision >= DivisionList.Length) ? duration : DivisionList[m_currentDivision].time;
            return Mathf.Clamp01((currentTime - prevTime) / (nextTime - prevTime));
        }

        //CynoTra.IDivisionData 実装 =================================================================
        string CynoTra.IDivisionData.name { get { return this.name; } }
    }
}
