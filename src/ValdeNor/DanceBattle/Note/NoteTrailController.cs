/*
 * Draws the trail between a hold note's head and tail as a four-corner quad mesh stretched along a
 * lane. Init builds the mesh once and subscribes a LateUpdate step that moves the quad's corners
 * by each note's distance from the lane start. SetHeadNote rotates, places and shows the object
 * for its lane, and SetTailNote later attaches the tail presenter. Head and tail IDs live in
 * reactive properties, and once both are back at -1 a combined stream calls Reset, which flattens
 * the mesh, hides the object and clears IsBusy. Nothing is built or shown while
 * DanceBattleMain.ShowUI is false.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace ValdeNor.DanceBattle.Note
{
    /// <summary>
    /// NOTE軌跡（尻尾）を管理する
    /// </summary>
    public class NoteTrailController : MonoBehaviour
    {
        [SerializeField]
        protected MeshRenderer meshRenderer;
        [SerializeField]
        protected MeshFilter meshFilter;
        [SerializeField]
        protected Vector3[] startVertices;
        [SerializeField]
        protected Vector3[] endVertices;
        [SerializeField]
        protected Vector3[] currentVertices;

        private NotePresenter headNote;
        private NotePresenter tailNote;

        private Mesh mesh;
        private Vector3[] startPositions;
        private Vector3[] endPositions;

        /// <summary>
        /// -1 means no head; because both IDs start at -1, the combined stream in Init calls Reset
        /// as soon as it subscribes.
        /// </summary>
        private UniRx.IntReactiveProperty headNoteIDRP = new UniRx.IntReactiveProperty(-1);
        private int HeadNoteID { get { return headNoteIDRP.Value; } }

        private UniRx.IntReactiveProperty tailNoteIDRP = new UniRx.IntReactiveProperty(-1);
        public int TailNoteID { get { return tailNoteIDRP.Value; } }

        private Vector3 startPosition;
        private Vector3 endPosition;
        private float lineLength;
        private float prevTime;

        /// <summary>
        /// Set true by SetHeadNote and false only by Reset, or by outside code through the public
        /// setter.
        /// </summary>
        public bool IsBusy { get; set; }

        public NoteLaneType NoteLaneType { get; private set; }

        //////////////////////////////////////////////////////////////////////////
        // 表示制御
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// チュートリアル用にリセットする
        /// </summary>
        public void ResetForTutorial()
        {
            prevTime = 0;
            // Reset hides the trail and clears IsBusy; zeroing prevTime lets the LateUpdate filter
            // pass again when ElapsedTime restarts from a lower value.
            Reset();
        }

        /// <summary>
        /// メッシュを初期化する
        /// </summary>
        public void Init(Vector3[] startPositions, Vector3[] endPositions)
        {
            // With the UI off, no mesh or subscriptions are created.
            if (!DanceBattleMain.ShowUI) { return; }

            this.startPositions = startPositions;
            this.endPositions = endPositions;

            // The prefab held the four corners of the trail quad; blank where none were set.
            if (startVertices.Length == 0) startVertices = endVertices = new Vector3[4];
            CreateMesh();
            gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            prevTime = 0;

            // Runs once per frame while a head or tail ID is set and game time has moved past the
            // last processed time, so a paused or repeated time skips the vertex update.
            this.LateUpdateAsObservable()
                .Where(_ => (HeadNoteID != -1 || TailNoteID != -1) && DanceBattleUtility.DanceBattle.ElapsedTime > prevTime)
                .Subscribe(_ =>
                {
                    if (DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing)
                    {
                        // Setting both IDs to -1 drives the combined stream to Reset, hiding the
                        // trail while the killer trick runs.
                        ReleaseTrail();
                        return;
                    }

                    if (HeadNoteID != -1)
                    {
                        if (headNote != null)
                        {
                            // A fading note stops steering the trail; with its presenter cleared,
                            // its two corners keep their last positions.
                            if (headNote.IsEndFading) { ReleaseHead(); }
                        }
                    }
                    if (TailNoteID != -1)
                    {
                        if (tailNote != null)
                        {
                            if (tailNote.IsEndFading) { ReleaseTail(); }
                        }
                    }

                    float rate = 0;

                    // 頂点座標のアップデート
                    if (headNote != null)
                    {
                        if (!headNote.IsEndFading)
                        {
                            // Example: lane start (0,0,0), end (0,10,0) and head at (0,4,0) give
                            // rate 0.4, so corners 1 and 3 become 0.4 times the edge vectors
                            // endVertices[1]-endVertices[2] and endVertices[3]-endVertices[0].
                            rate = CalcratePositionRate(headNote.DisplayObject.Position);
                            currentVertices[1] = (endVertices[1] - endVertices[2]) * rate;
                            currentVertices[3] = (endVertices[3] - endVertices[0]) * rate;
                        }
                    }

                    if (tailNote != null)
                    {
                        if (!tailNote.IsEndFading)
                        {
                            rate = CalcratePositionRate(tailNote.DisplayObject.Position);
                            // The tail moves the opposite corners 2 and 0 along the same edge
                            // vectors, so the quad spans from the tail's rate to the head's.
                            currentVertices[2] = (endVertices[1] - endVertices[2]) * rate;
                            currentVertices[0] = (endVertices[3] - endVertices[0]) * rate;
                        }
                    }

                    // If the x span between corners 0 and 2 is narrower than the full quad's, both
                    // take the endVertices x values, keeping the trail at least that wide.
                    if (Mathf.Abs(currentVertices[0].x - currentVertices[2].x) < Mathf.Abs(endVertices[0].x - endVertices[2].x))
                    {
                        currentVertices[0].x = endVertices[0].x;
                        currentVertices[2].x = endVertices[2].x;
                    }

                    // Assigning the array pushes the new corners to the mesh; normals and bounds
                    // are not recalculated per frame.
                    mesh.vertices = currentVertices;

                    prevTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                })
                .AddTo(gameObject);

            // 表示制御
            headNoteIDRP.CombineLatest(tailNoteIDRP, (int h, int t) => { return (-1 > h + t); })
                .Where(f => f).Subscribe(_ => Reset());
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        private void Reset()
        {
            gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // Clones keep writes to currentVertices from changing startVertices, which every Reset
            // restores.
            mesh.vertices = (Vector3[])startVertices.Clone();
            mesh.RecalculateNormals();
            meshFilter.mesh = mesh;
            mesh.RecalculateBounds();

            headNote = null;
            tailNote = null;

            currentVertices = (Vector3[])startVertices.Clone();
            // Stays hidden until SetHeadNote calls Show.
            gameObject.SetActive(false);

            IsBusy = false;
        }

        /// <summary>
        /// ヘッド設定
        /// </summary>
        /// <param name="note"></param>
        public void SetHeadNote(NotePresenter note)
        {
            if (!DanceBattleMain.ShowUI) { return; }
            // Stays true until Reset, which only runs once both IDs are back at -1.
            IsBusy = true;

            headNote = note;
            headNoteIDRP.Value = note.NoteData.ID;
            NoteLaneType = note.NoteLaneType;

            // レーンによる回転
            switch (NoteLaneType)
            {
                case NoteLaneType.Left: gameObject.transform.localRotation = Quaternion.Euler(0, 0, -55); break;
                case NoteLaneType.LeftCenter: gameObject.transform.localRotation = Quaternion.Euler(0, 0, -30); break;
                case NoteLaneType.Right: gameObject.transform.localRotation = Quaternion.Euler(0, 0, 55); break;
                case NoteLaneType.RightCenter: gameObject.transform.localRotation = Quaternion.Euler(0, 0, 30); break;
                // Any other lane type returns here, leaving the head ID set but the trail
                // unpositioned, without a tail ID and hidden.
                default: return;
            }

            // Lane enum values index the arrays given to Init, so those arrays need an entry for
            // each lane used.
            startPosition = startPositions[(int)NoteLaneType];
            endPosition = endPositions[(int)NoteLaneType];

            gameObject.transform.localPosition = startPosition;
            // Denominator for CalcratePositionRate; equal start and end positions make it zero.
            lineLength = Vector3.Distance(startPosition, endPosition);

            // Records the tail ID from the head's data before the tail presenter exists; tailNote
            // stays null until SetTailNote.
            SetTailNoteID(note.NoteData.TailNoteID);
            Show();
        }

        /// <summary>
        /// テール設定
        /// </summary>
        /// <param name="note"></param>
        public void SetTailNote(NotePresenter note)
        {
            if (!DanceBattleMain.ShowUI) { return; }

            tailNote = note;
            SetTailNoteID(tailNote.NoteData.ID);
        }

        /// <summary>
        /// テールNOTEのIDを設定する
        /// </summary>
        public void SetTailNoteID(int tailNoteID)
        {
            if (!DanceBattleMain.ShowUI) { return; }
            tailNoteIDRP.Value = tailNoteID;
        }

        private float CalcratePositionRate(Vector3 currentPos)
        {
            // Straight-line distance, so the rate is never negative and exceeds 1 once the note
            // passes the end position.
            return (Vector3.Distance(startPosition, currentPos) / this.lineLength);
        }

        //////////////////////////////////////////////////////////////////////////
        // 汎用
        //////////////////////////////////////////////////////////////////////////

        public void Show()
        {
            if (!DanceBattleMain.ShowUI) { return; }
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// NOTEの軌跡情報をリリースする
        /// </summary>
        public void ReleaseTrail()
        {
            ReleaseHead();
            ReleaseTail();
        }

        /// <summary>
        /// ヘッドの情報をリリースする
        /// </summary>
        private void ReleaseHead()
        {
            headNote = null;
            // Setting -1 publishes to the combined stream: with the tail also at -1 the sum -2 is
            // below -1 and Reset runs, while a tail of 0 gives -1 and does not.
            headNoteIDRP.Value = -1;
        }

        /// <summary>
        /// テールの情報をリリースする
        /// </summary>
        private void ReleaseTail()
        {
            tailNote = null;
            tailNoteIDRP.Value = -1;
        }

        //////////////////////////////////////////////////////////////////////////
        // メッシュ
        //////////////////////////////////////////////////////////////////////////
        private void CreateMesh()
        {
            // 多重初期化不可
            if (mesh != null) { return; }

            mesh = new Mesh { name = "SimplePlane" };

            // The two triangles share the edge between corners 0 and 1, which is the quad's
            // diagonal.
            int[] tris = new[]
            {
                0, 1, 2,    // 三角形1
                3, 1, 0     // 三角形2
            };

            Vector2[] uv = new[]
            {
                new Vector2(1, 1),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 0)
            };

            mesh.vertices = (Vector3[])startVertices.Clone();
            mesh.triangles = tris;
            mesh.uv = uv;

            mesh.RecalculateNormals();
            meshFilter.mesh = mesh;
            mesh.RecalculateBounds();
            // Reading material gives this renderer its own material instance, so the
            // half-transparent white tint affects only this trail.
            meshRenderer.material.color = new Color(1, 1, 1, 0.5f);

            currentVertices = (Vector3[])startVertices.Clone();
        }

        //////////////////////////////////////////////////////////////////////////
        // Monobehaviour系
        //////////////////////////////////////////////////////////////////////////
        private void OnDestroy()
        {
            // DisposeOnDestroy
            this.headNoteIDRP.Dispose();
            // Disposing completes each property's stream before the reference is dropped.
            this.headNoteIDRP = null;

            // DisposeOnDestroy
            this.tailNoteIDRP.Dispose();
            this.tailNoteIDRP = null;
        }
    }
}
