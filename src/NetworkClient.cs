/*
 * Sends every game request to the HTTP server through one MonoBehaviour singleton and hands the
 * parsed reply to a callback. NetworkRequest wraps the caller's string in a ReceiveBean envelope,
 * serializes it with JsonUtility and starts the SendRequest coroutine, which can compress and
 * encrypt the body, posts it with WWW, waits up to fifteen seconds and decodes the reply into a
 * BackBean. Before the callback runs, a reply may force the app to quit; otherwise it updates the
 * red-point flags and the server clock, which Clock advances every real second. Callbacks can pass
 * the reply to IsRequestSucceed, which turns null, failed or state 2001 replies into popups with
 * retry or back-to-login actions. The remaining serializable classes are the JSON shapes of the
 * individual requests and replies.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XLua;

/// <summary>
/// Marked for XLua hotfix injection in stateless mode, so Lua patches can replace these methods at
/// runtime.
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class NetworkClient : MonoBehaviour
{
    public delegate void RefreshRedPointEventHandler();

    /// <summary>
    /// Static and shared by all instances; it switches both the request encoding and the reply
    /// decoding, so one value covers a whole round trip.
    /// </summary>
    public static bool isEncode = true;

    /// <summary>
    /// Set only by the first instance to wake and cleared only by that same instance in OnDestroy.
    /// </summary>
    public static NetworkClient Instance { get; private set; }

    public event RefreshRedPointEventHandler RefreshRedPointEvent;

    //邮件红点
    public bool IsMailRed { get; private set; }
    //朋友圈红点
    public bool IsFriendsCircle { get; private set; }
    //系统朋友圈红点
    public bool IsSystemFriendsCircle { get; private set; }
    //礼包红点
    public bool IsGiftRed { get; private set; }
    //绑定红点
    public bool IsBindRed { get; private set; }
    //邮件数
    public int MailCount { get; private set; }
    //服务器时间戳(毫秒)
    public long Timestamp { get; private set; }

    /// <summary>
    /// Recomputed on each read from Timestamp, so it moves forward with the Clock coroutine between
    /// replies.
    /// </summary>
    public DateTime SystemTime
    {
        get { return GetSystemTime(); }
    }

    /// <summary>
    /// Replaced in Awake by the configured web server URL when one is set; each interface name is
    /// appended directly, so it must end with a slash.
    /// </summary>
    public string UrlBasic = "http://203.0.113.10:8090/designserver/";
    /// <summary>
    /// Shared by every send and retry: SendRequest reads this field, not a copy, so it posts to the
    /// URL set by the latest NetworkRequest.
    /// </summary>
    private string Url;
    /// <summary>
    /// Reset to this single-space value whenever IsRequestSucceed sends the player back to login.
    /// </summary>
    public string Session = " ";
    /// <summary>
    /// Serialized into the envelope before SendRequest increments it, so the first request carries
    /// 0 and a retry resends the tag already in the stored JSON.
    /// </summary>
    public int SessionTag;
    /// <summary>
    /// The latest request and callback are kept so the retry popup in IsRequestSucceed can resend
    /// them unchanged.
    /// </summary>
    private string MyRequestJson;
    private Action<BackBean> MyCallback;

    /// <summary>
    /// platform is always 1 and version comes from StreamingAssetsManager; the caller's payload
    /// travels untouched as receiveStr.
    /// </summary>
    public void NetworkRequest(string UserId, string FaceName, string ReceiveStr, Action<BackBean> Callback)
    {
        Url = UrlBasic + FaceName;
        ReceiveBean receive = new ReceiveBean
        {
            userId = UserId,
            session = Session,
            faceName = FaceName,
            sessionTag = SessionTag.ToString(),
            receiveStr = ReceiveStr,
            platform = 1,
            version = StreamingAssetsManager.version
        };
        string requestJson = JsonUtility.ToJson(receive);
        MyRequestJson = requestJson;
        MyCallback = Callback;
        StartCoroutine(SendRequest(requestJson, Callback));
    }

    /// <summary>
    /// Disables the current EventSystem for the whole request so UI input is blocked, and
    /// re-enables it on every path that reaches the end.
    /// </summary>
    private IEnumerator SendRequest(string RequestJson, Action<BackBean> Callback)
    {
        Debug.Log("发送信息 : \n" + Url);
        SessionTag++;
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem != null)
        {
            eventSystem.enabled = false;
        }
        if (LoadingCtrl.Instance != null)
        {
            LoadingCtrl.Instance.StartLoading();
        }

        // When encoding, the JSON is compressed, the compressed bytes are encrypted to a string,
        // and that string is sent as UTF-8 bytes; the reply is undone in reverse order.
        byte[] postData;
        if (isEncode)
        {
            byte[] compressed = AESZipUtils.CompressStringToByte(RequestJson);
            string encrypted = AESZipUtils.Encrypt(compressed);
            postData = Encoding.UTF8.GetBytes(encrypted);
        }
        else
        {
            postData = Encoding.UTF8.GetBytes(RequestJson);
        }

        // Time.time is scaled game time, so the fifteen-second limit stretches or stops if
        // Time.timeScale changes.
        float startTime = Time.time;
        WWW www = new WWW(Url, postData);
        while (!www.isDone)
        {
            // On timeout the loop breaks with isDone still false, which sends control to the error
            // branch and gives the callback null.
            if (Time.time > startTime + 15f)
            {
                Debug.Log("Net work request time out :" + Url);
                break;
            }
            yield return null;
        }

        // Loading is ended only while the MainGameUI scene is active; in other scenes the loading
        // view is left for their own code.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (string.Equals(SceneManager.GetActiveScene().name, "MainGameUI", StringComparison.Ordinal) && LoadingCtrl.Instance != null)
            {
                LoadingCtrl.Instance.EndLoading();
            }
            BackBean backData = null;
            // Any decrypt, decompress or parse failure is only logged, leaving backData null, so
            // the callback then receives null just as on a network error.
            try
            {
                string backJson;
                if (isEncode)
                {
                    byte[] decrypted = AESZipUtils.Decrypt(www.text);
                    backJson = AESZipUtils.DecompressByteToString(decrypted);
                }
                else
                {
                    backJson = www.text;
                }
                Debug.Log("返回信息 : \n" + Url);
                backData = JsonUtility.FromJson<BackBean>(backJson);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            // A reply asking to close the app never reaches the callback or the red-point and
            // clock updates; the quit popup is shown instead.
            if (!MetaVerCheck(backData))
            {
                RefreshRedPoint(backData);
                RefreshTimestamp(backData);
                Callback(backData);
            }
        }
        else
        {
            Debug.Log("Net work error on :" + Url);
            if (string.Equals(SceneManager.GetActiveScene().name, "MainGameUI", StringComparison.Ordinal) && LoadingCtrl.Instance != null)
            {
                LoadingCtrl.Instance.EndLoading();
            }
            Callback(null);
        }
        www.Dispose();
        if (eventSystem != null)
        {
            eventSystem.enabled = true;
        }
    }

    /// <summary>
    /// Returns true only for a non-null, successful reply whose state is not 2001. A null reply
    /// offers a retry of the stored request; a failed reply or state 2001 clears the session and FB
    /// id and loads the Login scene, and 2001 also logs out of Facebook.
    /// </summary>
    public bool IsRequestSucceed(BackBean ReceiveData)
    {
        if (ReceiveData == null)
        {
            PopupMgr.Instance.ShowPopup(6001, 3011, 5027, () =>
            {
                // Resends the stored JSON and callback, so a retry reuses the original sessionTag
                // while SessionTag itself still increments.
                StartCoroutine(SendRequest(MyRequestJson, MyCallback));
            });
            return false;
        }
        if (!ReceiveData.successful)
        {
            PopupMgr.Instance.ShowPopup(6001, 3005, 5026, () =>
            {
                Instance.Session = " ";
                Instance.SessionTag = 0;
                FBTools.Instance.LoginFbId = null;
                SceneManager.LoadScene("Login");
            });
            return false;
        }
        if (ReceiveData.state == 2001)
        {
            PopupMgr.Instance.ShowPopup(6001, 3004, 5026, () =>
            {
                Instance.Session = " ";
                Instance.SessionTag = 0;
                FBTools.Instance.LoginFbId = null;
                FBTools.Instance.FacebookLogout();
                SceneManager.LoadScene("Login");
            });
            return false;
        }
        return true;
    }

    /// <summary>
    /// A null reply returns false, so a failed parse never triggers the quit popup.
    /// </summary>
    private bool MetaVerCheck(BackBean ReceiveData)
    {
        bool needClose = false;
        if (ReceiveData != null && ReceiveData.needClose)
        {
            needClose = true;
            PopupMgr.Instance.ShowPopup(6001, 6224, 5005, () =>
            {
                Application.Quit();
            });
        }
        return needClose;
    }

    /// <summary>
    /// Each decimal digit of redPoint is one flag: units for mail, tens for friends circle,
    /// hundreds for system friends circle, thousands for gifts. For 1011: mail true, friends circle
    /// true, system false, and the thousands digit 1 makes IsGiftRed false because that flag tests
    /// for zero.
    /// </summary>
    private void RefreshRedPoint(BackBean ReceiveData)
    {
        if (ReceiveData != null)
        {
            IsMailRed = ReceiveData.redPoint % 10 != 0;
            IsFriendsCircle = ReceiveData.redPoint / 10 % 10 != 0;
            IsSystemFriendsCircle = ReceiveData.redPoint / 100 % 10 != 0;
            IsGiftRed = ReceiveData.redPoint / 1000 % 10 == 0;
            // Without PlayerData, IsBindRed keeps its previous value while the other flags still
            // update.
            if (PlayerData.Instance != null)
            {
                int missCount = 0;
                // Counts the entries returned by GetMissIdAll; four or more, with no Facebook id
                // logged in, lights the bind red point.
                foreach (int missId in PlayerData.Instance.GetMissIdAll())
                {
                    missCount++;
                }
                IsBindRed = missCount >= 4 && string.IsNullOrEmpty(FBTools.Instance.LoginFbId);
            }
            MailCount = ReceiveData.mailCount;
            if (RefreshRedPointEvent != null)
            {
                RefreshRedPointEvent();
            }
        }
    }

    /// <summary>
    /// Overwrites the local clock with the server time in every parsed reply, undoing any drift
    /// from Clock.
    /// </summary>
    private void RefreshTimestamp(BackBean ReceiveData)
    {
        if (ReceiveData != null)
        {
            Timestamp = ReceiveData.systemTime;
        }
    }

    private DateTime GetSystemTime()
    {
        // Timestamp counts milliseconds since the Unix epoch in UTC: 0 gives the epoch itself and
        // 60000 gives one minute later.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Timestamp);
    }

    /// <summary>
    /// Adds 1000 ms after each real-time second, unaffected by timeScale, then restarts itself, so
    /// it runs until the object is destroyed or disabled.
    /// </summary>
    private IEnumerator Clock()
    {
        yield return new WaitForSecondsRealtime(1f);
        Timestamp += 1000L;
        StartCoroutine(Clock());
    }

    private void InitWebServerUrl()
    {
        // Values of length 0 or 1 are ignored and the built-in base URL is kept.
        if (StreamingAssetsManager.webServerUrl != null && StreamingAssetsManager.webServerUrl.Length > 1)
        {
            UrlBasic = StreamingAssetsManager.webServerUrl;
        }
    }

    /// <summary>
    /// Every instance starts its own Clock, but only the first one becomes Instance and reads the
    /// configured URL.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            InitWebServerUrl();
        }
        StartCoroutine(Clock());
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

/// <summary>
/// The envelope NetworkRequest serializes for every request; field names are the JSON keys the
/// server reads.
/// </summary>
[System.Serializable]
public class ReceiveBean
{
    //用户ID
    public string userId;
    //登录时拿到的Session
    public string session;
    //请求接口名
    public string faceName;
    //请求计数器
    public string sessionTag;
    //请求内容
    public string receiveStr;

    public int platform;

    public string version;
}

/// <summary>
/// The common reply envelope; fields missing from the JSON keep their defaults, so a missing
/// needClose means false.
/// </summary>
[System.Serializable]
public class BackBean
{
    //服务器事件戳
    public long systemTime;
    //详细功能返回码
    public int state;
    /// <summary>
    /// Checked by IsRequestSucceed; false sends the player back to login.
    /// </summary>
    public bool successful;
    public int faildCode;
    //返回内容
    public string backStr;
    //红点
    public int redPoint;
    //邮件数
    public int mailCount;
    //版本问题
    public bool needClose;
}

/// <summary>
/// 发送信息
/// </summary>
[System.Serializable]
public class LoginInfoReceive
{
    public string pass;
    public string token;
    public string fbid;
    public string deviceId;
    public int type;
}

/// <summary>
/// 初始玩家数据返回
/// </summary>
[System.Serializable]
public class LoginInfoBack
{
    public int state;
    public string session;
    public UserDataBean userData;
}

/// <summary>
/// 发送数据
/// </summary>
[System.Serializable]
public class DesignInfoReceive
{
    public int type;
    public string text;
    public DesignBean design;
}

/// <summary>
/// 设计数据返回
/// </summary>
[System.Serializable]
public class DesignInfoBack
{
    //是否保存成功
    public bool state;
    public long designId;
    public long contetnId;
    //返回奖励
    public RewardBean addReward;
    //除去奖励
    public RewardBean delReward;
    public string lvReward;
}
/// <summary>
/// 发送信息
/// </summary>
[System.Serializable]
public class VoteInfoReceive
{
    public bool isGetList;
    public int getCount;
    public int missionId;
    public long doneWorkId;
    public long disWorkId;
}

/// <summary>
/// 返回
/// </summary>
[System.Serializable]
public class VoteInfoBack
{
    public DesignBean[] designs;
    public bool done;
    public VoteBean[] votes;
    public PlayerBean user1;
    public PlayerBean user2;
    public int power;
    public int times;
}

/// <summary>
/// 玩家基础信息
/// </summary>
[System.Serializable]
public class UserDataBean
{
    //ID
    public long userId;
    //昵称
    public string name;
    //通行码
    public string pass;
    public int type;
    //经验
    public int exp;
    //体力
    public int power;
    //现金
    public int cash;
    //钻石
    public int diamond;
    //星星
    public int stars;
    //设计数量
    public int designs;
    //库存
    public StockBean[] items;
    //新手引导
    public string guide;
    //历史关卡数
    public int[] missId;
    //朋友
    public PlayerBean[] friends;
    //好友基础信息
    public PlayerBean[] fbFriends;
    //基础签到数据
    public int[] signs;
    //格子礼包信息
    public int[] rechs;
    //月卡情况
    public int cardBuy;
    //月卡已领天数
    public int cardGet;
    //剩余天数
    public int cardHold;

    public string path;
}

/// <summary>
/// 库存
/// </summary>
[System.Serializable]
public class StockBean
{
    public int itemId;
    public int itemCount;
    public long time;
}

/// <summary>
/// 设计
/// </summary>
[System.Serializable]
public class DesignBean
{
    public long designId;
    public long userId;
    public long time;
    public int missionId;
    //关卡星
    public int star;
    //穿搭星
    public int userStar;
    //价值
    public int worth;
    //路径
    public string path;
    public StockBean[] items;
}

/// <summary>
/// 玩家信息
/// </summary>
[System.Serializable]
public class PlayerBean
{
    public long userId;
    public int exp;
    public int cash;
    public int diamond;
    public float stars;
    public int works;
    public string fbid;
    public string name;
    public string path;
}

/// <summary>
/// 投票
/// </summary>
[System.Serializable]
public class VoteBean
{
    public int missionId;
    //[\"*|*\"]
    public string disWorksId;
    public string doneWorksId;
}

/// <summary>
/// 奖励
/// </summary>
[System.Serializable]
public class RewardBean
{
    public int power;
    public int exp;
    public int cash;
    public int diamond;
    public int star;
    public StockBean[] stocks;
}

/// <summary>
/// 发送
/// </summary>
[System.Serializable]
public class FriendInfoReceive
{
    public int type;
    public long userId;
}

/// <summary>
/// 我的好友数据
/// </summary>
[System.Serializable]
public class FriendInfoBack
{
    public int state;
    public PlayerBean[] friends;
    public PlayerBean[] fbFriends;
    public long[] recoms;
    public PlayerBean[] history;
    public PlayerBean newFriend;
}

/// <summary>
/// 单挑数据发送
/// </summary>
[System.Serializable]
public class GameInfoReceive
{
    public int type;
    public long valueId;
    public long[] ids;
}

/// <summary>
/// 单挑数据返回
/// </summary>
[System.Serializable]
public class GameInfoBack
{
    public PlayerBean[] players;
    public StockBean[] stocks;
    public long[] ids;
    public DesignBean[] designs;
}

/// <summary>
/// 交易数据发送
/// </summary>
[System.Serializable]
public class DealInfoReceive
{
    public int shopId;
    public int shopType;
    /// <summary>
    /// A List field, which JsonUtility serializes as a JSON array like the arrays in the other
    /// classes.
    /// </summary>
    public System.Collections.Generic.List<long> ids;
}

/// <summary>
/// 交易数据返回
/// </summary>
[System.Serializable]
public class DealInfoBack
{
    public RewardBean addReward;
    public RewardBean delReward;
}

/// <summary>
/// 发送数据
/// </summary>
[System.Serializable]
public class ContentInfoReceive
{
    public int type;
    public bool down;
    public bool self;
    public long userId;
    public long time;
    public int month;
    public long[] ids;
}

/// <summary>
/// 返回数据
/// </summary>
[System.Serializable]
public class ContentInfoBack
{
    public long[] ids;
    public string[] contents;
    public string[] placards;
    public long[] liked;
}

[System.Serializable]
public class ContentBean
{
    public long contentId;
    public long valueId;
    public long attachId;
    public long userId;
    public int type;
    public long time;
    public string text;
    public string path;
    public int likes;
    public int replys;
    public int shares;
}

[System.Serializable]
public class ReplyBean
{
    public long replyId;
    public long contentId;
    public long userId;
    public int type;
    public long time;
    public string text;
    public string name;
    public string fbid;
    public string path;
}

[System.Serializable]
public class ReplyInfoReceive
{
    public int type;
    public ReplyBean reply;
}

[System.Serializable]
public class ReplyInfoBack
{
    public string[] replys;
}

/// <summary>
/// 充值数据发送
/// </summary>
[System.Serializable]
public class OrderInfoReceive
{
    public string payInfo;//充值信息
    public float realCost;//真实价值
    public int shopId;//配置表档位ID
}

/// <summary>
/// 充值数据返回
/// </summary>
[System.Serializable]
public class OrderInfoBack
{
    public int newCount;
    public int state;
}

/// <summary>
/// 发送数据
/// </summary>
[System.Serializable]
public class RankInfoReceive
{
    //未true时不需本人上月排行和历史排名
    public bool needMonth;
}

/// <summary>
/// 返回排行数据
/// </summary>
[System.Serializable]
public class RankInfoBack
{
    public PlayerBean[] exps;
    public PlayerBean[] stars;
    public PlayerBean[] month;
    public PlayerBean[] friends;
    public int[] mStars;
}

/// <summary>
/// 邮件数据发送
/// </summary>
[System.Serializable]
public class MailInfoReceive
{
    public int type;
    public int mailId;
}

/// <summary>
/// 返回请求数据
/// </summary>
[System.Serializable]
public class MailInfoBack
{
    /// <summary>
    /// Lists rather than arrays; JsonUtility treats both as JSON arrays.
    /// </summary>
    public System.Collections.Generic.List<MailBean> mails;
    public RewardBean reward;
    public System.Collections.Generic.List<string> designs;
}

/// <summary>
/// 邮件信息类
/// </summary>
[System.Serializable]
public class MailBean
{
    public int type;
    public int state;
    public long mailId;
    public long userId;
    public long designId;
    public long time;
    public string reward;
    public string text;
    public string path;
}

/// <summary>
/// 发送请求数据
/// </summary>
[System.Serializable]
public class SignInfoReceive
{
    public int type;
}

/// <summary>
/// 返回签到数据
/// </summary>
[System.Serializable]
public class SignInfoBack
{
    public RewardBean reward;
}

/// <summary>
/// 发送引导
/// </summary>
[System.Serializable]
public class GuideInfoReceive
{
    public int tag;
    public string msg;
}

/// <summary>
/// 收到引导
/// </summary>
[System.Serializable]
public class GuideInfoBack
{
    public int state;
}

/// <summary>
/// 引导房
/// </summary>
[System.Serializable]
public class ShowInfoReceive
{
    //0:获取 1:保存
    public int type;
    //Json
    public string info;
}

[System.Serializable]
public class ShowInfoBack
{
    public int state;
}

/// <summary>
/// Switches to the design mission stored in DesignEnteredPanel when this object is disabled.
/// </summary>
public class EnterGuideHouse : MonoBehaviour
{
    private void OnDisable()
    {
        // Looks up MainUI on this object or its parents each time, so the component must sit under
        // a MainUI to work.
        gameObject.GetComponentInParent<MainUI>().EnterMission(DesignEnteredPanel.Init_Design_Missionid);
    }
}
