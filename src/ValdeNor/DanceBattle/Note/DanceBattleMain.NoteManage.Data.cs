/*
 * Serialized lane layout for notes. A Unity asset holds one NoteLaneSetting per lane, and each
 * entry gives that lane's start, end and evaluate positions. The asset also holds a start scale
 * rate, an end scale rate and a fade time that apply to all lanes. Values are exposed only through
 * getters, so they change only in the inspector or through an entry's constructor or Init.
 */
namespace ValdeNor.DanceBattle.Note
{
	using UnityEngine;

    public class NoteLaneSettingList : ScriptableObject
    {
        [SerializeField]
        private NoteLaneSetting[] settingList;
        public NoteLaneSetting[] SettingList
        {
            get { return this.settingList; }
        }

        [SerializeField]
        private float startScaleRate;
        public float StartScaleRate
        {
            get { return this.startScaleRate; }
        }

        [SerializeField]
        private float endScaleRate;
        public float EndScaleRate
        {
            get { return this.endScaleRate; }
        }

        [SerializeField]
        private float fadeTime;
        public float FadeTime
        {
            get { return this.fadeTime; }
        }

        /// <summary>
        /// System.Serializable lets Unity store these entries inline inside settingList and show
        /// them in the inspector.
        /// </summary>
        [System.Serializable]
        public class NoteLaneSetting
        {
            [SerializeField]
            private NoteLaneType laneType;
            public NoteLaneType LaneType
            {
                get { return this.laneType; }
            }

            [SerializeField]
            private Vector3 startPos;
            public Vector3 StartPos
            {
                get { return this.startPos; }
            }

            [SerializeField]
            private Vector3 endPos;
            public Vector3 EndPos
            {
                get { return this.endPos; }
            }

            [SerializeField]
            private Vector3 evaluatePos;
            public Vector3 EvaluatePos
            {
                get { return this.evaluatePos; }
            }

            /// <summary>
            /// Used when an entry is built in code rather than loaded from the asset.
            /// </summary>
            public NoteLaneSetting(NoteLaneType laneType, Vector3 startPos, Vector3 endPos, Vector3 evaluatePos)
            {
                this.laneType = laneType;
                this.startPos = startPos;
                this.endPos = endPos;
                this.evaluatePos = evaluatePos;
            }

            /// <summary>
            /// Overwrites the same four fields the constructor sets, so an existing entry can be
            /// refilled in place instead of being replaced.
            /// </summary>
            public void Init(NoteLaneType laneType, Vector3 startPos, Vector3 endPos, Vector3 evaluatePos)
            {
                this.laneType = laneType;
                this.startPos = startPos;
                this.endPos = endPos;
                this.evaluatePos = evaluatePos;
            }
        }
    }
}
