using UnityEngine;
using System.Collections.Generic;

namespace ValdeNor.DanceBattle.Note
{
    /// <summary>
    /// One song chart: tempo, total length and the ordered notes.
    /// </summary>
    public class NotesSheet : ScriptableObject
    {
        [SerializeField]
        private int bpm;
        public int Bpm
        {
            get { return this.bpm; }
        }

        [SerializeField]
        private float durationTime;
        public float DurationTime
        {
            get { return this.durationTime; }
        }

        [SerializeField]
        private List<NoteData> noteDataList;
        public List<NoteData> NoteDataList
        {
            get { return this.noteDataList; }
        }
    }
}
