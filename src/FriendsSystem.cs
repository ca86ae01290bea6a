/*
 * Drives a two-tab friends panel: the first tab lists friends, the second lists recommended
 * players followed by recent ones. SkipShow picks the opening tab, moves both scroll contents back
 * to the top and starts both loads. Each load is an asynchronous NetworkClient request whose
 * callback parses the JSON reply, wraps the players as MarkBool rows with PackPlayDT and passes
 * them to the list control's Init. The hot tab chains its requests: a friend_edit type 5 reply
 * fills historyList, then player details come from game_info, either for the next ten cached IDs
 * in allRecomsIDList or after a friend_edit type 4 reply refills that cache. Update turns a press,
 * a pull of the content below -100 and a release into a reload of the selected tab.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FriendsSystem : MonoBehaviour, IPanelUIBase
{
    public Text firstText;
    public GameObject firstImage;
    public Text secondText;
    public GameObject secondImage;
    public Color selectColor;
    public Color noSelectColor;
    public GameObject friendList;
    public GameObject hotList;
    public RectTransform friendParent;
    public RectTransform hotParent;

    /// <summary>
    /// Selected tab, 1 for the friend tab and 2 for the hot tab; ChangeClick and the release branch
    /// of Update read it.
    /// </summary>
    private int checkGroup = 1;
    public GameObject loadingCircle;
    public GameObject noFriendText;
    public GameObject bottomGroup;
    public GameObject historyTop;
    public GameObject historyBottom;
    public GameObject addFBFriend;

    private int stayGroup;


    /// <summary>
    /// Rows for the hot tab, with recommended players first and history after. GetHotList recreates
    /// it on each reply, so a refresh replaces the rows instead of appending. It is null until
    /// then, so both game_info callbacks depend on GetHotList having run first.
    /// </summary>
    private List<MarkBool> totleHotList;
    private List<PlayerBean> historyList = new List<PlayerBean>();
    /// <summary>
    /// Recommended user IDs not yet fetched. Each game_info reply drops up to ten from the front,
    /// and the rest stay for later refreshes.
    /// </summary>
    public List<long> allRecomsIDList = new List<long>();
    private List<PlayerBean> recomsIDList = new List<PlayerBean>();
    /// <summary>
    /// Set on each press and cleared by ChangeClick and by a triggered reload, so one press fires
    /// at most one reload.
    /// </summary>
    private bool canFrash;

    /// <summary>
    /// Scroll content of the tab that was visible at the last press; Update places the loading
    /// circle relative to it while dragging.
    /// </summary>
    private RectTransform activeParent;
    /// <summary>
    /// Runs when the panel is shown. The hot tab opens only when the user has no friends, no
    /// Facebook friends and no Facebook login; otherwise the friend tab opens. Both lists load
    /// every time, whichever tab is shown.
    /// </summary>
    public void SkipShow()
    {

        Debug.Log("SkipShow");

        NoviceBootMgr.Instance.ShowPopup(6);
        // The add-Facebook-friend entry is shown only when a Facebook ID is logged in.
        addFBFriend.SetActive(!string.IsNullOrEmpty(FBTools.Instance.LoginFbId));
        if (new List<PlayerBean>(PlayerData.Instance.GetFriendsAll()).Count == 0 &&
            new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll()).Count == 0 &&
            string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            ClickSecondButton();
        }
        else
        {
            ClickFistButton();
        }
        // A y of 0 puts both contents at the top, above the -100 pull threshold that Update
        // checks.
        friendParent.anchoredPosition = new Vector2(friendParent.anchoredPosition.x, 0);
        hotParent.anchoredPosition = new Vector2(hotParent.anchoredPosition.x, 0);
        GetFollowData();
        GetHotData();
    }

    public void BackHide()
    {
        Debug.Log("BackHide");
    }

    public void SkipHide()
    {

        Debug.Log("SkipHide");
    }

    public void BackShow()
    {

        Debug.Log("BackShow");
    }

    /// <summary>
    /// Selects the friend tab. SkipShow calls it too, so the press sound also plays on opening.
    /// </summary>
    public void ClickFistButton()
    {
        MusicManager.Instance.PlayPress();
        stayGroup = checkGroup = 1;
        ChangeClick();
    }

    public void GetFollowData()
    {
        FriendInfoReceive recive = new FriendInfoReceive()
        {
            type = 1,
            userId = 0
        };
        string str = JsonUtility.ToJson(recive);
        // The reply is handled later in GetFollowDataBackAction. A failed request returns early
        // and leaves the list as it was.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "friend_edit", str, GetFollowDataBackAction);
    }

    /// <summary>
    /// Builds the friend-tab rows with Facebook friends first, then the other friends, each block
    /// sorted by exp from highest. All rows get group 1 and button type 2, and only the Facebook
    /// rows have isFBFriend set. An empty result shows the no-friends text and hides the bottom
    /// group.
    /// </summary>
    public void GetFollowDataBackAction(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        ControlFriendList control = friendList.GetComponent<ControlFriendList>();
        List<MarkBool> list = new List<MarkBool>();
        FriendInfoBack back = JsonUtility.FromJson<FriendInfoBack>(ReceivetData.backStr);
        //为FaceBook好友做处理
        List<PlayerBean> faceBookList = back.fbFriends.Length > 0
            ? back.fbFriends.ToList()
            : new List<PlayerBean>();
        list.AddRange(PackPlayDT(SortFriends(faceBookList), 1, 2, true));
        //身边好友
        List<PlayerBean> myFriends = back.friends.Length > 0 ? back.friends.ToList() : new List<PlayerBean>();
         list.AddRange(PackPlayDT(SortFriends(myFriends), 1, 2, false));
        noFriendText.SetActive(list.Count == 0);
        bottomGroup.SetActive(!(list.Count==0));
        control.Init(list);
    }


    /// <summary>
    /// Asked by a list scrolled to its end. The friend list comes whole from friend_edit type 1,
    /// so there is no further page; only a reload fetches it again.
    /// </summary>
    public void HotOrRecom(string listName, bool reload)
    {
        // Calls with any other list name, or without reload, do nothing.
        if (reload && listName == "friendList")
        {
            GetFollowData();
        }
    }

    /// <summary>
    /// Selects the hot tab without requesting data; its rows come from loads started by SkipShow or
    /// by a pull refresh.
    /// </summary>
    public void ClickSecondButton()
    {
        MusicManager.Instance.PlayPress();

        stayGroup = checkGroup = 2;
        ChangeClick();
    }

    private void GetHotData()
    {
        FriendInfoReceive recive = new FriendInfoReceive()
        {
            type = 5,
            userId = 0,
        };
        string str = JsonUtility.ToJson(recive);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "friend_edit", str, GetHotList);
    }

    /// <summary>
    /// A null history becomes an empty list, and an empty history also hides both history headers.
    /// </summary>
    private void GetHotList(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        FriendInfoBack back = JsonUtility.FromJson<FriendInfoBack>(ReceivetData.backStr);
        //历史玩家
        historyList = back.history == null ? new List<PlayerBean>() : new List<PlayerBean>(back.history);
        
        totleHotList = new List<MarkBool>();
        historyTop.SetActive(!(historyList.Count == 0));
        historyBottom.SetActive(!(historyList.Count == 0));
        //推荐的玩家
        if (allRecomsIDList.Count >= 10)
        {
            // With ten or more cached IDs, the next ten are fetched directly. For example, with 23
            // cached, IDs 0-9 are requested and the reply leaves 13, so the next refresh takes
            // this path again. After that 3 remain, and the refresh after that requests a new ID
            // list.
            GameInfoReceive recive = new GameInfoReceive()
            {
                type = 1,
                valueId = PlayerData.Instance.UserId,
                ids = allRecomsIDList.GetRange(0,10).ToArray()
            };
            string str = JsonUtility.ToJson(recive);
            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", str,
                IdleGetRecomsPlayerBean);
        }
        else
        {
            // With fewer than ten cached IDs, a new ID list is fetched, and it replaces the cache.
            SendRecomsReq();
        }
    }

    /// <summary>
    /// Reply for the direct path. It removes the ten requested IDs, adds the players sorted by exp
    /// as group 1 with button type 1, then adds the history reversed as group 2. The reversal is
    /// done in place, but GetHotList replaces historyList on each load.
    /// </summary>
    private void IdleGetRecomsPlayerBean(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        GameInfoBack back = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        allRecomsIDList.RemoveRange(0,10);
        totleHotList.AddRange(PackPlayDT(SortFriends(new List<PlayerBean>(back.players)), 1, 1, false));
        historyList.Reverse();
        totleHotList.AddRange(PackPlayDT(historyList, 2, 1, false));
        ControlHotList control = hotList.GetComponent<ControlHotList>();
        control.RowNum = 30;
        control.Init(totleHotList);
    }

    private void SendRecomsReq()
    {
        FriendInfoReceive recive = new FriendInfoReceive()
        {
            type = 4,
            userId = 0
        };
        string str = JsonUtility.ToJson(recive);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "friend_edit", str, GetRecomsListID);
    }

    /// <summary>
    /// Replaces the cache with the returned IDs, then removes players already in history, Facebook
    /// friends, friends and the user's own ID, so none of them is recommended. The filtered list,
    /// even when empty, is always passed to SendRecomsUserDataReq.
    /// </summary>
    private void GetRecomsListID(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        FriendInfoBack back = JsonUtility.FromJson<FriendInfoBack>(ReceivetData.backStr);

        allRecomsIDList = back.recoms.Length == 0 ? new List<long>() : new List<long>(back.recoms);
        if (allRecomsIDList.Count > 0)
        {
            RemoveEqual(allRecomsIDList, historyList);
            RemoveEqual(allRecomsIDList, new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll()));
            RemoveEqual(allRecomsIDList, new List<PlayerBean>(PlayerData.Instance.GetFriendsAll()));
            if (allRecomsIDList.Contains(PlayerData.Instance.UserId))
            {
                allRecomsIDList.Remove(PlayerData.Instance.UserId);
            }
        }
        SendRecomsUserDataReq(allRecomsIDList);
    }

    /// <summary>
    /// Removes every entry in checkList that equals any player's userId, duplicates included. i--
    /// re-checks the slot that the removal shifted into. For example, [5,7,7,9] with a player of id
    /// 7: index 1 is removed, i goes back to 1 and finds the second 7, which is removed too,
    /// leaving [5,9].
    /// </summary>
    private void RemoveEqual(List<long> checkList, List<PlayerBean> desList)
    {
        foreach (var playerBean in desList)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                if (playerBean.userId == checkList[i])
                {
                    checkList.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Requests at most the first ten IDs. Mathf.Min keeps GetRange in range when fewer remain, and
    /// with none left an empty ids array is sent.
    /// </summary>
    private void SendRecomsUserDataReq(List<long> recomsID)
    {
        GameInfoReceive recive = new GameInfoReceive()
        {
            type = 1,
            valueId = PlayerData.Instance.UserId,
            ids = recomsID.GetRange(0,Mathf.Min(recomsID.Count,10)).ToArray()
        };
        string str = JsonUtility.ToJson(recive);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", str, GetUserData);
    }

    /// <summary>
    /// Reply for the fresh-list path. It appends the recommended players, then the history in the
    /// order it arrived, without reversing it.
    /// </summary>
    private void GetUserData(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        GameInfoBack back = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        // Min guards short lists: with 4 IDs left it removes 4, not 10.
        allRecomsIDList.RemoveRange(0,Mathf.Min(allRecomsIDList.Count,10));
        totleHotList.AddRange(PackPlayDT(SortFriends(new List<PlayerBean>(back.players)), 1, 1, false));
        totleHotList.AddRange(PackPlayDT(historyList, 2, 1, false));
        ControlHotList control = hotList.GetComponent<ControlHotList>();
        control.RowNum = 30;
        control.Init(totleHotList);

    }



    /// <summary>
    /// Wraps each player in a MarkBool row carrying the given group, button type and Facebook flag.
    /// Input order is kept, and an empty input gives an empty list.
    /// </summary>
    private List<MarkBool> PackPlayDT(List<PlayerBean> get, int InGroup, int ButtonType,bool inFaceBook)
    {
        List<MarkBool> DTlist = new List<MarkBool>();
        foreach (var item in get)
        {
            MarkBool DT = new MarkBool();
            DT.playDT = item;
            DT.inGroup = InGroup;
            DT.buttonType = ButtonType;
            DT.isFBFriend = inFaceBook;
            DTlist.Add(DT);

        }
        return DTlist;
    }

    /// <summary>
    /// Returns a new list ordered by exp from highest. OrderByDescending is stable, so players with
    /// equal exp keep their input order.
    /// </summary>
    private List<PlayerBean> SortFriends(List<PlayerBean> playerList)
    {
        playerList = playerList.OrderByDescending(item => item.exp).ToList();
        return playerList;
    }


    /// <summary>
    /// Applies checkGroup to both tabs. The selected tab's label gets selectColor and bold, and its
    /// marker and list are shown; the other tab gets noSelectColor, normal weight, and hidden
    /// marker and list.
    /// </summary>
    private void ChangeClick()
    {
        firstText.color = checkGroup == 1 ? selectColor : noSelectColor;
        firstImage.SetActive(checkGroup == 1);
        firstText.fontStyle = checkGroup == 1 ? FontStyle.Bold : FontStyle.Normal;
        friendList.SetActive(checkGroup == 1);
        secondText.color = checkGroup == 2 ? selectColor : noSelectColor;
        secondImage.SetActive(checkGroup == 2);
        secondText.fontStyle = checkGroup == 2 ? FontStyle.Bold : FontStyle.Normal;
        hotList.SetActive(checkGroup == 2);
        // After a tab change, a reload needs a fresh press.
        canFrash = false;
    }


    /// <summary>
    /// Pull-to-refresh over the visible list, driven by the mouse or the primary touch.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            canFrash = true;
            activeParent = friendList.activeSelf ? friendParent : hotParent;
            // Resets the circle's position at each press, before any drag moves it.
            loadingCircle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1200);
        }

        if (Input.GetMouseButton(0))
        {
            // The circle shows only while a visible content is pulled more than 100 units below
            // its top, and only after a press has set activeParent.
            if (((friendParent.gameObject.activeInHierarchy && friendParent.anchoredPosition.y < -100) || (hotParent.gameObject.activeInHierarchy && hotParent.anchoredPosition.y < -100)) && activeParent != null)
            {
                // The circle follows the pull. For example, with content y at -201, its y is (881
                // - 201) / 2 + 280 = 620. It spins at 360 degrees per second while shown.
                loadingCircle.GetComponent<RectTransform>().anchoredPosition = new Vector2(activeParent.anchoredPosition.x, (881 + activeParent.anchoredPosition.y) / 2+280);
                loadingCircle.transform.localRotation *= Quaternion.AngleAxis(Time.deltaTime * -360, Vector3.forward);
                if (!loadingCircle.activeSelf)
                {
                    loadingCircle.SetActive(true);
                }
            }
            else
            {
                if (loadingCircle.activeSelf)
                {
                    loadingCircle.SetActive(false);
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            loadingCircle.SetActive(false);
            // A release with either content past -100 reloads only the selected tab, and canFrash
            // limits this to once per press.
            if (friendParent.anchoredPosition.y < -100 || hotParent.anchoredPosition.y < -100)
            {
                if (canFrash)
                {
                    canFrash = false;
                    if (checkGroup == 1)
                    {
                        GetFollowData();
                    }
                    else
                    {
                        GetHotData();
                    }
                }
            }
        }

    }



}

/// <summary>
/// Row data for the list controls: the player plus the group, button type and Facebook flag from
/// PackPlayDT. Here group 1 holds friends or recommended players and group 2 holds history; button
/// type 2 marks friend-tab rows and 1 hot-tab rows.
/// </summary>
public class MarkBool
{
    public PlayerBean playDT;
    public int inGroup;
    public int buttonType;
    public bool isFBFriend;
}


/// <summary>
/// After each frame's movement, copies ocObj's world position. Above a y of 1659 the object stays
/// pinned at 1659, keeping its own x and setting z to 0.
/// </summary>
public class HitstroyLabelFollowFunc : MonoBehaviour
{
    public Transform ocObj;
    private void LateUpdate()
    {
        if(ocObj.position.y > 1659f)
        {
            transform.position = new Vector3(transform.position.x, 1659f);
        }
        else
        {
            transform.position = ocObj.position;
        }  
    }
}
