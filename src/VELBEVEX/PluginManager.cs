/*
 * Wraps Android platform calls through Unity's JNI bridge for clipboard, app version and locale,
 * and opens share URLs with the system handler.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace VELBEVEX
{
	/// <summary>ネイティブから情報を取りに行くクラス。</summary>
	public class PluginManager
	{
		public static void SetClipBoard(string text){
			var activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
			// The clipboard work is posted to the activity's UI thread, so it may run after this
			// method returns.
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
				var clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
				var clipData = new AndroidJavaClass("android.content.ClipData");
				var clip = clipData.CallStatic<AndroidJavaObject>("newPlainText", "simple text", text);
				clipboard.Call("setPrimaryClip", clip);
			}));
		}

		static AndroidJavaObject soundManager;//再生対象となる音データ

		public static string GetBundleVersion()
		{
			var version = "1.0.0";
			var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");  // context取得
			var packageManager = context.Call<AndroidJavaObject>("getPackageManager");  // PackageManager取得
			// Reads versionName from the package's PackageInfo; 0 requests no extra flags.
			var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), 0);  // getPackageInfo実行
			version = packageInfo.Get<string>("versionName");
			return version;
		}
	    
		public static void PostToTwitter(string text, string path)
		{
			// The text is URL-escaped into the query string and the intent URL is handed to
			// Application.OpenURL.
			string url = string.Format ("https://twitter.com/intent/tweet?text={0}", WWW.EscapeURL(text));
			Application.OpenURL(url);
		}

		public static void PostTextToLine(string text)
		{
			string url = string.Format ("http://line.me/R/msg/text/?{0}", WWW.EscapeURL(text));
			Application.OpenURL(url);
		}

		public static void PostImageToLine(string path)
		{
		}

		public static string GetLocale()
		{
			// The $ names the nested Java class Build.VERSION, whose SDK_INT gives the API level.
			AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
			int versionInt = version.GetStatic<int>("SDK_INT");

			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject configuration = context.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");

			// Configuration.getLocales exists from API level 24; earlier levels read the locale
			// field instead. Either way the first locale's country code is returned, which can be
			// empty.
			if (versionInt >= 24)
			{
				AndroidJavaObject locale = configuration.Call<AndroidJavaObject>("getLocales").Call<AndroidJavaObject>("get", 0);
				string language = locale.Call<string>("getCountry");
				return language;
			}
			else
			{
				AndroidJavaObject locale = configuration.Get<AndroidJavaObject>("locale");
				string language = locale.Call<string>("getCountry");
				return language;
			}
		}
	}
}
