/*
 * Holds a character's appearance (character id, costume id, and part names for face, hair, top,
 * bottom and three accessories) together with a flag set of allowed modules, and turns them into
 * build inputs. Part names are set directly, by fixed patterns in SetDefault, or from a loaded
 * costume set in SetCostume and SetCostumeAsync. GetPartName and GetResourcePath then map a part
 * id to a name and a resource path, using fixed fallbacks for the four main parts when their names
 * are empty. CreatePlan gives one shared ActorBuildWork to a core builder and to each module
 * builder that is enabled both here and by the caller.
 */
using System;
using System.Linq;
using ValdeNor.ActorSystem.Build;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem
{
	/// <summary>
	/// アクターコンテキスト
	/// </summary>
	[Serializable]
	public class ActorContext : IActorContext
	{
		/// <summary>
		/// Flags are combined with bitwise OR; All is int.MaxValue, so it contains every flag
		/// listed below.
		/// </summary>
		[Flags]
		public enum Module
		{
			None = 0,
			All = int.MaxValue,
			Spring = 1 << 0,
			HeadLook = 1 << 1,
			Facial = 1 << 2,
			LipSync = 1 << 3,
			IK = 1 << 5,
			Interact = 1 << 6,
			Dance = 1 << 7,
			Pose = 1 << 8,
		}

		public class Option
		{
			public bool enableHeadControll;
			public Vector3 lookTargetOffet;
		}

		public int charaID;		// キャラクター
		public int costumeID;	// 衣装

		public string face;			// 顔
		public string hair;			// 髪
		public string top;			// トップス
		public string bottom;		// ボトムス
		public string accessory0;	// アクセサリー0
		public string accessory1;	// アクセサリー1
		public string accessory2;	// アクセサリー2

		/// <summary>
		/// Modules this context allows; CreatePlan builds a module only if its bit is set here and
		/// not set in the caller's disable mask.
		/// </summary>
		public Module modules = Module.All;

		public ActorContext()
		{
			// Empty names make GetPartName fall back to the defaults for the main parts, and make
			// accessories yield no resource path.
			face = hair = top = bottom =
			accessory0 = accessory1 = accessory2 = string.Empty;
		}

		public ActorContext(ActorContext src)
		{
			CopyFrom(src);
		}

		public int CharaId { get { return charaID; } }

		/// <summary>
		/// コンテキストの複製
		/// </summary>
		public void CopyFrom(ActorContext src)
		{
			modules = src.modules;
			charaID = src.charaID;
			face = src.face;
			hair = src.hair;
			top = src.top;
			bottom = src.bottom;
			accessory0 = src.accessory0;
			accessory1 = src.accessory1;
			accessory2 = src.accessory2;
		}

		/// <summary>
		/// デフォルトのコンテキストをセット
		/// </summary>
		public void SetDefault(int charaId)
		{
			// Each name is a fixed pattern with the id zero-padded to two digits, so charaId 5
			// puts "05" after "ch"; accessories and costumeID are left unchanged.
			charaID		= charaId;
			face		= string.Format("ch{0:D2}h_st0001_f01", charaID);
			hair		= string.Format("ch{0:D2}h_st0001_h01", charaID);
			top			= string.Format("ch{0:D2}b_te0001_t01", charaID);
			bottom		= string.Format("ch{0:D2}b_te0001_b01", charaID);
		}

		/// <summary>
		/// 衣装フルセットのコンテキストをセット
		/// </summary>
		public void SetCostume(
			int charaId,
			int costumeId)
		{
			this.charaID = charaId;

			// Loads the character's costume set synchronously; First throws
			// InvalidOperationException when no entry has costumeId.
			var costumeSet = ActorCostumeSet.Load(charaId);
			var costume = costumeSet.container.First(cos => cos.id == costumeId);
			this.costumeID	= costumeId;
			this.face		= costume.face;
			this.hair		= costume.hair;
			this.top		= costume.top;
			this.bottom		= costume.bottom;
		}

		public IObservable<Unit> SetCostumeAsync(
			int charaId,
			int costumeId)
		{
			// The subject lets the caller wait for the asynchronous load; it emits one Unit and
			// completes only after the part names are assigned.
			var ret = new Subject<Unit>();

			// The ids are set at once, before the part names, so while the load runs the ids and
			// names can refer to different costumes.
			this.charaID = charaId;
			this.costumeID = costumeId;

			ActorCostumeSet.LoadAsync(charaId).Subscribe(costumeSet => {
				var costume = costumeSet.container.First(cos => cos.id == costumeId);
				this.face = costume.face;
				this.hair = costume.hair;
				this.top = costume.top;
				this.bottom = costume.bottom;
				ret.OnNext(Unit.Default);
				ret.OnCompleted();
			});

			return ret.AsObservable();
		}

		/// <summary>
		/// パーツのリソースパスを取得
		/// </summary>
		public string GetResourcePath(ActorPartID partID)
		{
			// An empty part name yields an empty path so callers can skip the part; an accessory0
			// of "x" gives "Actor/Parts/x".
			var FileName = GetPartName(partID);
			return string.IsNullOrEmpty(FileName)
				? string.Empty
				: string.Format("Actor/Parts/{0}", FileName);
		}

		/// <summary>
		/// パーツ名を取得
		/// </summary>
		public string GetPartName(ActorPartID partID)
		{
			switch (partID)
			{
				// Main parts never return empty: a null or empty field falls back to the fixed
				// name.
				case ActorPartID.Face: return PartName(face, "ch01h_st0001_f01");
				case ActorPartID.Hair: return PartName(hair, "ch01h_st0001_h01");
				case ActorPartID.Top: return PartName(top, "ch01b_te0001_t01");
				case ActorPartID.Bottom: return PartName(bottom, "ch01b_te0001_b01");
				// Accessories have no fallback, so an empty field leaves that slot without a part.
				case ActorPartID.Accessory0: return accessory0;
				case ActorPartID.Accessory1: return accessory1;
				case ActorPartID.Accessory2: return accessory2;
				default: return string.Empty;
			}
		}

		private static string PartName(string name, string defaultName)
		{
			return
				string.IsNullOrEmpty(name)
				? defaultName
				: name;
		}

		public string GetAccessory(int index)
		{
			// Indexes outside 0..2 give an empty string here, and SetAccessory ignores them.
			switch (index)
			{
				case 0: return accessory0;
				case 1: return accessory1;
				case 2: return accessory2;
				default: return string.Empty;
			}
		}

		public void SetAccessory(int index, string accessoryName)
		{
			switch (index)
			{
				case 0: accessory0 = accessoryName; break;
				case 1: accessory1 = accessoryName; break;
				case 2: accessory2 = accessoryName; break;
			}
		}

		/// <summary>
		/// プランを作る
		/// </summary>
		/// <param name="owner">ゲームオブジェクト</param>
		/// <param name="disable">除外したいモジュール</param>
		/// <param name="option">オプション</param>
		public ActorBuildPlan CreatePlan(
			GameObject owner,
			Module disable = Module.None,
			Option option = null)
		{
			// One work object is passed to every builder so they share the loaded skeleton,
			// renderers and parts.
			var work = new ActorBuildWork(owner, this);
			var plan = new ActorBuildPlan();
			plan.work = work;
			plan.option = option;

			// The core builder is added first and regardless of any flags.
			plan.modules.Add(new ActorCoreBuilder(work));
			if (IsEnabled(Module.Spring, disable))
			{
				plan.modules.Add(new ActorSpringBuilder(work));
			}
			if (IsEnabled(Module.HeadLook, disable))
			{
				plan.modules.Add(new ActorHeadLookBuilder(work));
			}
			if (IsEnabled(Module.Facial, disable))
			{
				var builder = new ActorFacialBuilder(work);
				// LipSync only takes effect through the facial builder; when Facial is disabled,
				// the LipSync flag is ignored.
				builder.lipSyncEnabled = IsEnabled(Module.LipSync, disable);
				plan.modules.Add(builder);
			}
			if (IsEnabled(Module.IK, disable))
			{
				plan.modules.Add(new ActorIKBuilder(work));
			}
			if (IsEnabled(Module.Interact, disable))
			{
				plan.modules.Add(new ActorInteractBuilder(work));
			}
			if (IsEnabled(Module.Dance, disable))
			{
				plan.modules.Add(new ActorDanceBuilder(work));
			}
			if (IsEnabled(Module.Pose, disable))
			{
				plan.modules.Add(new ActorPoseBuilder(work));
			}

			return plan;
		}

		private bool IsEnabled(Module target, Module disable)
		{
			// With modules All and disable Spring, Spring gives All & Spring & ~Spring = 0 and is
			// off, while HeadLook gives a nonzero value and stays on.
			return (modules & target & ~disable) != 0;
		}
	}
}
