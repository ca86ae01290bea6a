/*
 * Shows a player's content as a paged, recycled scroll list built on UILoopPlus. Init resets state
 * for a new player and asks "content_related" for the full id list. Ids are then fetched in pages
 * of RequestCount, and each reply is deduplicated into MyCircleList. The first reply builds the
 * loop view, and when the base class asks for more cells, AddCellFunc requests the next page.
 * CirclePoint marks how many ids have been requested so far.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class WorksListCtrl : UILoopPlus<ContentBean>
{
    [SerializeField]
    private GameObject CellPrefab;    //预制件
    [SerializeField]
    private RectTransform CellsPanel;

    private List<long> MyCircleIdList;    //ID数组      
    private List<ContentBean> MyCircleList;    //数组 
    private int CirclePoint;    //索引值
    private bool IsInit;

    private PlayerBean MyUserInfo;
    /// <summary>
    /// Page size: at most ten ids go into one content request.
    /// </summary>
    private readonly int RequestCount = 10;


    #region MonoBehaviour

    private void Update()
    {
        // Runs the base class's per-frame logic each frame.
        BaseUpdate();
    }

    #endregion


    #region 对外借口

    /// <summary>
    /// 初始化作品列表
    /// </summary>
    public void Init(PlayerBean UserInfo)
    {
        // This is a reference comparison, so calling Init again with the same PlayerBean object
        // keeps the current list and sends no request.
        if (MyUserInfo != UserInfo)
        {
            MyUserInfo = UserInfo;
            CirclePoint = 0;
            IsInit = true;

            if (MyCircleIdList != null)
            {
                MyCircleIdList.Clear();
            }
            else
            {
                MyCircleIdList = new List<long>();
            }
            if (MyCircleList != null)
            {
                MyCircleList.Clear();
            }
            else
            {
                MyCircleList = new List<ContentBean>();
            }
            // Lists are cleared before the id request, so ids and contents from the previous
            // player are not mixed in.
            RequestCircleIdList();
        }
    }

    /// <summary>
    /// 快速滑动到最顶部
    /// </summary>
    public void ToTop()
    {
        SpeedinessStart(0);
    }

    /// <summary>
    /// 清理显示
    /// </summary>
    public void Clean()
    {
        // Clearing MyUserInfo makes the next Init reload, even for the same player.
        MyUserInfo = null;
        CleanCell();
    }

    #endregion


    #region 抽象函数定义

    protected override RectTransform CreateCellFunc(ContentBean CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform MyRt;
        // A recycled cell is rebound to the new data and moved under CellsPanel; otherwise a new
        // prefab instance is created there.
        if (LowCellRt != null)
        {
            MyRt = LowCellRt;
            MyRt.GetComponent<CircleOfFriendGroupCtr>().CheckGroup(CellData, MyUserInfo);
            MyRt.SetParent(CellsPanel);
        }
        else
        {
            MyRt = Instantiate(CellPrefab, CellsPanel).GetComponent<RectTransform>();
            MyRt.GetComponent<CircleOfFriendGroupCtr>().CheckGroup(CellData, MyUserInfo);
        }
        return MyRt;
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        // Children are gathered first and destroyed afterwards, so destruction happens outside the
        // Transform enumeration.
        List<RectTransform> list = new List<RectTransform>();
        foreach (RectTransform item in CellsPanel)
        {
            list.Add(item);
        }
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<ContentBean> CellList)
    {
        // CellList is ignored; the next page is requested, and its reply fills MyCircleList.
        RequestCircleList();
    }

    #endregion


    #region 数据请求相关

    /// <summary>
    /// 请求IDlist
    /// </summary>
    private void RequestCircleIdList()
    {
        ContentInfoReceive RequestData = new ContentInfoReceive
        {
            type = 2,
            down = true,
            self = true,
            userId = MyUserInfo.userId,
            time = 0,
            month = 0,
            ids = new long[0]
        };
        string JsonStr = JsonUtility.ToJson(RequestData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "content_related", JsonStr, ReceiveCircleIdList);
    }
    /// <summary>
    /// ReceiveIDlist
    /// </summary>
    private void ReceiveCircleIdList(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) { return; }

        ContentInfoBack BackData = JsonUtility.FromJson<ContentInfoBack>(ReceiveData.backStr);
        MyCircleIdList.AddRange(BackData.ids);
        RequestCircleList();
    }


    /// <summary>
    /// 请求数组
    /// </summary>
    private void RequestCircleList()
    {
        // Nothing is sent when no ids are loaded or every id has already been requested.
        if (MyCircleIdList.Count == 0 || CirclePoint >= MyCircleIdList.Count)
        {
            return;
        }

        ContentInfoReceive RequestData = new ContentInfoReceive
        {
            type = 1,
            down = false,
            self = true,
            userId = MyUserInfo.userId,
            time = 0,
            month = 0
        };

        // Example: with 25 ids and CirclePoint 20, 25 is less than 30, so the last 5 ids are sent
        // and CirclePoint becomes 25; the next call then returns early.
        if (MyCircleIdList.Count >= CirclePoint + RequestCount)
        {
            RequestData.ids = new long[RequestCount];
            MyCircleIdList.CopyTo(CirclePoint, RequestData.ids, 0, RequestCount);
            CirclePoint += RequestCount;
        }
        else
        {
            RequestData.ids = new long[MyCircleIdList.Count - CirclePoint];
            MyCircleIdList.CopyTo(CirclePoint, RequestData.ids, 0, MyCircleIdList.Count - CirclePoint);
            CirclePoint = MyCircleIdList.Count;
        }

        string JsonStr = JsonUtility.ToJson(RequestData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "content_related", JsonStr, ReceiveCircleList);
    }

    /// <summary>
    /// 接收数组
    /// </summary>
    private void ReceiveCircleList(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) { return; }

        ContentInfoBack BackData = JsonUtility.FromJson<ContentInfoBack>(ReceiveData.backStr);

        for (int i = 0; i < BackData.contents.Length; i++)
        {
            ContentBean Bean = JsonUtility.FromJson<ContentBean>(BackData.contents[i]);
            // Contents are deduplicated by contentId, so a repeated page adds nothing twice.
            if (!MyCircleList.Exists(Cell => Cell.contentId == Bean.contentId))
            {
                MyCircleList.Add(Bean);
            }
        }

        foreach (var item in BackData.liked)
        {
            // Every id in liked is registered with PlayerData.
            PlayerData.Instance.AddLikeList(item);
        }

        // Only the first page after Init builds the view; later pages are appended to the same
        // list object that was passed to InitUILoop.
        if (IsInit)
        {
            InitUILoop(MyCircleList);
            IsInit = false;
        }
    }

    #endregion
}
