/*
 * Track that gives its actions the FieldController found by a parent FieldGroup. The lookup runs
 * on initialization only while no field is cached, and the track reports initialized once one is
 * found. Termination clears the reference for the next run.
 */
using UnityEngine;
using ValdeNor.Field;

namespace ValdeNor.Cutscene
{
    // フィールドのフェードに使うトラック
    public sealed class FieldFadeTrack : CynoTra.TimelineTrack
    {
        private FieldController  field;

        protected override void OnInitialize()
        {
            if (!field)
            {
                FieldGroup group = parent as FieldGroup;
                if (group)
                {
                    field = group.Field;
                }
            }
            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return field; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            field = null;
        }
        public override object Entity
        {
            get { return field; }
        }
    }
}
