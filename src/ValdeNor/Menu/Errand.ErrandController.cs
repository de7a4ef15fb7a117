namespace ValdeNor.Menu
{
    public partial class Errand
    {
        /// <summary>
        /// お使いの状態（ホームのお使いボタンが読む）
        /// </summary>
        public static class ErrandController
        {
            /// <summary>
            /// The status the server reports: an errand can be started, is running, or has finished
            /// and waits for its result.
            /// </summary>
            public enum ErandStatusEnum
            {
                Start = 1,
                Running,
                Finished
            }
        }
    }
}
