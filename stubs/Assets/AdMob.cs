// Plain stand-in of the AdMob Android plugin (an ad service): no ad is fetched or shown; the banner
// that would show is kept, printed and shown by the example's `look`.
using UnityEngine;

public enum AdMobAndroidAd { phone_320x50, tablet_300x250, tablet_468x60, tablet_728x90 }

public enum AdMobAdPlacement { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static class AdMobAndroid
{
    /// <summary>The banner showing, as "size at placement", or null.</summary>
    public static string banner;

    public static void init(string publisherId) { }

    public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        banner = type.ToString().Substring(type.ToString().IndexOf('_') + 1) + " at " + placement;
        Engine.Print("Banner shown: " + banner);
    }

    public static void destroyBanner()
    {
        if (banner != null)
            Engine.Print("Banner removed: " + banner);
        banner = null;
    }
}
