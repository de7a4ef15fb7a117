using CynoTra;
using UnityEngine;
using ValdeNor.Cutscene;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The interpolation rules the cutscene tracks rest on (issue 11): bezier curves, division
    /// sections of an action and the curve types.
    /// </summary>
    public class CutsceneTests
    {
        /// <summary>An actor action with its divisions, opening the protected division rules.</summary>
        private sealed class Probe : ActorActionBase<Transform, TimelineItemDivisionData>
        {
            public float Rate(float at, float length, params float[] times)
            {
                m_duration = length;
                DivisionList = System.Array.ConvertAll(times, t => new TimelineItemDivisionData { time = t });
                SetDivisionNo(GetDivisionNo(at), transform);
                return GetRateInDivision(at);
            }

            public int No { get { return currentDivision; } }
        }

        [Fact]
        public void BezierRunsFromFirstToLastPointThroughTheWeightedMiddle()
        {
            var bezier = new BezierData(Vector3.zero, new Vector3(2, 4, 0), new Vector3(4, 0, 8));
            Assert.Equal(Vector3.zero, bezier.GetPointAtTime(0f));
            Assert.Equal(new Vector3(4, 0, 8), bezier.GetPointAtTime(1f));
            Assert.Equal(new Vector3(2, 2, 2), bezier.GetPointAtTime(0.5f));
        }

        [Fact]
        public void DivisionsSplitAnActionIntoLinearSections()
        {
            using (new GameRun())
            {
                var probe = new GameObject("action").AddComponent<Probe>();
                Assert.Equal(0.5f, probe.Rate(0.5f, 4f, 1f, 3f));
                Assert.Equal(0, probe.No);
                Assert.Equal(0.5f, probe.Rate(2f, 4f, 1f, 3f));
                Assert.Equal(1, probe.No);
                Assert.Equal(0.5f, probe.Rate(3.5f, 4f, 1f, 3f));
                Assert.Equal(2, probe.No);
            }
        }

        [Fact]
        public void AnUnsetCurveTypeReadsNone()
        {
            Assert.Equal(AnimationCurveType.None, default(AnimationCurveType));
            Assert.Equal(new[] { "None", "Single", "Multi" }, System.Enum.GetNames(typeof(AnimationCurveType)));
        }
    }
}
