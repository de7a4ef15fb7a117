/*
 * Drives an actor's face. Setup builds a list of parts: one per blend-shape group in the context,
 * one pupil part whose targets are material properties, and an empty part for each missing part ID
 * other than Any. It also adds an ActorBlinkController. Presets then move parts to new target
 * states, either at once or through per-part interpolation, with mouth-only variants. Each frame,
 * the two eye units get eye-light updates and, while a pupil texture is set, pupil updates, each
 * throttled by an interval from the eye-light parameters. Setup or SetupAsync must run before the
 * other calls, since they create the part list and the blink controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public sealed class ActorFacialController : MonoBehaviour
    {
        /// <summary>
        /// Left and right eye units; they receive their materials in Setup and are driven by Update
        /// and PupilTexture.
        /// </summary>
        ActorFacialEyeUnit eyeR = new ActorFacialEyeUnit();
        ActorFacialEyeUnit eyeL = new ActorFacialEyeUnit();

        [SerializeField]
        ActorFacialPreset preset;
        [SerializeField]
        ActorBlinkController blink;

        [SerializeField]
        ActorEyeLightParam eyeLightParam;
        /// <summary>
        /// Seconds accumulated toward the next eye-light update; pupilTime does the same for pupil
        /// updates.
        /// </summary>
        float eyelightTime;

        Texture pupilTexture;
        float pupilTime;

        /// <summary>
        /// Order is blend-shape parts in context order, then the pupil part, then placeholders;
        /// integer indexing and packed target IDs depend on it.
        /// </summary>
        List<FacialPart> partList;

        IEnumerator interp;

        /// <summary>
        /// Set only by the int overloads of SetPreset and SetPresetMouth.
        /// </summary>
        int currPresetId;

        void Update()
        {
            float deltaTime = Time.deltaTime;

            UpdateEyeLight(deltaTime);

            // Pupil updates wait for a texture, so pupilTime does not advance while none is set.
            if (pupilTexture)
            {
                UpdatePupil(deltaTime);
            }
        }

        public void Setup (
            ActorFacialDB db,
            ActorFacialContext context
            , ActorFacialPreset preset
            , ActorEyeLightParam eyeLight
            , ActorRenderers renderers
            , Animator animator
            )
        {
            this.preset = preset;

            this.eyeL.Init(
                renderers.GetMaterialBySuffix(db.eyeMaterialSuffixL),
                context
            );
            this.eyeR.Init(
                renderers.GetMaterialBySuffix(db.eyeMaterialSuffixR),
                context
            );

            this.eyeLightParam = eyeLight;
            partList = GenerateParts(db, context, renderers, this);
            blink = this.gameObject.AddComponent<ActorBlinkController>();
            blink.Setup(context, this, animator);
        }

       /// <summary>
       /// Same steps as Setup except the blink controller is set up asynchronously; the returned
       /// observable, converted to Unit, lets the caller wait for it.
       /// </summary>
       public IObservable<UniRx.Unit> SetupAsync(
            ActorFacialDB db,
            ActorFacialContext context
            , ActorFacialPreset preset
            , ActorEyeLightParam eyeLight
            , ActorRenderers renderers
            , Animator animator
            )
        {
            this.preset = preset;

            this.eyeL.Init(
                renderers.GetMaterialBySuffix(db.eyeMaterialSuffixL),
                context
            );
            this.eyeR.Init(
                renderers.GetMaterialBySuffix(db.eyeMaterialSuffixR),
                context
            );

            eyeLightParam = eyeLight;
            partList = GenerateParts(db, context, renderers, this);
            blink = gameObject.AddComponent<ActorBlinkController>();
            return blink.SetupAsync(context, this, animator)
                .AsUnitObservable();
        }
        #region factory
        private static List<FacialPart> GenerateParts(
            ActorFacialDB db,
            ActorFacialContext context
            , ActorRenderers renderers
            , MonoBehaviour owner
            )
        {
            var partList = new List<FacialPart>();

            for (int i = 0; i < context.blendshapeParts.Length; ++i)
            {
                var part = GeneratePart(ref context.blendshapeParts[i], renderers, owner);
                partList.Add(part);
            }
            var pupilPart = GeneratePupilPart(db.pupilPartContext, renderers, owner);
            partList.Add(pupilPart);

            // Runs last so placeholders are added only for IDs that no real part already uses.
            GroupSafeCheck(partList, owner);

            return partList;
        }

        private static FacialPart GeneratePart(
            ref ActorFacialBlendShapeContext context
            , ActorRenderers renderers
            , MonoBehaviour owner
            )
        {
            var mesh = renderers.GetRenderer(context.name) as SkinnedMeshRenderer;

            // A renderer that is missing or is not a SkinnedMeshRenderer yields an empty part, so
            // the part ID still exists in the list.
            if (mesh == null)
            {
                Debug.LogErrorFormat("Renderer[{0}] not found.", context.name);
                return new FacialPart(owner, context.part, new FacialTarget[0]);
            }

            FacialTarget[] targets = new FacialTarget[context.shapes.Length];
            for (int i = 0, n = targets.Length; i < n; ++i)
            {
                targets[i] = new FacialBlendShapeTarget(
                    context.shapes[i].name,
                    context.part,
                    mesh,
                    context.shapes[i].shapeIndex
                );
            }
            return new FacialPart(owner, context.part, targets);
        }

        private static FacialPart GeneratePupilPart(
            PupilPartContext partContext
            , ActorRenderers renderers,
            MonoBehaviour owner
            )
        {
            var targets = new FacialTarget[partContext.targetContexts.Length];
            for (int i = 0, n = partContext.targetContexts.Length; i < n; ++i)
            {
                PupilPartContext.TargetContext targetContext = partContext.targetContexts[i];

                // Each target pairs a material found by name suffix with a shader property name
                // rather than a blend-shape index.
                var mat = renderers.GetMaterialBySuffix(targetContext.materialName);

                targets[i] = new FacialMaterialTarget(
                    targetContext.name,
                    FacialPartID.Pupil,
                    mat,
                    targetContext.propertyName
                );
            }
            return new FacialPart(owner, FacialPartID.Pupil, targets);
        }

        private static void GroupSafeCheck(
            List<FacialPart> partList
            , MonoBehaviour owner
            )
        {
            // If no blend-shape group uses Mouth, an empty Mouth part is appended, so the Find
            // calls in SetState, GetState and the mouth methods locate a part for every ID other
            // than Any.
            foreach (FacialPartID part in System.Enum.GetValues(typeof(FacialPartID)))
            {
                if (part == FacialPartID.Any)
                {
                    continue;
                }
                if (partList.FindIndex(i => { return i.PartId == part; }) < 0)
                {
                    partList.Add(new FacialPart(owner, part, new FacialBlendShapeTarget[0]));
                }
            }
        }
        #endregion // factory

        public ActorFacialPreset Preset { get { return preset; } }

        public ActorBlinkController Blink { get { return blink; } }


        public int GetCurrentPresetId()
        {
            return currPresetId;
        }

        /// <summary>
        /// Only the first Mouth part changes, and currPresetId is left as it was. An unknown
        /// preset ID logs a warning and changes nothing, as in SetPreset.
        /// </summary>
        public void ResetPreset (int presetId, float interpTime = 0.0f)
        {
            var p = preset[presetId];
            if (p == null)
            {
                Debug.LogWarningFormat("FacialMasterNot found. faceType:{0}", presetId);
                return;
            }
            for (int i = 0, n = partList.Count; i < n; ++i)
            {
                var a = partList[i];
                if (a.PartId == FacialPartID.Mouth)
                {
                    // Play receives interpTime even when it is zero, whereas SetPreset applies the
                    // state directly at zero.
                    a.SetTo(p.state[a.PartId].targets);
                    a.Play(interpTime);
                    break;
                }
            }
        }

        public void SetPreset(int presetId, float interpTime = 0.0f)
        {
            // Stored before the lookup, so an unknown ID still becomes the current one although
            // the face does not change.
            currPresetId = presetId;

            var p = preset[presetId];
            if (p == null)
            {
                Debug.LogWarningFormat("FacialMasterNot found. faceType:{0}", presetId);
                return;
            }

            SetPreset(p, interpTime, true);
        }

        public void SetPreset(
            ActorFacialPreset.Data presetData
            , float interpTime = 0.0f
            , bool setstate = true
            )
        {
            // Blink part and pupil texture are applied even when setstate is false; only the part
            // states depend on it.
            blink.BlinkPartId = presetData.blinkPartId;

            PupilTexture = presetData.pupilTexture;

            if (setstate)
            {

                // With a positive time every part, placeholders included, gets new targets and
                // starts playing; at zero or below, SetState applies the whole state at once.
                if (interpTime > 0.0f)
                {
                    for (int i = 0, n = partList.Count; i < n; ++i)
                    {
                        var a = partList[i];
                        a.SetTo(presetData.state[a.PartId].targets);
                        a.Play(interpTime);
                    }
                }
                else
                {
                    SetState(presetData.state);
                }
            }
        }

        public void SetPresetMouth(int presetId, float interpTime=0.0f)
        {
            currPresetId = presetId;

            var p = preset[presetId];
            if (p == null)
            {
                Debug.LogWarningFormat("FacialMasterNot found. faceType:{0}", presetId);
                return;
            }

            SetPresetMouth(p, interpTime, true);
        }

        public void SetPresetMouth(
            ActorFacialPreset.Data presetData
            , float interpTime=0.0f
            , bool setstate=true
            )
        {
            if (setstate)
            {
                if (interpTime > 0.0f)
                {
                    // With interpolation every Mouth part changes, while the immediate branch
                    // below uses Find and changes only the first; blink and pupil are never
                    // touched here.
                    for(int i=0, n = partList.Count; i < n; ++i)
                    {
                        var partItem = partList[i];
                        if (partItem.PartId == FacialPartID.Mouth)
                        {
                            partItem.SetTo(presetData.state[partItem.PartId].targets);
                            partItem.Play(interpTime);
                        }
                    }
                }
                else
                {
                    partList.Find(i => { return i.PartId == FacialPartID.Mouth; })
                        .SetState(presetData.state[FacialPartID.Mouth]);
                }
            }
        }

        public int GetMouthMaxWeightIndex ()
        {
            // This and ResetMouth act on the first Mouth part only, which GroupSafeCheck makes
            // sure exists.
            return partList.Find (x => x.PartId == FacialPartID.Mouth).GetMaxWeightIndex ();
        }

        public void ResetMouth()
        {
            partList.Find(x => x.PartId == FacialPartID.Mouth).ClearWeight();
        }

        public void SetState(FacialState state)
        {
            // Each ID other than Any goes to the first part with that ID; later parts sharing the
            // ID keep their state.
            foreach (FacialPartID partId in System.Enum.GetValues(typeof(FacialPartID)))
            {
                if (partId == FacialPartID.Any) { continue; }
                partList.Find(i => { return i.PartId == partId; })
                    .SetState(state[partId]);
            }
        }

        public void SetState(FacialState from, FacialState to)
        {
            foreach (FacialPartID partId in System.Enum.GetValues(typeof(FacialPartID)))
            {
                if (partId == FacialPartID.Any) { continue; }
                partList.Find(i => { return i.PartId == partId; })
                    .SetState(from[partId], to[partId]);
            }
        }

        public void UpdateWeights(float weight)
        {
            // Unlike SetState, this reaches every part, including later parts sharing an ID and
            // placeholders.
            for(int i=0, n = partList.Count; i < n; ++i)
            {
                partList[i].UpdateWeight(weight);
            }
        }

        public FacialState GetState()
        {
            FacialState state = new FacialState();
            // Builds a fresh state from the first part of each ID, mirroring SetState.
            foreach (FacialPartID partId in System.Enum.GetValues(typeof(FacialPartID)))
            {
                if (partId == FacialPartID.Any) { continue; }
                state[partId] = partList.Find(i => { return i.PartId == partId; })
                    .GetState();
            }

            return state;
        }

        public FacialPart this[int index] { get { return partList[index]; } }
        /// <summary>
        /// The first part with the ID, in list order.
        /// </summary>
        public FacialPart this[FacialPartID partId] { get { return partList.Find (i => i.PartId == partId); } }

        public int PartCount { get { return partList.Count; } }

        public IEnumerable<FacialPart> GetParts (FacialPartID partID)
        {
            for (int i = 0, n = partList.Count; i < n; ++i) {
                var part = partList [i];
                if (part.Is (partID)) {
                    yield return part;
                }
            }
        }
        /// <summary>
        /// Gets the weights for debugging only.
        /// </summary>
        /// <returns>The weights.</returns>
        /// <param name="partId">Part identifier.</param>
        public FacialTargetState[] GetWeights (FacialPartID partId = FacialPartID.Any)
        {
            // Two passes: the first counts non-zero target values to size the array exactly and
            // the second fills it, so both must use the same test. A matching part whose values
            // are 0, 0.5 and 1 contributes 2 entries; Mathf.Approximately also treats tiny values
            // as zero.
            int size = 0;
            for (int i = 0, n = partList.Count; i < n; ++i) {
                var part = partList [i];
                if (part.Is (partId)) {
                    for (int j = 0, m = part.Length; j < m; ++j) {
                        if (!Mathf.Approximately (part [j].to, 0.0f)) {
                            ++size;
                        }
                    }
                }
            }

            var weights = new FacialTargetState[size];
            int index = 0;
            for (int i = 0, n = partList.Count; i < n; ++i) {
                var part = partList [i];
                if (part.Is (partId)) {
                    for (int j = 0, m = part.Length; j < m; ++j) {
                        if (!Mathf.Approximately (part [j].to, 0.0f)) {
                            weights [index++] = new FacialTargetState () { name = part [j].name, weight = part [j].to };
                        }
                    }
                }
            }

            return weights;
        }

        /// <summary>
        /// don't use this for anything except setting weights on targets.
        /// </summary>
        /// <param name="targetName">Target name.</param>
        public int TargetNameToID(string targetName)
        {
            // Searches the first part containing the name, then packs that part's list index and
            // the target index: part 2, target 5 gives 2*256+5 = 517. Only the low 8 bits of the
            // target index are kept, so indexes past 255 wrap, and -1 means not found.
            int partIndex = partList.FindIndex(i => { return i.Contains(targetName); });
            if (partIndex >= 0)
            {
                int targetIndex = partList[partIndex].IndexOf(targetName);
                if (targetIndex >= 0)
                {
                    return (partIndex << 8) | (targetIndex & 0xFF);
                }
            }
            return -1;
        }

        public IEnumerable<FacialTarget> TargetAll
        {
            get
            {
                // Yields lazily, part by part in list order, matching the order used by integer
                // indexing.
                for (int iPart = 0, nParts = partList.Count; iPart < nParts; ++iPart)
                {
                    var part = partList[iPart];
					for (int iTarget = 0, nTarget = part.Length; iTarget < nTarget; ++iTarget)
					{
						yield return part[iTarget];
					}
                }
            }
        }

        public FacialTarget GetTarget(int targetId)
        {
            // Reverses TargetNameToID: 517 >> 8 is part 2 and 517 & 0xFF is target 5; any negative
            // ID gives null.
            return targetId < 0 ? null : partList[targetId >> 8][targetId & 0xFF];
        }

		// -------------------- 瞼ライト --------------------

		public Texture PupilTexture
		{
			get { return pupilTexture; }
			set
			{
				// Assigning the same texture does nothing; a texture is pushed to both eyes with
				// the current eye-light parameters, and null clears both.
				if (pupilTexture == value) { return; }
				pupilTexture = value;
				if (pupilTexture)
				{
					eyeL.SetPupilTexture(pupilTexture, eyeLightParam);
					eyeR.SetPupilTexture(pupilTexture, eyeLightParam);
				}
				else
				{
					eyeL.ClearPupilTexture();
					eyeR.ClearPupilTexture();
				}
			}
		}

        public Material GetEyeMaterial (int index)
        {
            // Index 0 selects the left eye and any other value the right.
            return (index == 0 ? eyeL : eyeR).Material;
        }

		void UpdateEyeLight (float deltaTime)
		{
			// An interval of zero or less updates every frame. Subtracting the interval keeps the
			// remainder: with 0.1 s and 0.03 s frames, the fourth frame reaches 0.12, updates and
			// carries 0.02. At most one update runs per frame, even after a long frame.
			if (eyeLightParam.interval > 0.0f)
			{
				eyelightTime += deltaTime;
				if (eyelightTime < eyeLightParam.interval) { return; }
				eyelightTime -= eyeLightParam.interval;
			}

            eyeR.UpdateEyeLight(eyeLightParam);
            eyeL.UpdateEyeLight(eyeLightParam);
		}

		void UpdatePupil(float deltaTime)
        {
			// Same throttling as UpdateEyeLight, using the pupil shake interval.
			if (eyeLightParam.pupilShakeInterval > 0.0f)
			{
				pupilTime += deltaTime;
				if (pupilTime < eyeLightParam.pupilShakeInterval) { return; }
				pupilTime -= eyeLightParam.pupilShakeInterval;
			}

            eyeR.UpdatePupil(eyeLightParam);
            eyeL.UpdatePupil(eyeLightParam);
        }
	}
}
