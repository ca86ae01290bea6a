/*
 * Drives a looping scroll list of one player's designs. When the player changes, Init resets state
 * and requests the player's design ids (type 3). The ids are sorted in descending order and
 * requested in pages of up to RequestCount (type 2). Each page is appended to MyDesignList. The
 * first page starts the loop, and AddCellFunc fetches the next page. Cells are recycled in
 * CreateCellFunc, and every CellsPanel child is destroyed in CleanCellFunc.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using XLua;

[Hotfix]
public class WorksGridCtrl : UILoopPlus<DesignBean> {

    [SerializeField] private GameObject CellPrefab;
    [SerializeField] private RectTransform CellsPanel;
    private List<long> MyDesignIdList;
    private List<DesignBean> MyDesignList;
    /// <summary>
    /// Index in MyDesignIdList of the next id to request.
    /// </summary>
    private int DesignPoint;
    /// <summary>
    /// True from Init until the first page of designs arrives.
    /// </summary>
    private bool IsInit;
    private PlayerBean MyUserInfo;
    private const int RequestCount = 36;

    private void Update() {
        BaseUpdate();
    }

    public void Init(PlayerBean UserInfo) {
        // This is a reference comparison, so passing the same player object again reloads nothing.
        // Clean nulls MyUserInfo, so the next Init always reloads.
        if(MyUserInfo != UserInfo) {
            MyUserInfo = UserInfo;
            DesignPoint = 0;
            IsInit = true;
            if (MyDesignList != null) {
                MyDesignList.Clear();
            } else {
                MyDesignList = new List<DesignBean>();
            }
            RequestDesignIdList();
        }
    }

    public void ToTop() {
        SpeedinessStart(0);
    }

    /// <summary>
    /// Clean UI
    /// </summary>
    public void Clean() {
        MyUserInfo = null;
        CleanCell();
    }

    protected override RectTransform CreateCellFunc(DesignBean CellData, RectTransform ParentRt, RectTransform LowCellRt) {
        RectTransform MyTran;
        // A recycled cell is re-initialised with the new design and moved back under CellsPanel.
        if (LowCellRt != null) {
            MyTran = LowCellRt;
            MyTran.GetComponent<WorksGridCell>().Init(MyUserInfo,CellData);
            MyTran.SetParent(CellsPanel);
        } else {
            MyTran = Instantiate(CellPrefab, CellsPanel).GetComponent<RectTransform>();
            MyTran.GetComponent<WorksGridCell>().Init(MyUserInfo, CellData); 
        }
        return MyTran;
    }

    protected override void CleanCellFunc(RectTransform ParentRt) {      
        var MyWaitCleanList = new List<RectTransform>();
        foreach (RectTransform Child in CellsPanel) {
            MyWaitCleanList.Add(Child);
        }
        for (int i = 0; i < MyWaitCleanList.Count; ++i) {
            Destroy(MyWaitCleanList[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<DesignBean> CellList) {
        // CellList is ignored. The next page is appended to MyDesignList, the same list object
        // that was passed to InitUILoop.
        RequestDesignList();
    }

    /// <summary>
    /// Request works id list
    /// </summary>
    private void RequestDesignIdList() {
        var MyData = new GameInfoReceive { type = 3, valueId = MyUserInfo.userId, ids = new long[] { } };
        string MyReceiveStr = JsonUtility.ToJson(MyData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", MyReceiveStr, ReceiveDesignIdList);
    }

    /// <summary>
    /// Works id list request succeed
    /// </summary>
    private void ReceiveDesignIdList(BackBean ReceiveData) {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) {
            return;
        }
        var MyReceiveData = JsonUtility.FromJson<GameInfoBack>(ReceiveData.backStr);
        // Negating each id gives descending order, so the largest ids are requested first.
        MyDesignIdList = MyReceiveData.ids.OrderBy(Current => -Current).ToList();
        RequestDesignList();
    }

    /// <summary>
    /// Request works info
    /// </summary>
    private void RequestDesignList() {
        // Nothing is sent when there are no ids or every page has already been requested.
        if (MyDesignIdList.Count == 0 || DesignPoint >= MyDesignIdList.Count) {
            return;
        }
        var MyReceiveData = new GameInfoReceive();
        MyReceiveData.type = 2;
        MyReceiveData.valueId = MyUserInfo.userId;
        // With 80 ids, DesignPoint goes 0, 36, 72, and the last 8 move it to 80. Later calls then
        // return early.
        if (MyDesignIdList.Count >= DesignPoint + RequestCount) {
            MyReceiveData.ids = new long[RequestCount];
            MyDesignIdList.CopyTo(DesignPoint, MyReceiveData.ids, 0, RequestCount);
            DesignPoint += RequestCount;
        } else {
            MyReceiveData.ids = new long[MyDesignIdList.Count - DesignPoint];
            MyDesignIdList.CopyTo(DesignPoint, MyReceiveData.ids, 0, MyDesignIdList.Count - DesignPoint);
            DesignPoint = MyDesignIdList.Count;
        }
        string MyReceiveStr = JsonUtility.ToJson(MyReceiveData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", MyReceiveStr, ReceiveDesignList);
    }

    /// <summary>
    /// Works info request succeed
    /// </summary>
    private void ReceiveDesignList(BackBean ReceiveData) {
        // DesignPoint advanced when the request was sent, so a failed reply leaves that page out
        // of the list.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) {
            return;
        }
        var BackData = JsonUtility.FromJson<GameInfoBack>(ReceiveData.backStr);
        // Within a page, designs from the initial mission go last. The rest are sorted so the
        // longest remaining vote time comes first.
        var MyDesignOrderList = BackData.designs.OrderBy(Current => Current.missionId == DesignEnteredPanel.Init_Design_Missionid ? 1 : 0).ThenBy(Current => -MissionTool.GetVoteTimeRemaining(MissionMeta.Get(Current.missionId))).ToList();
        MyDesignList.AddRange(MyDesignOrderList);
        // Only the first page starts the loop. Later pages are just appended.
        if (IsInit) {
            InitUILoop(MyDesignList);
            IsInit = false;
        }
    }
}
