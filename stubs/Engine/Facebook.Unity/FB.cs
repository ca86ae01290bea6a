// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a local sign-in service answering as Facebook would on success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<in T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    internal sealed class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return FB.Session; } }
        public string TokenString { get; }
        public string UserId { get; }
        public IEnumerable<string> Permissions { get; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString; UserId = userId; Permissions = permissions.ToList();
        }
    }

    /// <summary>What a test wants the next Facebook call to answer instead of success.</summary>
    public class FakeOutcome
    {
        public string Error;
        public bool Cancelled;
    }

    public static class FB
    {
        /// <summary>Test hook: when set, the next call (Init, log-in, refresh, API, AppRequest) fails with Error or is cancelled; it is then cleared.</summary>
        public static FakeOutcome NextResult;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        // The device's Facebook session survives restarts, as the native SDK keeps it: a file of granted permissions.
        static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook_session.txt"); } }
        static string loadedFrom;
        static AccessToken session;

        internal static AccessToken Session
        {
            get
            {
                if (loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    session = File.Exists(SessionFile) ? User(File.ReadAllLines(SessionFile)) : null;
                }
                return session;
            }
            set
            {
                loadedFrom = Application.persistentDataPath;
                session = value;
                if (value == null) { if (File.Exists(SessionFile)) File.Delete(SessionFile); }
                else { Directory.CreateDirectory(loadedFrom); File.WriteAllLines(SessionFile, value.Permissions); }
            }
        }

        /// <summary>
        /// Answers at once and ignores onHideUnity and authResponse. The real SDK initializes
        /// asynchronously and calls onHideUnity when its UI is shown or hidden.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = Take() == null;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Empty here, whereas the real SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// Grants the permissions exactly as the read log-in does; the SDK's separate publish
        /// log-in is not kept.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// The callback runs before this call returns, whereas the real SDK answers after its login
        /// dialog closes.
        /// </summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result r = Answer();
            if (r.Error == null && !r.Cancelled)
            {
                IEnumerable<string> had = AccessToken.CurrentAccessToken?.Permissions ?? new string[0];
                AccessToken t = Session = User(had.Union(permissions ?? new string[0]));
                r.AccessToken = t;
                r.RawResult = "{\"user_id\":\"" + t.UserId + "\",\"access_token\":\"" + t.TokenString + "\",\"granted_permissions\":\"" + string.Join(",", t.Permissions) + "\",\"callback_id\":\"1\"}";
            }
            callback?.Invoke(r);
        }

        public static void LogOut()
        {
            Session = null;
        }

        /// <summary>
        /// query, method and formData are ignored and no Graph request is sent. A logged-in call
        /// always answers with a freshly made id.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Result r = Answer();
            if (r.Error == null && !r.Cancelled)
            {
                if (!IsLoggedIn) r.Error = "An active access token must be used to query information about the current user.";
                else r.RawResult = "{\"id\":\"" + Id("post:" + query + ":" + DateTime.UtcNow.Ticks) + "\"}";
            }
            callback?.Invoke(r);
        }

        /// <summary>
        /// Every argument except the callback is ignored and no dialog is shown. The answer always
        /// lists no recipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result r = Answer();
            if (r.Error == null && !r.Cancelled) r.RawResult = "{\"request\":\"" + Id("request:" + DateTime.UtcNow.Ticks) + "\",\"to\":[]}";
            callback?.Invoke(r);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Result r = Answer();
                if (r.Error == null && !r.Cancelled)
                {
                    if (!IsLoggedIn) r.Error = "No current access token";
                    else
                    {
                        r.AccessToken = AccessToken.CurrentAccessToken;
                        r.RawResult = "{\"access_token\":\"" + r.AccessToken.TokenString + "\",\"callback_id\":\"1\"}";
                    }
                }
                callback?.Invoke(r);
            }
        }

        static FakeOutcome Take()
        {
            FakeOutcome o = NextResult;
            NextResult = null;
            return o;
        }

        static Result Answer()
        {
            FakeOutcome o = Take();
            if (o == null) return new Result();
            return new Result { Error = o.Cancelled ? null : (o.Error ?? "Facebook error"), Cancelled = o.Cancelled, RawResult = o.Cancelled ? "{\"cancelled\":true}" : "{\"error\":\"" + o.Error + "\"}" };
        }

        // The local user is derived from the device id: the same device always signs in as the same Facebook user.
        static AccessToken User(IEnumerable<string> permissions)
        {
            string device = SystemInfo.deviceUniqueIdentifier;
            return new AccessToken("EAA" + Id("token:" + device), "10" + Id("user:" + device).Substring(0, 14), permissions);
        }

        static string Id(string seed)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
            return string.Concat(h.Take(16).Select(b => (b % 100).ToString("D2")));
        }
    }
}
