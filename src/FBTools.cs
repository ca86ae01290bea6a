/*
 * Wraps the Facebook SDK for sign-in, automatic log-in, account binding, photo sharing and app
 * invites, reached through the Instance set in Awake. Sign-in, log-in and bind each wait for SDK
 * initialisation with up to five one-second retries. They then take a Facebook token and send it
 * to the game server as login_account or login_bind. A successful server reply stores the session,
 * loads player data through SkipMainUI and records LoginFbId, which sharing and invites need
 * before they run. Server error states go to LoginErrorAnalyze, and the loading overlay started at
 * each entry point is ended when a step fails.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Facebook.Unity;

public class FBTools : MonoBehaviour {
    public delegate void FacebookEventHandler();

    public string LoginFbId;

    public static FBTools Instance { get; private set; }
    // 初始化Facebook重试次数-重试次数
    const int InitTimes = 5;
    // 初始化Facebook重试次数-计数器
    int RequestTimes;

    public FacebookEventHandler LoginSucceedEvent;
    public FacebookEventHandler BindSucceedEvent;
    public FacebookEventHandler ShareSucceedEvent;

    #region FacebookLogin

    //FacebookSignIn
    public void FacebookSignIn()
    {
        if (LoadingCtrl.Instance != null)
        {
            LoadingCtrl.Instance.StartLoading();
        }

        if (FB.IsInitialized)
        {
            RequestTimes = 0;
            // Read permissions are requested for a fresh sign-in. The result object is ignored
            // because FbLoginCallback checks FB.IsLoggedIn instead.
            List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, SignInCallback);
        }
        else
        {
            // RequestTimes is shared by FacebookSignIn, FacebookLogin and FacebookBind. With
            // InitTimes at 5, the calls at 0 s through 4 s raise it from 0 to 5, and each
            // schedules another call a second later. The call at about 5 s finds 5, resets it and
            // gives up with the popup.
            if (RequestTimes < InitTimes)
            {
                RequestTimes++;
                StartCoroutine(Wait(1f, () =>
                {
                    FacebookSignIn();
                }));
            }
            else
            {
                RequestTimes = 0;
                if (LoadingCtrl.Instance != null) LoadingCtrl.Instance.EndLoading();
                PopupMgr.Instance.ShowPopup(6001, 3028, 5005);
            }
        }
    }

    //FacebookLogin
    public void FacebookLogin() {
        if (LoadingCtrl.Instance != null) {
            LoadingCtrl.Instance.StartLoading();
        }

        if (FB.IsInitialized) {
            RequestTimes = 0;
            // Automatic log-in refreshes the existing access token instead of showing the
            // permission dialog. Both paths end in FbLoginCallback.
            FB.Mobile.RefreshCurrentAccessToken(LoginCallback);
        } else {
            if (RequestTimes < InitTimes) {
                RequestTimes++;
                StartCoroutine(Wait(1f, () => {
                    FacebookLogin();
                }));
            } else {
                RequestTimes = 0;
                if (LoadingCtrl.Instance != null) LoadingCtrl.Instance.EndLoading();
                // Unlike sign-in, a failed automatic log-in offers BackToLogin, which logs out and
                // reloads the Login scene.
                PopupMgr.Instance.ShowPopup(6001, 3028, 5005, BackToLogin);
            }
        }
    }

    // Back to the Login scene's buttons, which the automatic log-in has hidden.
    void BackToLogin() {
        FacebookLogout();
        SceneManager.LoadScene("Login");
    }

    void SignInCallback(ILoginResult result) {
        FbLoginCallback();
    }

    void LoginCallback(IAccessTokenRefreshResult result) {
        FbLoginCallback();
    }

    void FbLoginCallback() {
        if(FB.IsLoggedIn) {
            AccessToken facebookToken = AccessToken.CurrentAccessToken;

            // The log-in request carries a single-space password, the Facebook token and the
            // Facebook user id, and it is sent under user id "0".
            LoginInfoReceive sendData = new LoginInfoReceive() {
                pass = " ",
                token = facebookToken.TokenString,
                fbid = facebookToken.UserId,
                deviceId = SystemInfo.deviceUniqueIdentifier,
                type = 1002
            };

            string SendMessage = JsonUtility.ToJson(sendData);
            NetworkClient.Instance.NetworkRequest("0", "login_account", SendMessage, LoginSucceed);
        } else {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.EndLoading();
            }
            PopupMgr.Instance.ShowPopup(6001, 3029, 5005, BackToLogin);
        }
    }

    void LoginSucceed(BackBean ReceiveData) {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.EndLoading();
            }
            return;
        }

        LoginInfoBack LogReceiveData = JsonUtility.FromJson<LoginInfoBack>(ReceiveData.backStr);
        // State 9527 is the only reply treated as success. It marks FbId in PlayerPrefs, stores
        // the server session, loads player data and fires LoginSucceedEvent; any other state goes
        // to LoginErrorAnalyze.
        if (LogReceiveData.state == 9527)
        {
            if (!PlayerPrefs.HasKey("FbId"))
            {
                PlayerPrefs.SetInt("FbId", 1);
                PlayerPrefs.Save();
            }
            NetworkClient.Instance.Session = LogReceiveData.session;

            SkipMainUI(LogReceiveData.userData);

            if (LoginSucceedEvent != null)
            {
                LoginSucceedEvent();
            }
        } else {
            LoginErrorAnalyze(LogReceiveData.state);
        }
    }

    // facebook 跳转
    void SkipMainUI(UserDataBean UserData) {
        // LoginFbId is taken from the current token here. FacebookShare and FacebookAppRequest
        // will not run while it is empty.
        LoginFbId = AccessToken.CurrentAccessToken.UserId;

        // From the Login scene, old player data is cleared before Init and the main scene is
        // loaded. In any other scene, as after a bind, the data is re-initialised in place.
        if (string.Equals(SceneManager.GetActiveScene().name, "Login")) {
            PlayerData.Instance.CleanData();
            PlayerData.Instance.Init(UserData);
            SceneManager.LoadScene("MainGameUI");
        } else {
            PlayerData.Instance.Init(UserData);
        }
    }

    // 第三方平台绑定返回
    void LoginErrorAnalyze(int State) {
        if (LoadingCtrl.Instance != null) { 
            LoadingCtrl.Instance.EndLoading();
        }

        // State 2106 offers a retry whose OK wipes the session and LoginFbId, returns to the Login
        // scene if needed and starts FacebookLogin again. State 2105 only shows a popup, and other
        // states only end the loading overlay.
        if (State == 2106) {
            PopupMgr.Instance.ShowPopup(6001, 3017, 5006, 5005, ok: () => {
                NetworkClient.Instance.Session = " ";
                NetworkClient.Instance.SessionTag = 0;
                Instance.LoginFbId = null;
                if (!string.Equals(SceneManager.GetActiveScene().name, "Login")) {
                    SceneManager.LoadScene("Login");
                }

                FacebookLogin();
            });
        } else if (State == 2105) {
            PopupMgr.Instance.ShowPopup(6001, 3005, 5026);
        }
    }

    IEnumerator Wait(float WaitSecond, System.Action Callback) {
        // The wait uses real time, so retries still fire while OnHideUnity has set Time.timeScale
        // to 0.
        yield return new WaitForSecondsRealtime(WaitSecond);

        if (Callback != null) {
            Callback();
        }
    }

	//FacebookLogout
    public void FacebookLogout() {
        FB.LogOut();
        LoginFbId = null;
        if (PlayerPrefs.HasKey("FbId"))
        {
            PlayerPrefs.DeleteKey("FbId");
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region FacebookBind

    public void FacebookBind() {
        if (LoadingCtrl.Instance != null) {
            LoadingCtrl.Instance.StartLoading();
        }

        if (FB.IsInitialized) {
            RequestTimes = 0;
            // The current Facebook session, LoginFbId and the FbId marker are cleared before
            // permissions are requested, so the bind goes through a new permission log-in.
            FacebookLogout();

            List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, BindCallback);
        } else {
            if (RequestTimes < InitTimes) {
                RequestTimes++;
                StartCoroutine(Wait(1f, () => {
                    FacebookBind();
                }));
            } else {
                RequestTimes = 0;
                if (LoadingCtrl.Instance != null) LoadingCtrl.Instance.EndLoading();
                PopupMgr.Instance.ShowPopup(6001, 3028, 5005);
            }
        }
    }

    void BindCallback(ILoginResult result) {
        if (FB.IsLoggedIn) {
            AccessToken facebookToken = AccessToken.CurrentAccessToken;

            // The bind sends the stored game UserId and Password, each "0" when absent, together
            // with the Facebook token and user id.
            string MyUserId = PlayerPrefs.GetString("UserId", "0");
            string pass = PlayerPrefs.GetString("Password", "0");

            LoginInfoReceive sendData = new LoginInfoReceive()
            {
                pass = pass,
                token = facebookToken.TokenString,
                fbid = facebookToken.UserId,
                deviceId = SystemInfo.deviceUniqueIdentifier,
                type = 1002
            };

            string SendMessage = JsonUtility.ToJson(sendData);
            NetworkClient.Instance.NetworkRequest(MyUserId, "login_bind", SendMessage, BindSucceed);
        } else {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.EndLoading();
            }
            PopupMgr.Instance.ShowPopup(6001, 3029, 5005);
        }
    }

    void BindSucceed(BackBean ReceiveData) {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.EndLoading();
            }
            return;
        }

        LoginInfoBack LogReceiveData = JsonUtility.FromJson<LoginInfoBack>(ReceiveData.backStr);
        // On success the stored game credentials are deleted and FbId is set. The same session and
        // player-data steps as log-in then run before BindSucceedEvent fires.
        if (LogReceiveData.state == 9527) {
            PlayerPrefs.DeleteKey("Password");
            PlayerPrefs.DeleteKey("UserId");
            PlayerPrefs.SetInt("FbId", 1);
            PlayerPrefs.Save();

            NetworkClient.Instance.Session = LogReceiveData.session;

            SkipMainUI(LogReceiveData.userData);

            if (BindSucceedEvent != null)
            {
                BindSucceedEvent();
            }
        } else {
            LoginErrorAnalyze(LogReceiveData.state);
        }
    }

    #endregion

    #region FacebookShare

    /// <summary>
    /// Share parameters are kept in fields because MePhotos and APICallback run later from
    /// asynchronous callbacks.
    /// </summary>
    DesignBean MyWorksInfo;
    Action MyCallback;

    // 分享图片
    public void FacebookShare(PlayerBean UserInfo, DesignBean WorksInfo, Action Callback = null) {
        MyWorksInfo = WorksInfo;
        MyCallback = Callback;

        if (!String.IsNullOrEmpty(LoginFbId)) {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.StartLoading();
            }

            // Posting needs the publish_actions permission. If the token lacks it, a publish
            // log-in is requested, and PublishCallback goes on to MePhotos only when the result is
            // non-empty, not cancelled and free of errors.
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions")) {
                MePhotos();
            } else {
                List<string> ListPublish = new List<string>() { "publish_actions" };
                FB.LogInWithPublishPermissions(ListPublish, PublishCallback);
            }
        } else {
            // Without LoginFbId, the user is offered FacebookBind instead.
            PopupMgr.Instance.ShowPopup(6001, 6040, 5006, 5025, ok: FacebookBind);
        }
    }

	//MePhotos
    void MePhotos() {
        // Fetches the work's picture, encodes it with HouseView.SaveShareHouseImage and uploads it
        // to the me/photos Graph endpoint as a JPEG form field named image.
        RemoteTextureManager.Instance.AddWorksPictureTask(MyWorksInfo.path, true, null, (Texture2D MyTexture) => {
            WWWForm form = new WWWForm();
            form.AddBinaryData("image", HouseView.SaveShareHouseImage(MyTexture), "Screenshot.jpg", "image/jpeg");
            FB.API("me/photos", HttpMethod.POST, APICallback, form);
        });
    }

    void PublishCallback(IResult result) {
        if (result == null || !String.IsNullOrEmpty(result.Error) || result.Cancelled || String.IsNullOrEmpty(result.RawResult)) {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.EndLoading();
            }

            PopupMgr.Instance.ShowPopup(6001, 4011, 5005);
        } else {
            MePhotos();
        }
    }

    void APICallback(IResult result) {
        if (LoadingCtrl.Instance != null) {
            LoadingCtrl.Instance.EndLoading();
        }

        // Unused assets are unloaded once the upload answers, whatever the outcome.
        Resources.UnloadUnusedAssets();

        if (result == null || !String.IsNullOrEmpty(result.Error) || result.Cancelled || String.IsNullOrEmpty(result.RawResult)) {
            PopupMgr.Instance.ShowPopup(6001, 4011, 5005);
        } else {
            // MyCallback runs only after a successful post, before the success popup.
            if (MyCallback != null) {
                MyCallback();
            }

            PopupMgr.Instance.ShowPopup(6001, 4012, 5005);
        }
    }

    #endregion

    #region FacebookAppRequest

    public void FacebookAppRequest() {
        if (!String.IsNullOrEmpty(LoginFbId)) {
            if (LoadingCtrl.Instance != null) {
                LoadingCtrl.Instance.StartLoading();
            }

            // Opens the invite dialog with only a localized message, empty data and title, and no
            // fixed recipients or filters. Its callback only ends the loading overlay.
            FB.AppRequest(TextContentMeta.GetText(6109), null, null, null, null, "", "", AppRequestCallback);
        } else {
            PopupMgr.Instance.ShowPopup(6001, 6040, 5006, 5025, ok: FacebookBind);
        }
    }

    void AppRequestCallback(IResult result) {
        if (LoadingCtrl.Instance != null) {
            LoadingCtrl.Instance.EndLoading();
        }
    }

    #endregion

    #region LifeProcess

    /// <summary>
    /// The first FBTools to wake becomes Instance, and later ones run without replacing it. Every
    /// Awake still calls FbInit, and OnDestroy clears Instance only when it is this object.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
        }

        FbInit();
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    #endregion

    #region Init

    void FbInit() {
        if (!FB.IsInitialized) {
            // An uninitialised SDK is started with InitCallback and OnHideUnity. An already
            // initialised one is just activated.
            FB.Init(InitCallback, OnHideUnity);
        } else {
            FB.ActivateApp();
        }
    }

    void InitCallback() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            // Game time is frozen while the SDK reports the game hidden, and it resumes at normal
            // speed when the game is shown again.
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    #endregion
}
