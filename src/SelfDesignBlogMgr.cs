/*
 * Shows the current player's own design profile and handles the mail and setting red dots, avatar
 * changes and renaming. Init builds a PlayerBean from PlayerData and the login fb id and passes it
 * to BaseInit; it runs on both show paths and after a successful bind, while both hide paths clean
 * cells. Awake subscribes to the bind-succeed and red-point events and OnDestroy unsubscribes. An
 * avatar picked from the Android gallery is uploaded as a JPG form, then registered with show_edit
 * type 1, and only then applied to the UI, PlayerData, the texture cache and a local file.
 * Renaming uses show_edit type 2 and applies the name on success.
 */
using Facebook.Unity;
using LukeWaffel.AndroidGallery;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 自己的设计资料
/// </summary>
/// 
[Hotfix(HotfixFlag.Stateless)]
public class SelfDesignBlogMgr : DesignBlogBase, IPanelUIBase
{
    /// <summary>
    /// NumOne is the badge for mail counts 1 to 9, NumMore for counts above 9.
    /// </summary>
    [SerializeField] Text NumOne;
    [SerializeField] Text NumMore;
    [SerializeField] GameObject SettingRed;
    /// <summary>
    /// InputGo holds the rename field and stays hidden unless a rename is in progress.
    /// </summary>
    [SerializeField] GameObject InputGo;
    [SerializeField] InputField NameInput;
    [SerializeField] Text PlaceholderText;

    /// <summary>
    /// 跳转时显示
    /// </summary>
    public void SkipShow()
    {
        Init();
    }

    /// <summary>
    /// 跳转时隐藏
    /// </summary>
    public void SkipHide()
    {
        CleanCell();
    }

    /// <summary>
    /// 返回显示
    /// </summary>
    public void BackShow()
    {
        Init();
    }

    /// <summary>
    /// 返回时隐藏
    /// </summary>
    public void BackHide()
    {
        CleanCell();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // works is fixed at 1 and fbid comes from the current login rather than PlayerData.
        PlayerBean selfInfo = new PlayerBean
        {
            userId = PlayerData.Instance.UserId,
            name = PlayerData.Instance.UserName,
            exp = PlayerData.Instance.Exp,
            stars = PlayerData.Instance.Star,
            works = 1,
            fbid = FBTools.Instance.LoginFbId,
            path = PlayerData.Instance.Path
        };

        BaseInit(selfInfo);
        RefreshRedPoint();
        // Clearing the text lets the placeholder show the current name.
        NameInput.text = null;
        PlaceholderText.text = PlayerData.Instance.UserName;
        InputGo.SetActive(false);
    }

    /// <summary>
    /// 刷新小红点
    /// </summary>
    private void RefreshRedPoint()
    {
        int mailCount = NetworkClient.Instance.MailCount;

        // For 0 mails both badges hide, for 5 only NumOne shows, for 12 only NumMore shows; both
        // texts are set either way.
        NumOne.transform.parent.gameObject.SetActive(mailCount > 0 && mailCount <= 9);
        NumMore.transform.parent.gameObject.SetActive(mailCount > 9);
        NumOne.text = mailCount.ToString();
        NumMore.text = mailCount.ToString();
        SettingRed.SetActive(NetworkClient.Instance.IsBindRed);
    }

    /// <summary>
    /// 绑定成功回调
    /// </summary>
    private void BindSucceed()
    {
        // Rebuilding the profile picks up the fb id from the new login before the popup shows.
        Init();

        PopupMgr.Instance.ShowPopup(6213, 6214, 5005);
    }

