/*
 * Timeline group that finds the scene's FieldController on initialization and exposes it, both as
 * its entity and through Field, for child tracks. It counts as initialized once the search has
 * run, even if no controller was found. Termination resets the controller's color scale rate to 0
 * and drops the reference.
 */
using UnityEngine;
using ValdeNor.Field;

namespace ValdeNor.Cutscene
{
    // フィールドグループ
    public sealed class FieldGroup : CynoTra.TimelineGroup
    {
        private FieldController fieldController = null; // フィールド管理者
        private bool isInit = false; // 初期設定をしたかどうか

        protected override void OnInitialize()
        {
            if (!fieldController)
            {
                this.InitField();
            }
            base.OnInitialize();
        }
        public override bool IsInitialized
        {
            get { return isInit; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            if (fieldController != null)
            {
                fieldController.ColorScaleRate = 0f;
                fieldController = null;
            }
        }

        // フィールド管理者初期設定
        private void InitField()
        {
            // FindObjectOfType returns a loaded active object of that type, or null when there is
            // none.
            fieldController = Object.FindObjectOfType<FieldController>();
            isInit = true;
        }



        public override System.Object Entity
        {
            get { return fieldController; }
        }

        public FieldController Field
        {
            get { return fieldController; }
        }
    }
}
