// Stand-in for the AppsFlyer Unity plugin (global class AppsFlyer): records each call, sends nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    /// <summary>Every call made, in order: the method name and its arguments.</summary>
    public static readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();

    static void Record(string method, params object[] args) { lock (Calls) Calls.Add(new KeyValuePair<string, object[]>(method, args)); }

    public static void setIsDebug(bool shouldEnable) { Record("setIsDebug", shouldEnable); }
    public static void setCurrencyCode(string currencyCode) { Record("setCurrencyCode", currencyCode); }
    public static void init(string devKey) { Record("init", devKey); }
    public static void setAppID(string appleAppId) { Record("setAppID", appleAppId); }
    public static void setCustomerUserID(string id) { Record("setCustomerUserID", id); }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Record("trackRichEvent", eventName, eventValues == null ? null : new Dictionary<string, string>(eventValues));
    }
}
