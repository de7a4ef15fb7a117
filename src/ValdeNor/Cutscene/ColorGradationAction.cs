/*
 * Animates the color of an IColorEntity along a Gradient built from a start color, the sorted
 * division keys and an end color. The gradient is rebuilt whenever playback enters, forward or in
 * reverse. Each update samples it at the normalized running time, and a forward exit writes the
 * end sample. Forward entry records the entity's color so that reverse exit, and termination while
 * playing, can put it back. The division keys are exposed through the IDivisionData indexer and
 * Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // 色変更アクション
    public sealed class ColorGradationAction : CynoTra.TimelineAction<IColorEntity>, CynoTra.IDivisionData
    {
        [SerializeField]
        private Color m_color; // 開始時

        [SerializeField]
        private Color m_endColor; // 終了時

        /// <summary>
        /// Key times use the same units as duration; the list is sorted in OnInitialize using the
        /// element type's default comparison.
        /// </summary>
        [SerializeField]
        private List<ColorDivisionData> m_divisionList;

        private Gradient m_gradation = null; // グラデーション

        /// <summary>
        /// Captured only on forward entry; reverse exit and termination restore it.
        /// </summary>
        private Color m_prev; // 開始前の色

        public List<ColorDivisionData> divisionList
        {
            get { return m_divisionList; }
            set { m_divisionList = value; }
        }
        public CynoTra.TimelineItemDivisionData this[int index]
        {
            get { return m_divisionList[index]; }
        }

        public int Count
        {
            get { return m_divisionList.Count; }
        }

        protected override void OnInitialize(IColorEntity entity)
        {
            // Sorting matters because UpdateGradation copies the list into the gradient keys in
            // index order.
            m_divisionList.Sort();
        }

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnTerminate(IColorEntity entity)
        {
            // 色を戻す
            if (entity != null && this.IsPlaying)
            {
                // Restores only while the timeline is playing, so terminating an action that is
                // not playing leaves the color as it is.
                entity.color = m_prev;
            }
        }
        /// <summary>
        /// 再生開始時
        /// </summary>
        protected override void OnEnter(IColorEntity entity)
        {
            m_prev = entity.color;
            UpdateGradation();
        }
        /// <summary>
        /// 逆再生開始時
        /// </summary>
        protected override void OnReverseEnter(IColorEntity entity)
        {
            // Reverse entry rebuilds the gradient but captures no color, so m_prev keeps the value
            // saved by the last forward entry.
            UpdateGradation();
        }
        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnExit(IColorEntity entity)
        {
            // グラデーションがなかったら終了
            if (m_gradation == null)
            {
                return;
            }

            entity.color = m_gradation.Evaluate(1f);
        }
        /// <summary>
        /// 逆再生終了時
        /// </summary>
        protected override void OnReverseExit(IColorEntity entity)
        {
            entity.color = m_prev;
        }
        /// <summary>
        /// 再生中
        /// </summary>
        protected override void OnUpdated(IColorEntity entity)
        {
            // グラデーションがなかったら終了
            if (m_gradation == null)
            {
                return;
            }
            // Progress 0..1 across the action: at RunningTime 2 of duration 8 the gradient is read
            // at 0.25.
            entity.color = m_gradation.Evaluate(this.RunningTime / this.duration);
        }

        /// <summary>
        /// スキップ時にも実行する
        /// </summary>
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }

        // グラデーションを更新
        public Gradient UpdateGradation()
        {
            if (m_gradation != null)
            {
                m_gradation = null;
            }

            m_gradation = new Gradient();
            // カラーリストを作る（時間の間にキーを入れるので配列長はDivisionListの+2）
            int count = 0;
            if (m_divisionList != null)
            {
                count = m_divisionList.Count;
            }
            // With three divisions both arrays hold five keys; indexes 0 and 4 are the start and
            // end keys.
            GradientColorKey[] colors = new GradientColorKey[2 + count];
            GradientAlphaKey[] alphas = new GradientAlphaKey[2 + count];

            colors[0].color = m_color;
            colors[0].time = 0;
            if (m_divisionList != null)
            {
                for (int i = 0; i < m_divisionList.Count; ++i)
                {
                    colors[1 + i].color = m_divisionList[i].color;
                    // Division time becomes gradient time by dividing by duration: a key at 1.5 in
                    // a 6-second action lands at 0.25.
                    colors[1 + i].time = m_divisionList[i].time / this.duration;
                }
            }
            colors[1 + count].color = m_endColor;
            colors[1 + count].time = 1f;

            alphas[0].alpha = m_color.a;
            alphas[0].time = 0;
            if (m_divisionList != null)
            {
                for (int i = 0; i < m_divisionList.Count; ++i)
                {
                    // Gradient keeps color and alpha keys separately, so the alpha keys repeat the
                    // color keys' times and take each color's a channel.
                    alphas[1 + i].alpha = m_divisionList[i].color.a;
                    alphas[1 + i].time = m_divisionList[i].time / this.duration;
                }
            }
            alphas[1 + count].alpha = m_endColor.a;
            alphas[1 + count].time = 1f;

            // グラデーション生成
            m_gradation.SetKeys(colors, alphas);

            return m_gradation;
        }

        /// <summary>
        /// Explicit interface implementation that maps IDivisionData.name to the component's own
        /// name.
        /// </summary>
        string CynoTra.IDivisionData.name
        {
            get { return this.name; }
        }
    }
}
