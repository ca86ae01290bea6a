using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single instance reachable through Instance; Awake registers only the first copy, and OnDestroy
/// clears it only when that copy goes away.
/// </summary>
public class AppsFlyerInit : MonoBehaviour
{
    public static AppsFlyerInit Instance { get; private set; }

    // Use this for initialization
    void Start()
    {
        Application.runInBackground = true;
        Screen.orientation = ScreenOrientation.Portrait;
        /* AppsFlyer requires calls to at least 3 of the AppsFlyer APIs
         *  setIsDebug(bool) - optional, true for debugging, false for live app (default: false). When true, results will be printed to console.
         *  setAppID(string) - required for iOS apps only. Set the Apple App ID for app. Should be a numeric value only, like "3236998800"
         *  setCurrencyCode(string) - optional, expect for string, e.g. "USD", "JPY", ATC.
         *  init(string) - Kick off the sending of "InApp" and "InDevice" events to AppsFlyer. should only be called once in the app lifecycle from the primary Activity.
         *  trackAppLaunch() - required for any platform you are not sure if it will work on (e.g. windows, webplayer, linux and so on). It does not hurt to call it from any platform.
         */
        AppsFlyer.setIsDebug(true);
        AppsFlyer.setCurrencyCode("USD");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
    }

    /// <summary>
    /// Sets the customer user id before the event so the login is tied to this player, and sends
    /// the player's level with it.
    /// </summary>
    public void LoginData()
    {
        AppsFlyer.setCustomerUserID(PlayerData.Instance.UserId.ToString());
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_level", PlayerData.Instance.Level.ToString());
        AppsFlyer.trackRichEvent("af_login", eventValues);
    }

    /// <summary>
    /// GoodsId must exist in ShopRechargeMeta. Revenue is the item's Price as a string, always
    /// reported in USD.
    /// </summary>
    public void PurchaseData(int GoodsId)
    {
        AppsFlyer.setCustomerUserID(PlayerData.Instance.UserId.ToString());
        ShopRechargeMeta shopData = ShopRechargeMeta.Get(GoodsId);
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_revenue", shopData.Price.ToString());
        eventValues.Add("af_content_type", shopData.UnityId);
        eventValues.Add("af_currency", "USD");
        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        // Destroying a copy that never registered leaves Instance pointing at the registered one.
        if (Instance == this)
            Instance = null;
    }
}
