/*
 * Shows another player's design profile and lets the viewer follow or unfollow them. Init hands
 * the player to the base class, then sets the follow button and icon by searching both friend
 * lists. Following sends edit type 2 at once; unfollowing needs two confirmation popups before
 * type 3 is sent. IsAdd is set before each request and read in the shared response handler to pick
 * add or remove on the local list and to flip the button and icon.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 其他人的设计资料
/// </summary>
/// 
[Hotfix(HotfixFlag.Stateless)]
public class OtherDesignBlogMgr : DesignBlogBase, IPanelUIBase
{
    [SerializeField]
    protected Button FollowBtn;
    [SerializeField]
    protected Image FollowIcon;
    /// <summary>
    /// 用来区分进行添加还是删除操作
    /// </summary>
    private bool IsAdd;

    /// <summary>
    /// 跳转时显示
    /// </summary>
    public void SkipShow()
    {

    }

    /// <summary>
    /// 跳转时隐藏
    /// </summary>
    public void SkipHide()
    {

    }

    /// <summary>
    /// 返回显示
    /// </summary>
    public void BackShow()
    {

    }

    /// <summary>
    /// 返回时隐藏
    /// </summary>
    public void BackHide()
    {
        // Cells are cleared only when the panel is hidden on going back; hiding on a skip leaves
        // them in place.
        CleanCell();
    }

    /// <summary>
    /// 初始化传进来的信息
    /// </summary>
    /// <param name="UserInfo"></param>
    public void Init(PlayerBean UserInfo)
    {
        // FollowBtnCtrl runs after BaseInit and compares the friend lists against MyUserInfo.
        BaseInit(UserInfo);
        FollowBtnCtrl();
    }

    /// <summary>
    /// 举报按钮点击事件
    /// </summary>
    public void ClickReportBtn()
    {
        MusicManager.Instance.PlayPress();
        //Main UI
        GetComponentInParent<MainUI>().ShowPopupPanel<ReportMgr>().Init(null);
    }

    /// <summary>
    /// 关注按钮状态
    /// </summary>
    private void FollowBtnCtrl()
    {
        // The player counts as followed if they appear in either list; the first match hides the
        // button, shows the icon and returns at once.
        foreach (var item in PlayerData.Instance.GetFriendsAll())
        {
            if (item.userId == MyUserInfo.userId)
            {
                FollowBtn.gameObject.SetActive(false);
                FollowIcon.gameObject.SetActive(true);
                return;
            }
        }
        foreach (var item in PlayerData.Instance.GetFbFriendsAll())
        {
            if (item.userId == MyUserInfo.userId)
            {
                FollowBtn.gameObject.SetActive(false);
                FollowIcon.gameObject.SetActive(true);
                return;
            }
        }

        // Reached only when neither list holds the player.
        FollowBtn.gameObject.SetActive(true);
        FollowIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// 点击添加好友按钮事件
    /// </summary>
    public void OnClickFollow()
    {
        MusicManager.Instance.PlayPress();
        // IsAdd must be set before the request because RefreshFriendData reads it when the
        // response arrives.
        IsAdd = true;
        SendFriendData(2);
    }

    /// <summary>
    /// 点击取消好友按钮事件
    /// </summary>
    public void OnClickUnfo()
    {
        MusicManager.Instance.PlayPress();
        IsAdd = false;

        // The request is sent only after the first popup is confirmed and then the second popup's
        // ok is pressed; backing out of either sends nothing.
        PopConfirmMgr.Instance.ShowPopup(5024, 5006, () =>
        {
            PopupMgr.Instance.ShowPopup(6001, 3025, 5006, 5005, ok: () =>
            {
                SendFriendData(3);
            });
        });
    }

    /// <summary>
    /// 向网络发起朋友信息更改请求
    /// </summary>
    /// <param name="Type"></param>
    private void SendFriendData(int Type)
    {
        // Type is 2 for follow and 3 for unfollow, as passed by the two click handlers.
        FriendInfoReceive sendData = new FriendInfoReceive { type = Type, userId = MyUserInfo.userId };

        string json = JsonUtility.ToJson(sendData);

        // The request carries the viewer's own user id, while the JSON body names the target
        // player; the response is handled by RefreshFriendData.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "friend_edit", json, RefreshFriendData);
    }

    /// <summary>
    /// 刷新本地显示
    /// </summary>
    /// <param name="ReceiveData"></param>
    private void RefreshFriendData(BackBean ReceiveData)
    {
        // A failed request leaves the local lists and the button unchanged.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }

        FriendInfoBack friendInfoBack = JsonUtility.FromJson<FriendInfoBack>(ReceiveData.backStr);

        // Only state 1 changes anything; any other state is ignored.
        if (friendInfoBack.state == 1)
        {
            if (IsAdd)
            {
                // A null or empty fbid selects the regular friend list, otherwise the fb list,
                // matching the two lists FollowBtnCtrl searches.
                if (string.IsNullOrEmpty(MyUserInfo.fbid))
                {
                    PlayerData.Instance.AddFriends(MyUserInfo);
                }
                else
                {
                    PlayerData.Instance.AddFbFriends(MyUserInfo);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(MyUserInfo.fbid))
                {
                    PlayerData.Instance.RemoveFriends(MyUserInfo);
                }
                else
                {
                    PlayerData.Instance.RemoveFbFriends(MyUserInfo);
                }
            }

            // After an add the button hides and the icon shows, after a remove the reverse, the
            // same states FollowBtnCtrl would set.
            FollowBtn.gameObject.SetActive(!IsAdd);
            FollowIcon.gameObject.SetActive(IsAdd);
        }
    }
}