    /// <summary>
    /// 跳转左侧邮件按钮事件
    /// </summary>
    public void SkipToMail()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPanel<MailsMgr>();
    }

    /// <summary>
    /// 跳转右侧升级按钮事件
    /// </summary>
    public void SkipToUpLv()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<LevelRewardsPopupMgr>();
    }

    /// <summary>
    /// 跳转左侧设置按钮事件
    /// </summary>
    public void SkipToSetting()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<SettingCtr>().ShowPopup();
    }

    /// <summary>
    /// 更换头像按钮事件
    /// </summary>
    public void SetPhotoImage()
    {
        MusicManager.Instance.PlayPress();

        // Only Android can pick an image; other platforms just log the message.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidGallery.Instance.AndroidRequire(AndroidCallBack);
        }
        else
        {
            Debug.Log("Please provide other interfaces to access the album!");
        }
    }

    /// <summary>
    /// 安卓图片回调
    /// </summary>
    /// <param name="tex"></param>
    private void AndroidCallBack(Texture2D tex)
    {
        // A null texture gets the same error popup as a failed upload.
        if (tex != null)
        {
            StartCoroutine(UploadUserPhoto(tex));
        }
        else
        {
            PopupMgr.Instance.ShowPopup(6001, 3026, 5005);
        }
    }

    /// <summary>
    /// 上传后台头像 并用本地的图片 更新头像
    /// </summary>
    /// <returns></returns>
    IEnumerator UploadUserPhoto(Texture2D UserTex)
    {
        // The encoded bytes are kept for the local cache file written after the server confirms.
        byte[] image = UserTex.EncodeToJPG();

        WWWForm form = new WWWForm();

        // The file is named by user id, so id 123 uploads "123.jpg" while "123" without extension
        // is sent as info and stored in Path.
        string PhotoName = PlayerData.Instance.UserId.ToString();

        form.AddBinaryData("image", image, PhotoName + ".jpg", "image/jpeg");

        WWW www = new WWW(ResourceURL.Instance.PhotoUploadUrl, form);

        yield return www;

        // The UI and local state change only if both the upload and the following show_edit
        // request succeed.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            ShowInfoReceive showInfo = new ShowInfoReceive { type = 1, info = PhotoName };

            string sendData = JsonUtility.ToJson(showInfo);

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "show_edit", sendData, (ReceiveData) =>
            {
                if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
                {
                    return;
                }

                ShowInfoBack showInfoBack = JsonUtility.FromJson<ShowInfoBack>(ReceiveData.backStr);

                UserPhoto.texture = UserTex;
                UserPhotoBig.texture = UserTex;
                PlayerData.Instance.Path = PhotoName;
                // Keying the cache by the photo URL makes lookups of that URL return the new
                // texture.
                RemoteTextureManager.Instance.UpdateTextureDic(ResourceURL.Instance.UserPhotoUrl + PhotoName + ".jpg", UserTex);

                string photoPath = Application.persistentDataPath + "/" + ResourceURL.Instance.UserPhotoCache + PlayerData.Instance.UserId.ToString() + ".jpg";

                // An older cached file is deleted first so the new bytes are written, since the
                // write below runs only when no file exists.
                if (File.Exists(photoPath))
                {
                    File.Delete(photoPath);
                }

                if (image != null)
                {
                    // The cache folder may not exist yet, and WriteAllBytes needs it to.
                    Directory.CreateDirectory(Path.GetDirectoryName(photoPath));

                    if (!File.Exists(photoPath))
                    {
                        File.WriteAllBytes(photoPath, image);
                    }
                }
            });
        }
        else
        {
            PopupMgr.Instance.ShowPopup(6001, 3026, 5005);
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// 更换名字按钮事件
    /// </summary>
    public void ChangeName()
    {
        MusicManager.Instance.PlayPress();
        InputGo.SetActive(true);
        // Focusing the field lets the player type without tapping it first.
        InputGo.GetComponentInChildren<InputField>().ActivateInputField();
    }

    /// <summary>
    /// 取消更换名字按钮事件
    /// </summary>
    public void CancelChangeName()
    {
        // Restores the same input state that Init sets.
        NameInput.text = null;
        PlaceholderText.text = PlayerData.Instance.UserName;
        InputGo.SetActive(false);
    }

    /// <summary>
    /// 更换名字请求
    /// </summary>
    public void ChangeNameRequest()
    {
        MusicManager.Instance.PlayPress();
        // The input panel closes before validation, so empty input simply closes it with no
        // request.
        InputGo.SetActive(false);

        if (string.IsNullOrEmpty(NameInput.text))
        {
            return;
        }

        string NewName = NameInput.text;
        // NewName is captured for the callback because the field is cleared now.
        NameInput.text = null;
        ShowInfoReceive showInfo = new ShowInfoReceive { type = 2, info = NewName };

        string sendData = JsonUtility.ToJson(showInfo);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "show_edit", sendData, (ReceiveData) =>
        {
            if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
            {
                return;
            }

            ShowInfoBack showInfoBack = JsonUtility.FromJson<ShowInfoBack>(ReceiveData.backStr);

            // The label, PlayerData and placeholder are updated only after the server accepts the
            // name.
            UserName.text = NewName;
            PlayerData.Instance.UserName = NewName;
            PlaceholderText.text = NewName;
        });
    }

    /// <summary>
    /// 绑定事件
    /// </summary>
    private void Awake()
    {
        // These subscriptions are paired with the removals in OnDestroy.
        FBTools.Instance.BindSucceedEvent += BindSucceed;
        NetworkClient.Instance.RefreshRedPointEvent += RefreshRedPoint;
    }

    /// <summary>
    /// 解除事件
    /// </summary>
    private void OnDestroy()
    {
        //防止场景切换顺序不一致引起的空指针
        if (FBTools.Instance != null)
        {
            FBTools.Instance.BindSucceedEvent -= BindSucceed;
        }

        //防止场景切换顺序不一致引起的空指针
        if (NetworkClient.Instance != null)
        {
            NetworkClient.Instance.RefreshRedPointEvent -= RefreshRedPoint;
        }
    }
}
