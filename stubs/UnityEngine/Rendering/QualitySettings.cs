// Stand-in for UnityEngine.QualitySettings (the Unity engine is not available here): the level is
// stored; nothing renders differently.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int level = 2;

        public static string[] names { get { return (string[])levelNames.Clone(); } }

        public static int GetQualityLevel() { return level; }

        /// <summary>Stores the level, kept within the named levels.</summary>
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
        }
    }
}
