using System;
using System.Collections.Generic;
using System.Linq;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// One bundle in a loader's queue: its callbacks, the entries of its dependencies and, once
	/// loaded, the bundle. Every request for it (the first one and each Register) counts as a user;
	/// Release drops one user and frees the bundle, with its hold on the dependencies, when none is
	/// left. An entry ends (IsEnd) when it is released or has failed.
	/// </summary>
	public class CachedAssetBundleData
	{
		private CachedAssetBundleData[] dependencies;
		private Action<UnityEngine.AssetBundle> completedEvent;
		private Action<AssetBundleException> errorEvent;
		private int referenceCount = 1;
		private bool isError = false;

		public CachedAssetBundleData(string assetBundleName, CachedAssetBundleData[] dependencies, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) {
			this.AssetBundleName = assetBundleName;
			this.dependencies = dependencies ?? new CachedAssetBundleData[0];
			this.completedEvent = completedEvent;
			this.errorEvent = errorEvent;
			this.RetryHandlingEvent = retryHandlingEvent;
		}

		/// <summary>Lower-case name of the bundle (with its hash suffix when the manifest has one).</summary>
		public string AssetBundleName { get; private set; }

		/// <summary>The loaded bundle; null until LoadCompleted and after Release.</summary>
		public UnityEngine.AssetBundle AssetBundle { get; private set; }

		public RetryHandlingDelegate RetryHandlingEvent { get; private set; }

		/// <summary>Set by the loader when it starts fetching this bundle.</summary>
		public bool IsStartLoading { get; set; }

		public bool IsLoadCompleted { get; private set; }

		public bool IsReleased { get; private set; }

		public bool IsEnd { get { return this.IsReleased || this.isError; } }

		/// <summary>Download progress of this bundle alone, 0 to 1; set by the loader.</summary>
		public float Progress { get; set; }

		/// <summary>Mean progress of this bundle and its dependencies.</summary>
		public float TotalProgress {
			get {
				return (this.Progress + this.dependencies.Sum(d => d.Progress)) / (1 + this.dependencies.Length);
			}
		}

		/// <summary>
		/// Adds a user with its callbacks; a bundle already loaded answers at once.
		/// </summary>
		public void Register(Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			++this.referenceCount;
			if(this.IsLoadCompleted) {
				if(null != completedEvent) completedEvent(this.AssetBundle);
				return;
			}
			this.completedEvent += completedEvent;
			this.errorEvent += errorEvent;
		}

		public void LoadCompleted(UnityEngine.AssetBundle bundle) {
			this.AssetBundle = bundle;
			this.IsLoadCompleted = true;
			this.Progress = 1f;

			var e = this.completedEvent;
			this.completedEvent = null;
			this.errorEvent = null;
			if(null != e) e(bundle);
		}

		/// <summary>
		/// Ends the entry with the error and tells its users. An entry that has already ended or
		/// answered throws InvalidOperationException.
		/// </summary>
		public void Error(AssetBundleException exception) {
			if(this.IsEnd || this.IsLoadCompleted) {
				throw new InvalidOperationException(string.Format("{0} has already been answered", this.AssetBundleName));
			}
			this.isError = true;

			var e = this.errorEvent;
			this.completedEvent = null;
			this.errorEvent = null;
			if(null != e) e(exception);
		}

		/// <summary>Releases the entry whatever its number of users (the loader's own Release).</summary>
		public IEnumerable<CachedAssetBundleData> Release(bool unloadFlag) {
			return this.Release(unloadFlag, true);
		}

		/// <summary>
		/// Drops one user, or all with isForceRelease. With none left the bundle is unloaded
		/// (unloadFlag: its loaded assets too) and the dependencies each lose this user. Returns the
		/// entries released by this call, this one first.
		/// </summary>
		public IEnumerable<CachedAssetBundleData> Release(bool unloadFlag, bool isForceRelease) {
			var released = new List<CachedAssetBundleData>();
			if(this.IsReleased) {
				return released;
			}

			this.referenceCount = isForceRelease ? 0 : this.referenceCount - 1;
			if(0 < this.referenceCount) {
				return released;
			}

			this.IsReleased = true;
			if(null != this.AssetBundle) {
				this.AssetBundle.Unload(unloadFlag);
				this.AssetBundle = null;
			}
			this.completedEvent = null;
			this.errorEvent = null;
			released.Add(this);

			foreach(var dependency in this.dependencies) {
				released.AddRange(dependency.Release(unloadFlag, false));
			}
			return released;
		}
	}
}
