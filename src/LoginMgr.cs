/*
 * Drives the login screen. Start shows the version and shows the CDN and server URLs only when
 * DesignHomeDebug is 1. A saved FbId hides every button and starts an automatic Facebook login.
 * Otherwise account login shows, plus either Facebook login (no saved password) or Facebook bind
 * (password saved). After a confirmation popup, account login registers a new account or logs in
 * with the saved user id and password. Both replies share one flow: a failed request ends the
 * loading overlay, and state 9527 stores the session and loads MainGameUI. Other states end
 * loading and may show a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using XLua;
using DG.Tweening;

[Hotfix(HotfixFlag.Stateless)]
[LuaCallCSharp(GenFlag.No)]
public class LoginMgr : MonoBehaviour
{
    [SerializeField]
    Button AccountLoginBtn;
    [SerializeField]
    Button FacebookLoginBtn;
    [SerializeField]
    Button FacebookBindBtn;
    [SerializeField]
    Text verson;

    public Text cdnUrl;
    public Text serverUrl;

    private void Start()
    {

        if (StreamingAssetsManager.version!=null)
        {
            verson.text = "v"+ StreamingAssetsManager.version;
        }


        if (cdnUrl!=null)
        {

            // Both debug labels use the same check; when it fails they are hidden rather than left
            // empty.
            if (PlayerPrefs.HasKey("DesignHomeDebug") && PlayerPrefs.GetInt("DesignHomeDebug")==1)
            {
                cdnUrl.text = ResourceURL.Instance.CdnBaseUrl;
            }
            else
            {
                cdnUrl.gameObject.SetActive(false);
            }
            
        }

        if (serverUrl!=null)
        {
            if (PlayerPrefs.HasKey("DesignHomeDebug") && PlayerPrefs.GetInt("DesignHomeDebug") == 1)
            {
               serverUrl.text= GameGlobal.Instance.GetComponent<NetworkClient>().UrlBasic;
            }
            else
            {
                serverUrl.gameObject.SetActive(false);
            }

        }

        // A saved Facebook id takes precedence over any saved password.
        if (PlayerPrefs.HasKey("FbId"))
        {
            //自动facebook登录
            BtnShowCtrl(false, false, false);

            FBTools.Instance.FacebookLogin();
        }
        else
        {
            //是否有password存在
            bool IsNeedSignIn = !PlayerPrefs.HasKey("Password");//账户登录标识            
            // Example: with no password saved this passes (true, true, false), so account and
            // Facebook login show and bind is hidden; with a password it is (true, false, true).
            BtnShowCtrl(true, IsNeedSignIn, !IsNeedSignIn);

            // Runtime listeners are cleared first so each button keeps only the handler added
            // below.
            AccountLoginBtn.onClick.RemoveAllListeners();
            FacebookLoginBtn.onClick.RemoveAllListeners();
            FacebookBindBtn.onClick.RemoveAllListeners();

            AccountLoginBtn.onClick.AddListener(AccountLogin);
            FacebookLoginBtn.onClick.AddListener(FacebookLogin);
            FacebookBindBtn.onClick.AddListener(FacebookBind);

            HotUpdateTest();
        }
    }

    private void HotUpdateTest()
    {
    }
    #region 功能函数
    private void BtnShowCtrl(bool IsAccLongin, bool IsFbLogin, bool IsFbBind)
    {
        AccountLoginBtn.gameObject.SetActive(IsAccLongin);
        FacebookLoginBtn.gameObject.SetActive(IsFbLogin);
        FacebookBindBtn.gameObject.SetActive(IsFbBind);
    }

    #endregion

    /// <summary>
    /// 账户登录
    /// </summary>
    public void AccountLogin()
    {
        MusicManager.Instance.PlayPress();
        // The numbers are popup text ids. The second callback decides between register and login
        // by whether Password is saved when it runs, not when the screen opened.
        PopupMgr.Instance.ShowPopup(6208, 3001, 5006, 5005,
           null,
           delegate
           {
               if (!PlayerPrefs.HasKey("Password"))
               {
                    SignIn();

               }
               else
               {                 
                   Login();
               }

           });
    }

    /// <summary>
    /// 账户注册
    /// </summary>
    private void SignIn()
    {
        //发送注册请求
        LoginInfoReceive NewLoginData = new LoginInfoReceive
        {
            pass = " ",
            token = " ",
            fbid = " ",
            deviceId = SystemInfo.deviceUniqueIdentifier,
            type = 1001,
        };
        string NewLoginJsonStr = JsonUtility.ToJson(NewLoginData);
        // User id "0" is sent because no account exists yet; the reply goes to SignInSucceed.
        NetworkClient.Instance.NetworkRequest("0", "login_none", NewLoginJsonStr, SignInSucceed);

    }

    /// <summary>
    /// 账户注册成功
    /// </summary>
    /// <param name="ReceiveData"></param>
    private void SignInSucceed(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            //解除加载UI
            if (LoadingCtrl.Instance != null)
            {
                LoadingCtrl.Instance.EndLoading();
            }
            return;
        }

        LoginInfoBack JsonData = JsonUtility.FromJson<LoginInfoBack>(ReceiveData.backStr);

        // 9527 is the success state. The returned password and user id are saved and flushed
        // before the scene changes, so later launches take the Login path.
        if (JsonData.state == 9527)
        {
            //记录登录信息
            PlayerPrefs.SetString("Password", JsonData.userData.pass);
            PlayerPrefs.SetString("UserId", JsonData.userData.userId.ToString());
            PlayerPrefs.Save();

            NetworkClient.Instance.Session = JsonData.session;

            SkipMainUI(JsonData.userData);
        }
        else
        {
            LoginErrorAnalyze(JsonData.state);


        }
    }

    /// <summary>
    /// 用徽章与密码登录
    /// </summary>
    void Login()
    {
        // Both fall back to "0" if a key is missing.
        string UsrId = PlayerPrefs.GetString("UserId", "0");
        string Password = PlayerPrefs.GetString("Password", "0");

        LoginInfoReceive NewLoginData = new LoginInfoReceive
        {
            pass = Password,
            token = " ",
            fbid = " ",
            deviceId = SystemInfo.deviceUniqueIdentifier,
            type = 1001,
        };
        string NewLoginJsonStr = JsonUtility.ToJson(NewLoginData);
        NetworkClient.Instance.NetworkRequest(UsrId, "login_account", NewLoginJsonStr, LoginSucceed);
    }

    /// <summary>
    /// 登录成功 or 失败
    /// </summary>
    /// <param name="ReceiveData"></param>
    private void LoginSucceed(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            //解除加载UI
            if (LoadingCtrl.Instance != null)
            {
                LoadingCtrl.Instance.EndLoading();
            }
            return;
        }

        LoginInfoBack JsonData = JsonUtility.FromJson<LoginInfoBack>(ReceiveData.backStr);

        if (JsonData.state == 9527)
        {
            // Unlike registration, a successful login writes nothing to preferences; only the
            // session is kept.
            NetworkClient.Instance.Session = JsonData.session;
            SkipMainUI(JsonData.userData);//跳转主场景
        }
        else
        {
            LoginErrorAnalyze(JsonData.state);//解析登录错误信息
        }
    }

    /// <summary>
    /// FaceBook登录
    /// </summary>
    public void FacebookLogin()
    {
        MusicManager.Instance.PlayPress();
        FBTools.Instance.FacebookSignIn();        
    }

    /// <summary>
    /// FaceBook授权绑定
    /// </summary>
    public void FacebookBind()
    {
        MusicManager.Instance.PlayPress();
        FBTools.Instance.FacebookBind();
    }

    /// <summary>
    /// 主界面跳转
    /// </summary>
    void SkipMainUI(UserDataBean UserData)
    {
        //跳转主界面
        PlayerData.Instance.CleanData();
        // Data is cleared before Init so nothing from a previous account survives. LoadScene then
        // replaces the current scene, which destroys this object.
        PlayerData.Instance.Init(UserData);
        SceneManager.LoadScene("MainGameUI");
    }

    /// <summary>
    /// 登录失败提示
    /// </summary>
    /// <param name="State"></param>
    void LoginErrorAnalyze(int State)
    {
        //解除加载UI
        if (LoadingCtrl.Instance != null)
        {
            LoadingCtrl.Instance.EndLoading();
        }
        // Only 2106 and 2105 raise a popup; any other failing state just ends the loading overlay.
        if (State == 2106)//版本到期
        {
            PopupMgr.Instance.ShowPopup(6001, 3017, 5005);
        }
        else if (State == 2105) //游戏维护
        {
            PopupMgr.Instance.ShowPopup(6001, 3005, 5026);
        }
    }
}
