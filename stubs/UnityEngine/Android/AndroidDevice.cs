// Part of the Unity engine stand-in: a plain stand-in of the Android device behind
// AndroidJavaClass/AndroidJavaObject. It answers the Java calls the game makes from its settings
// (package version, SDK level, locale country, used memory, the app's opened URL) and keeps the
// clipboard, so the host and tests can read and set them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public static string Clipboard { get; set; }
        public static int SdkInt { get; set; } = 30;
        public static string Country { get; set; } = Environment.GetEnvironmentVariable("GAME_LOCALE_COUNTRY") ?? "JP";
        public static long UsedMemoryKB { get; set; } = 512 * 1024;
        /// <summary>The URL the app was last opened with (a deep link), or null.</summary>
        public static string OpenedUrl { get; set; }

        internal static object Invoke(AndroidJavaObject target, string method, object[] args)
        {
            switch (target.ClassName + "." + method)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "android.app.Activity.runOnUiThread": ((AndroidJavaRunnable)args[0])(); return null;
                case "android.app.Activity.getApplicationContext": return new AndroidJavaObject("android.content.Context");
                case "android.app.Activity.getSystemService":
                case "android.content.Context.getSystemService": return new AndroidJavaObject("android.content.ClipboardManager");
                case "android.content.ClipData.newPlainText": return new AndroidJavaObject("android.content.ClipData", new Dictionary<string, object> { { "text", args[1] } });
                case "android.content.ClipboardManager.setPrimaryClip": Clipboard = (string)((AndroidJavaObject)args[0]).Fields["text"]; return null;
                case "android.content.Context.getPackageName": return Application.identifier;
                case "android.content.Context.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
                case "android.content.pm.PackageManager.getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo", new Dictionary<string, object> { { "versionName", Application.version } });
                case "android.content.Context.getResources": return new AndroidJavaObject("android.content.res.Resources");
                case "android.content.res.Resources.getConfiguration": return new AndroidJavaObject("android.content.res.Configuration", new Dictionary<string, object> { { "locale", new AndroidJavaObject("java.util.Locale") } });
                case "android.content.res.Configuration.getLocales": return new AndroidJavaObject("android.os.LocaleList");
                case "android.os.LocaleList.get": return new AndroidJavaObject("java.util.Locale");
                case "java.util.Locale.getCountry": return Country;
                case "android.os.Build$VERSION.SDK_INT": return SdkInt;
                case "com.solvarel.memorychecker.Main.getUsedMemorySize": return UsedMemoryKB;
                case "android.app.Activity.HasURL": return OpenedUrl != null;
                case "android.app.Activity.GetURL": return OpenedUrl;
                case "android.app.Activity.ResetURL": OpenedUrl = null; return null;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + target.ClassName + "." + method);
        }
    }
}
