// Stand-in for Applilink's UnityApplilink (the Applilink ad SDK is not available here): the settings
// are kept, and no ad is ever delivered, so no listener callback is raised.
using UnityEngine;

public static class UnityApplilink
{
    /// <summary>An ad space of the SDK, known by its name.</summary>
    public abstract class Ad
    {
        public string Name { get; internal set; }
    }

    /// <summary>The recommendation (other apps) ad space.</summary>
    public class Recommend : Ad
    {
    }

    public static string AppliId { get; set; }

    public static UnityApplilinkPlugin.Env Env { get; set; }

    public static int Verbose { get; set; }

    /// <summary>The user id last given to the SDK.</summary>
    public static string UserId { get; private set; }

    /// <summary>The ad last asked to open; null when none.</summary>
    public static Ad LastOpened { get; private set; }

    public static void SetUserId(string userId)
    {
        UserId = userId;
    }

    public static T GetAd<T>(string name) where T : Ad, new()
    {
        return new T { Name = name };
    }

    public static void Open(Ad ad)
    {
        LastOpened = ad;
        Debug.Log("Applilink: open " + (ad == null ? "(none)" : ad.Name));
    }
}
