/*
 * Keeps one persistent AdMob banner controller alive across scene loads and shows a top-centred
 * banner only while level 0 is loaded and the upgrade has not been bought. Awake picks the first
 * instance through a static flag, and later copies destroy themselves. The purchase state is read
 * once from DataStorage, and UserPurchasedUpgrade updates it. Start, OnLevelWasLoaded,
 * OnApplicationFocus and UserPurchasedUpgrade all route through ShowAds and DestroyAds, which keep
 * m_adsShowing in step with the banner.
 */
using System;
using UnityEngine;

[Serializable]
public class AdManager : MonoBehaviour
{
    [NonSerialized]
    private static string ANDROID_PUBLISHER_ID = "YOUR_ANDROID_PUBLISHER_ID";
    [NonSerialized]
    private static string IPHONE_PUBLISHER_ID = "YOUR_IPHONE_PUBLISHER_ID";
    [NonSerialized]
    private static string IPAD_PUBLISHER_ID = "YOUR_IPAD_PUBLISHER_ID";
    public Transform m_androidAdManagerPrefab;
    private Transform m_androidAdManager; // = null
    private bool m_userPurchasedUpgrade; // = false
    private bool m_adsShowing; // = false
    [NonSerialized]
    private static bool s_firstInstanceCreated; // = false
    /// <summary>
    /// Only the surviving instance reacts to level loads; duplicates return early.
    /// </summary>
    private bool m_isFirstInstance; // = false
    
    public virtual void Awake()
    {
        if (s_firstInstanceCreated)
        {
            Destroy(this.gameObject);
        }
        else
        {
            s_firstInstanceCreated = true;
            m_isFirstInstance = true;
            DontDestroyOnLoad(this);
            // Read once here; after this, only UserPurchasedUpgrade changes it.
            m_userPurchasedUpgrade = DataStorage.AreAllPuzzlesUnlocked();
            m_adsShowing = false;
        }
    }
    
    public virtual void Start()
    {
        if (!m_userPurchasedUpgrade)
        {
            ShowAds();
        }
    }
    
    public virtual void OnLevelWasLoaded(int levelIndex)
    {
        if (!m_isFirstInstance)
        {
            return;
        }
        if (levelIndex == 0)
        {
            if (!m_userPurchasedUpgrade)
            {
                ShowAds();
            }
        }
        else
        {
            // Any level other than 0 removes a banner that is showing.
            if (m_adsShowing)
            {
                DestroyAds();
            }
        }
    }
    
    public virtual void OnApplicationFocus(bool focus)
    {
        // Removes a banner left up once the upgrade is recorded, on regaining focus.
        if (focus && m_adsShowing && m_userPurchasedUpgrade)
        {
            DestroyAds();
        }
    }
    
    public virtual void UserPurchasedUpgrade()
    {
        m_userPurchasedUpgrade = true;
        if (m_adsShowing)
        {
            DestroyAds();
        }
    }
    
    /// <summary>
    /// The first call creates the one copy of the prefab, as a child of this object.
    /// </summary>
    public virtual void ShowAds()
    {
        m_adsShowing = true;
        if (m_androidAdManager == null)
        {
            m_androidAdManager = (Transform) Instantiate(m_androidAdManagerPrefab, Vector3.zero, Quaternion.identity);
            m_androidAdManager.parent = this.transform;
        }
        AdMobAndroid.init(ANDROID_PUBLISHER_ID);
        // Tablets whose screen is 468 pixels wide or more get a wider banner, for example 600
        // gives 468x60 and 800 gives 728x90; phones and narrower tablets keep 320x50.
        var adSize = AdMobAndroidAd.phone_320x50;
        if (DisplayMetrics.IsTablet && Screen.width >= 468)
        {
            adSize = Screen.width < 728 ? AdMobAndroidAd.tablet_468x60 : AdMobAndroidAd.tablet_728x90;
        }
        else
        {
            adSize = AdMobAndroidAd.phone_320x50;
        }
        AdMobAndroid.createBanner(adSize, AdMobAdPlacement.TopCenter);
    }
    
    public virtual void DestroyAds()
    {
        m_adsShowing = false;
        AdMobAndroid.destroyBanner();
    }
    
    public virtual void Main()
    {
    }
}
