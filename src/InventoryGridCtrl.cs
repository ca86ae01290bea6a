/*
 * Feeds a player's stock list into a looped grid built on UILoopPlus, whose BaseUpdate runs every
 * frame. Init loads the list once per player and passes it to InitUILoop. The current user's list
 * comes from PlayerData, and any other user's list comes from a network request. The base class
 * then calls CreateCellFunc to build or reuse cells and CleanCellFunc to clear them. Clean forgets
 * the player so the next Init reloads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

[Hotfix]
public class InventoryGridCtrl : UILoopPlus<StockBean>
{
    [SerializeField]
    private GameObject CellPrefab;
    [SerializeField]
    private RectTransform CellsPanel;
    
    private PlayerBean MyUserInfo;
    private List<StockBean> MyStockList;
    
    private void Update()
    {
        BaseUpdate();
    }

    public void Init(PlayerBean UserInfo)
    {
        // A reference comparison: passing the same PlayerBean again skips the reload, and Clean
        // sets MyUserInfo to null so the next Init always loads.
        if (MyUserInfo != UserInfo)
        {
            MyUserInfo = UserInfo;

            if (UserInfo.userId == PlayerData.Instance.UserId)
            {
                // Sorting by negated time puts the newest stock first, with ties ordered by
                // ascending itemId.
                MyStockList = (from Current in PlayerData.Instance.GetStockAll()
                               orderby -Current.time ascending, Current.itemId ascending
                               select Current).ToList();
                InitUILoop(MyStockList);
            }
            else
            {
                RequestStockList();
            }
        }
    }
    public void ToTop()
    {
        SpeedinessStart(0f);
    }

    public void Clean()
    {
        MyUserInfo = null;
        CleanCell();
    }

    protected override RectTransform CreateCellFunc(StockBean CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform CellRt;
        // A LowCellRt handed over by the base class is reinitialized and reparented instead of
        // being instantiated. Counts show only for the current user's own inventory; badges always
        // show.
        if (LowCellRt != null)
        {
            CellRt = LowCellRt;
            CellRt.GetComponent<InventoryGridCell>().Init(CellData, MyUserInfo.userId == PlayerData.Instance.UserId,true);
            CellRt.SetParent(CellsPanel);
        }
        else
        {
            CellRt = Instantiate(CellPrefab, CellsPanel).GetComponent<RectTransform>();
            CellRt.GetComponent<InventoryGridCell>().Init(CellData, MyUserInfo.userId == PlayerData.Instance.UserId,true);
        }

        return CellRt;
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        List<RectTransform> CellList = new List<RectTransform>();
        // Every child of CellsPanel is destroyed regardless of ParentRt.
        foreach (RectTransform ChildRt in CellsPanel)
        {
            CellList.Add(ChildRt);
        }
        for (int i = 0; i < CellList.Count; i++)
        {
            Destroy(CellList[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<StockBean> CellList)
    {

    }

    private void RequestStockList()
    {
        // A type 4 request for the viewed user's stock, sent under the current user's id;
        // ReceiveStockList handles the reply.
        GameInfoReceive SendInfo = new GameInfoReceive {
            type = 4,
            valueId = MyUserInfo.userId,
            ids = new long[] { }
        };
        string SendStr = JsonUtility.ToJson(SendInfo);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", SendStr, ReceiveStockList);
    }

    private void ReceiveStockList(BackBean ReceiveData)
    {
        // A failed request leaves the grid unchanged.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
            return;
        
        GameInfoBack ReceiveInfo = JsonUtility.FromJson<GameInfoBack>(ReceiveData.backStr);
        MyStockList = (from Current in ReceiveInfo.stocks
                       orderby -Current.time ascending, Current.itemId ascending
                       select Current).ToList();
        InitUILoop(MyStockList);
    }
}
