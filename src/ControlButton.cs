/*
 * Drives the follow, unfollow and profile buttons on one person cell of the friends screen. A
 * click reads the cell's player from PersonProperty, updates the cell's widgets and sends a
 * friend_edit request. The IsAdd and MyUserInfo fields carry the chosen action and player over to
 * the response handler, GetFriendData. On a successful reply, a follow appends a new entry to the
 * friend list's saveList and to PlayerData. An unfollow adds the cell to the hot list's history,
 * drops the player from PlayerData and removes the cell from its ControlFriendList.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class ControlButton : MonoBehaviour {
    public GameObject unfoBackground;
    public GameObject followBackGround;
    public GameObject haveFollowButton;

    PlayerBean MyUserInfo;

    /// <summary>
    /// Set by the click handler just before sending, and read by GetFriendData to pick the add or
    /// the remove branch of the response.
    /// </summary>
    bool IsAdd;

    /// <summary>
    /// 取消关注
    /// </summary>
    public void ClickUnfoButton() {
        MusicManager.Instance.PlayPress();

        // Two popups in sequence, and only the OK of the second one runs the actual unfollow.
        PopConfirmMgr.Instance.ShowPopup(5024, 5006, () => {
            PopupMgr.Instance.ShowPopup(6001, 3025, 5006, 5005, ok: UnfoButtonEvent);
        });
    }

    void UnfoButtonEvent() {
        IsAdd = false;

        unfoBackground.SetActive(false);
        MyUserInfo = GetComponent<PersonProperty>().RectData.playDT;

        // Type 3 is sent for an unfollow and type 2 for a follow, and both replies come back to
        // GetFriendData.
        SendFriendData(3, MyUserInfo.userId, "friend_edit");
    }

    /// <summary>
    /// 添加关注
    /// </summary>
    public void ClickFollowButton() {
        MusicManager.Instance.PlayPress();

        // 关注好友有上限
        int MyFriendSumLimit = UtilsConfigMeta.Get(1).FriendLimit;
        List<PlayerBean> MyFriends = new List<PlayerBean>(PlayerData.Instance.GetFriendsAll());
        // The cap is checked before any state changes. With a limit of 50 and 50 friends, the hint
        // is shown and nothing is sent.
        if (MyFriends.Count >= MyFriendSumLimit) {
            LightHintMgr.Instance.ShowPopup(4010);
            return;
        }

        IsAdd = true;

        // 添加好友成功之后，需要修改好友、热门、推荐标签
        MyUserInfo = GetComponent<PersonProperty>().RectData.playDT;
        // The player leaves the recommended ID list and the cell's buttonType becomes 3 before the
        // server answers, so the buttons swap at once.
        if (GetComponentInParent<FriendsSystem>().allRecomsIDList.Contains(MyUserInfo.userId)) {
            GetComponentInParent<FriendsSystem>().allRecomsIDList.Remove(MyUserInfo.userId);
        }
        GetComponent<PersonProperty>().RectData.buttonType = 3;
        haveFollowButton.SetActive(true);
        followBackGround.SetActive(false);

        SendFriendData(2, MyUserInfo.userId, "friend_edit");
    }

    #region NetWork

    // 发送添加好友数据
    void SendFriendData(int Type, long UserId, string FaceName) {
        FriendInfoReceive sendData = new FriendInfoReceive() {
            type = Type,
            userId = UserId
        };
        string sendStr = JsonUtility.ToJson(sendData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), FaceName, sendStr, GetFriendData);
    }

    // 接收添加好友数据
    void GetFriendData(BackBean ReceivetData) {
        // 接收添加好友数据的时候，添加好友成功前提下，进行ui的修改，们分三种情况进行分析
        // ①取消关注
        // ②增加关注
        // ③取消-增加-关注
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) {
            return;
        }

        FriendInfoBack tInfoBack = JsonUtility.FromJson<FriendInfoBack>(ReceivetData.backStr);

        // Only state 1 changes anything here. Any other state leaves the UI as the click handler
        // already set it.
        if (tInfoBack.state == 1) {
            if (IsAdd) {
                /// 操作好友单列显示
                MarkBool MyMarkBool = new MarkBool {
                    playDT = MyUserInfo,
                    inGroup = 1,
                    buttonType = 2,
                    isFBFriend = false
                };

                // 刷新好友ui   
                ControlFriendList MyList = GetComponentInParent<FriendsSystem>().friendList.GetComponent<ControlFriendList>();
                List<MarkBool> saveList = MyList.saveList;
                saveList.Add(MyMarkBool);

                // 添加本地数据存储
                PlayerData.Instance.AddFriends(MyUserInfo);

                // The list is rebuilt only while it holds fewer than 10 entries. Adding a ninth
                // friend gives a count of 9 and triggers Init, while the tenth and later friends
                // do not.
                if (saveList.Count < 10) {
                    MyList.Init(saveList);
                }

                GetComponentInParent<FriendsSystem>().noFriendText.SetActive(saveList.Count == 0);
                GetComponentInParent<FriendsSystem>().bottomGroup.SetActive(!(saveList.Count == 0));
            } else {
                // 添加历史
                GetComponentInParent<FriendsSystem>().hotList.GetComponent<ControlHotList>().AddHistory(GetComponent<PersonProperty>().RectData);

                // 删除本地数据存储
                PlayerData.Instance.RemoveFriends(MyUserInfo);

                // 刷新ui
                FriendsSystem mySystem = GetComponentInParent<FriendsSystem>(); //好友系统
                // The empty-list text appears only when both the Facebook friend list and the
                // regular friend list in PlayerData are empty after the removal.
                if (new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll()).Count == 0 && new List<PlayerBean>(PlayerData.Instance.GetFriendsAll()).Count == 0) {
                    mySystem.noFriendText.SetActive(true);
                    mySystem.bottomGroup.SetActive(false);
                }

                ControlFriendList MyList = GetComponentInParent<ControlFriendList>(); //好友列表
                MyList.RemoveCell(transform as RectTransform);
            }
        }
    }

    #endregion

    public void SkipToUserInfo()
    {
        MusicManager.Instance.PlayPress();

        PlayerBean tCurrentPlayBean = GetComponent<PersonProperty>().RectData.playDT;

        // The player's own cell opens the self blog panel, and any other player opens the
        // other-user panel initialised with that player.
        if (tCurrentPlayBean.userId == PlayerData.Instance.UserId)
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<SelfDesignBlogMgr>();
        }
        else
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<OtherDesignBlogMgr>().Init(tCurrentPlayBean);
        }
    }
}
