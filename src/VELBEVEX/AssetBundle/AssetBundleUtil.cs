using System;
using System.IO;
using UnityEngine;
using VELBEVEX.Network;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// URLs of the resource server and of the platform's bundles. Below ResourceServerAddress
	/// (R, "http://127.0.0.1:port/resource/") the game asks for:
	/// R + "Android/Android", the manifest bundle (AssetLoaderBase.Initialize);
	/// R + "Android/" + bundle name, lower-cased (AssetLoader) or as the size list writes it with
	/// "?t=time" (DownloadManager), a bundle; R + "size//asset_list" and "size//tutorial_list"
	/// (the platform folder between the slashes is left empty outside the editor and the device
	/// builds) and R + "size/movie_size.txt", lists of "name size" lines; R + "movie/" + name, a
	/// movie; R + "Sound/soundlist.cpk" (the sound list, JSON) and R + path + ".cpk", the sound
	/// packages (SoundDownloader).
	/// </summary>
	public static class AssetBundleUtil
	{
		private const string ResourceFolder = "resource/";

		/// <summary>
		/// Root of the resource server, ending in '/': the "resource/" folder of the game server
		/// (NetworkManager.BaseApiUrl: GAME_SERVER_URL if set, else the NetworkConfig settings), as
		/// SoundDownloader also names it.
		/// </summary>
		public static string ResourceServerAddress
		{
			get { return NetworkManager.BaseApiUrl + ResourceFolder; }
		}

		/// <summary>Folder of the platform's bundles, also the name of its manifest bundle.</summary>
		public static string PlatformFolderForAssetBundles
		{
			get
			{
				switch (Application.platform)
				{
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				default:
					return "Android";
				}
			}
		}

		/// <summary>
		/// Where the platform's bundles are read from: the StreamingAssets folder for
		/// LoadType.StreamingAssets, else the resource server.
		/// </summary>
		public static string PlatformBaseUrl
		{
			get
			{
				if (AssetBundleConfig.LoadType == LoadType.StreamingAssets)
				{
					return new Uri(Path.Combine(Application.streamingAssetsPath, PlatformFolderForAssetBundles)).AbsoluteUri;
				}
				return ResourceServerAddress.UrlCombine(PlatformFolderForAssetBundles);
			}
		}

		/// <summary>
		/// Joins a URL and a relative path with one '/'; a trailing '/' of the path is kept.
		/// "http://h/resource/".UrlCombine("Android") gives "http://h/resource/Android".
		/// </summary>
		public static string UrlCombine(this string baseUrl, string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return baseUrl;
			}
			return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
		}
	}
}
