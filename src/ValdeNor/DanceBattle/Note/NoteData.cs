/*
 * Serializable description of one note: its type, ID, lane, start time and duration, plus IDs that
 * link the parts of a long note. EndTime is derived as StartTime plus DurationTime, and it is the
 * moment tap times are graded against. The Change methods patch single fields after construction.
 */
using UnityEngine;

namespace ValdeNor.DanceBattle.Note
{
    [System.Serializable]
    public class NoteData
    {
        [SerializeField]
        private NoteType noteType;
        [SerializeField]
        private int id;
        [SerializeField]
        private float startTime;
        [SerializeField]
        private float durationTime;
        [SerializeField]
        private NoteLaneType noteLaneType;
        [SerializeField]
        private bool isSame;
        [SerializeField]
        private int longChildID;
        /// <summary>
        /// For LongStart and LongPassing notes this is matched against the LongEnd's ID to group a
        /// long note's parts.
        /// </summary>
        [SerializeField]
        private int tailNoteID;

        public NoteData(NoteType noteType, int id, float startTime, float durationTime, NoteLaneType noteLaneType, bool isSame = false,
        int longChildID = 0, int tailNoteID = 0)
        {
            this.noteType = noteType;
            this.id = id;
            this.startTime = startTime;
            this.durationTime = durationTime;
            this.noteLaneType = noteLaneType;
            this.isSame = isSame;
            this.longChildID = longChildID;
            this.tailNoteID = tailNoteID;
        }

        public NoteType NoteType { get { return noteType; } }
        public int ID { get { return id; } }
        public float StartTime { get { return startTime; } }
        /// <summary>
        /// Derived on each read: a start of 12.0 with a duration of 0.5 gives 12.5.
        /// </summary>
        public float EndTime { get { return startTime + durationTime; } }
        public float DurationTime { get { return durationTime; } }
        public NoteLaneType NoteLaneType { get { return noteLaneType; } }
        public bool IsSame { get { return isSame; } }
        public int LongChildID { get { return longChildID; } }
        public int TailNoteID { get { return tailNoteID; } }

        /// <summary>
        /// Overwrites every field, so any omitted optional argument resets isSame to false and both
        /// linked IDs to 0.
        /// </summary>
        public void SetData(NoteType noteType, int id, float startTime, float durationTime, NoteLaneType noteLaneType,
        bool isSame = false, int longChildID = 0, int tailNoteID = 0)
        {
            this.noteType = noteType;
            this.id = id;
            this.startTime = startTime;
            this.durationTime = durationTime;
            this.noteLaneType = noteLaneType;
            this.isSame = isSame;
            this.longChildID = longChildID;
            this.tailNoteID = tailNoteID;
        }

        public void ChangeNoteType(NoteType noteType)
        {
            this.noteType = noteType;

            // Switching to Same sets isSame, but switching to any other type leaves isSame
            // unchanged.
            if (noteType == NoteType.Same)
                this.isSame = true;
        }

        public void ChangeNoteID(int noteID)
        {
            id = noteID;
        }

        public void ChangeTailNoteID(int tailNoteID)
        {
            this.tailNoteID = tailNoteID;
        }

        public void ChangeChildID(int childNoteID)
        {
            longChildID = childNoteID;
        }
    }
}
