/*
 * Builds an actor's base body under the owner object. It loads the skeleton context and creates
 * the skeleton and renderer collection, then loads each part's data and attaches its bones and
 * mesh renderers, and finally loads shading parameters and creates a shading controller. Build
 * does this synchronously through Resources; yBuildAsync does it through AssetLoader observables
 * chained so that the skeleton, then all parts, then shading complete in that order. The order is
 * required because part meshes need work.skeleton and work.renderers, and shading needs the
 * renderers and the face part stored in work. OnPostbuild rebinds the skeleton's animator
 * afterwards.
 */
using System;
using System.Collections;
using System.Linq;
using VELBEVEX.AssetBundle;
using ValdeNor.ActorSystem.ShadingModule;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.Build
{
	/// <summary>
	/// コアの構築
	/// </summary>
	public class ActorCoreBuilder : ActorModuleBuilder
	{
		public ActorCoreBuilder(ActorBuildWork work) : base(work) { }

		public override void Build(ActorContext.Option option = null)
		{
			// The skeleton must load first: LoadPart and BuildMesh read work.skeleton and
			// work.renderers, which OnSkeletonContextLoaded creates.
			Load<ActorSkeletonContext>(
				ActorSkeletonContext.GetResourcesPath(work.context.CharaId),
				res => OnSkeletonContextLoaded(res)
			);

			LoadPart(ActorPartID.Face);
			LoadPart(ActorPartID.Hair);
			LoadPart(ActorPartID.Top);
			LoadPart(ActorPartID.Bottom);
			LoadPart(ActorPartID.Accessory0);
			LoadPart(ActorPartID.Accessory1);
			LoadPart(ActorPartID.Accessory2);

			// Shading comes last because the controller takes the renderers gathered from all
			// parts and reads the face part.
			Load<ActorShadingParam>(
				ActorShadingParam.MakePath(work.context.CharaId),
				res => OnShadingContextLoaded(res)
			);
		}

		/// <summary>
		/// 読み込み処理
		/// </summary>
		void Load<T>(string resourcesPath, Action<T> callback) where T : UnityEngine.Object
		{
			// An empty path skips the callback entirely; a path that does not resolve still
			// invokes it, with the null that Resources.Load returns.
			if (string.IsNullOrEmpty(resourcesPath))
				return;

			var asset = Resources.Load<T>(resourcesPath);
			callback(asset);
		}

		public override IEnumerator yBuildAsync(ActorContext.Option option = null)
		{
			var loadSkel = AssetLoader.LoadAsObservable<ActorSkeletonContext>(
					ActorSkeletonContext.GetResourcesPath(work.context.CharaId), true, null)
				.Do(res =>
					{
						OnSkeletonContextLoaded(res);
					}, () =>
					{
					}
				);

			var loadFace = LoadPartAsObservable(ActorPartID.Face);
			var loadHair = LoadPartAsObservable(ActorPartID.Hair);
			var loadTop = LoadPartAsObservable(ActorPartID.Top);
			var loadBottom = LoadPartAsObservable(ActorPartID.Bottom);
			var loadAccessory0 = LoadPartAsObservable(ActorPartID.Accessory0);
			var loadAccessory1 = LoadPartAsObservable(ActorPartID.Accessory1);
			var loadAccessory2 = LoadPartAsObservable(ActorPartID.Accessory2);

			// Parts with an empty resource path produce null observables, which are dropped here
			// so WhenAll waits only on real loads.
			var loadParts =
				CheckNull(
					loadFace,
					loadHair,
					loadTop,
					loadBottom,
					loadAccessory0,
					loadAccessory1,
					loadAccessory2
				);

			IObservable<ActorPartsData[]> onPartReady =
				Observable.WhenAll(loadParts)
				.Do(_ =>
				{
				});

			var loadShading = AssetLoader.LoadAsObservable<ActorShadingParam>(
					ActorShadingParam.MakePath(work.context.CharaId), true, null)
				.Do(res =>
					{
						OnShadingContextLoaded(res);
					}
				);

			// ContinueWith starts each stage only after the previous one emits, giving the
			// skeleton, parts, shading order; ToYieldInstruction lets a coroutine wait for the
			// whole chain.
			return
				loadSkel.ContinueWith(onPartReady)
				.ContinueWith(loadShading)
				.Do(_ =>
				{
				})
				.ToYieldInstruction();
		}

		IObservable<ActorPartsData>[] CheckNull(params IObservable<ActorPartsData>[] observables)
		{
			return observables
				.Where(item =>
					item != null
				).ToArray()
			;
		}

		IEnumerator LoadAsync<T>(string resourcesPath, Action<T> callback) where T : UnityEngine.Object
		{
			// Yields until the ResourceRequest finishes, then passes the asset cast to T, which is
			// null if the asset is absent or of another type.
			var request = Resources.LoadAsync<T>(resourcesPath);
			yield return request;
			callback(request.asset as T);
		}

		public override void OnPostbuild()
		{
			base.OnPostbuild();
			// Rebind makes the Animator re-resolve its bindings against the bones and renderers
			// added during the build.
			work.skeleton.Animator.Rebind();
		}

		void OnSkeletonContextLoaded(ActorSkeletonContext context)
		{
			// Renderers are collected from the newly created skeleton object; BuildMesh later
			// appends to this collection.
			work.skeleton = ActorSkeleton.Create(work.owner.transform, context);
			work.renderers = ActorRenderers.Create(work.skeleton.gameObject);
		}

		void LoadPart(ActorPartID partId)
		{
			// Uses the context's path rules, so main parts fall back to default names and empty
			// accessories are skipped.
			var path = work.context.GetResourcePath(partId);
			if (string.IsNullOrEmpty(path))
				return;
			var partsData = Resources.Load<ActorPartsData>(path);
			OnPartDataLoaded(partId, partsData);
		}

		IEnumerator LoadPartAsync(ActorPartID partId)
		{
			var path = work.context.GetResourcePath(partId);
			if (string.IsNullOrEmpty(path))
				yield break;

			AssetLoader.LoadAsObservable<ActorPartsData>(path, true, null)
			.Subscribe(x =>
			{
				OnPartDataLoaded(partId, x);
			});
		}

		IObservable<ActorPartsData> LoadPartAsObservable(ActorPartID partId)
		{
			var path = work.context.GetResourcePath(partId);
			// Null marks a slot with no part; CheckNull removes it before WhenAll.
			if (string.IsNullOrEmpty(path))
				return null;
			return
				AssetLoader.LoadAsObservable<ActorPartsData>(path, true, null)
				.Do(x =>
				{
					OnPartDataLoaded(partId, x);
				}, () =>
				{
				});
		}


		void OnPartDataLoaded(ActorPartID partId, ActorPartsData data)
		{
			// A missing asset for a main part is replaced by a fixed default; accessories have no
			// default and return without being registered.
			if (data == null)
			{
				// NOTE: マニュアルセットされている場合はデフォルトパーツで置き換え
				data = LoadDefaultPart(partId);
				if (data == null)
					return;
				Debug.LogFormat("Part[{0}] use default", partId);
			}

			// The part is stored in work before its meshes are built, so later steps such as
			// shading can read it by id.
			work[partId] = data;
			BuildMesh(data);
		}

		static ActorPartsData LoadDefaultPart(ActorPartID partId)
		{
			switch (partId)
			{
				case ActorPartID.Face: return Resources.Load<ActorPartsData>("Actor/Parts/ch01h_st0001_f01");
				case ActorPartID.Hair: return Resources.Load<ActorPartsData>("Actor/Parts/ch01h_st0001_h01");
				case ActorPartID.Top: return Resources.Load<ActorPartsData>("Actor/Parts/ch01b_na0001_t01");
				case ActorPartID.Bottom: return Resources.Load<ActorPartsData>("Actor/Parts/ch01b_na0001_b01");
			}
			return null;
		}

		void BuildMesh(ActorPartsData partsData)
		{
			var meshContext = partsData.meshContext;
			if (meshContext == null)
			{
				Debug.LogErrorFormat("Parts[{0}] no mesh", partsData.name);
				return;
			}

			// Bones must be added before the renderers, because both renderer kinds look up bones
			// by name on the skeleton.
			work.skeleton.AddBone(meshContext.boneContext);

			// スキンメッシュセット
			for (var i = 0; i < meshContext.skinnedMeshContext.Length; i++)
			{
				var renderer = AddSkinnedMeshRenderer(meshContext.skinnedMeshContext, i);
				// Overrides the updateWhenOffscreen value copied from the context, turning it on
				// for every skinned part.
				if (renderer)    renderer.updateWhenOffscreen = true;
				work.renderers.Add(renderer);
			}

			for (var i = 0; i < meshContext.meshContexts.Length; i++)
			{
				var renderer = AddMeshRenderer(meshContext.meshContexts, i);
				work.renderers.Add(renderer);
			}
		}

		SkinnedMeshRenderer AddSkinnedMeshRenderer(ActorMeshContext.SkinnedMeshContext[] contexts, int index)
		{
			var item = contexts[index];
			var owner = new GameObject(item.name);
			// Each skinned mesh gets its own child object under the skin root on the owner's
			// layer, so layer-based culling treats it like the owner.
			owner.transform.SetParent(work.skeleton.SkinRoot);
			owner.layer = work.owner.layer;
			var renderer = owner.AddComponent<SkinnedMeshRenderer>();
			renderer.rootBone = work.skeleton[item.rootBoneName];
			renderer.bones = work.skeleton[item.boneNames];
			renderer.localBounds = item.localBounds;
			renderer.quality = item.quality;
			renderer.sharedMesh = item.sharedMesh;
			renderer.skinnedMotionVectors = item.skinnedMotionVectors;
			renderer.updateWhenOffscreen = item.updateWhenOffscreen;
			renderer.sharedMaterials = item.sharedMaterials;
			return renderer;
		}

		MeshRenderer AddMeshRenderer(ActorMeshContext.MeshContext[] contexts, int index)
		{
			var item = contexts[index];
			// Static meshes are attached to the existing bone transform of the same name rather
			// than to a new object, so they follow that bone.
			var parent = work.skeleton[item.name];
			var filter = parent.gameObject.AddComponent<MeshFilter>();
			filter.sharedMesh = item.sharedMesh;
			var renderer = parent.gameObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterials = item.sharedMaterials;
			return renderer;
		}

		void OnShadingContextLoaded(ActorShadingParam param)
		{
			// The common shading data loads asynchronously, so the controller is created only when
			// it arrives, which can be after this method returns.
			ActorShadingCommonParam.LoadAsObservable().Subscribe(data =>
				{
					var ctrl = ActorShadingController.Create(work.skeleton.gameObject, data, param, work.skeleton, work.renderers);
					var faceData = work[ActorPartID.Face];
					// The cheek material is set only when the face part names one.
					if (!string.IsNullOrEmpty(faceData.cheekMaterialName))
					{
						ctrl.SetCheekMaterialName(faceData.cheekMaterialName);
					}
				});
		}
	}
}
