/****************************************************
    文件：ControlHotList.cs
	功能：最热排行榜+最近聊天 控制
*****************************************************/
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using xk_System.Debug;

/// <summary>
/// Drives a two-section friend list and a chat scroll view. Init hands a list of entries to the
/// loop base class, which builds cells through CreateCellFunc and clears them through
/// CleanCellFunc. Entries with inGroup 1 are placed under desParent, and every other entry goes
/// under desParentSencond. AddHistory edits the shared hotList, then rebuilds through Init.
/// ToHistoryLabel runs a coroutine that scrolls the chat content until labelObj reaches a fixed
/// screen band.
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class ControlHotList:UILoopPlus<MarkBool> {
    //名单tab 绑定
    public GameObject personPerfabe;
    public RectTransform desParent;
    public RectTransform desParentSencond;
    /// <summary>
    /// Init stores the caller's list itself, not a copy, so AddHistory also changes the caller's
    /// list.
    /// </summary>
    List<MarkBool> hotList = new List<MarkBool>();//目前控制列表
    /*----------------聊天部分----------------*/
    public Transform labelObj;
    public GameObject ViewPort;
    public RectTransform cententRect; //对话框基点
    void Update()
    {
        BaseUpdate();
    }
    public void Init(List<MarkBool> getData) {
        // Cleaning runs before InitUILoop, so cells from the previous list do not stay next to the
        // rebuilt ones.
        hotList = getData;
        CleanRt();
        //创建滚动组件
        InitUILoop(getData);
    }
    protected override RectTransform CreateCellFunc(MarkBool CellData, RectTransform ParentRt, RectTransform LowCellRt) {
        if (LowCellRt == null) { //创建一个新的Cell
            RectTransform CellRt;
            if (CellData.inGroup == 1)
            {
                CellRt = Instantiate(personPerfabe, desParent).GetComponent<RectTransform>();
            }
            else {
                CellRt = Instantiate(personPerfabe, desParentSencond).GetComponent<RectTransform>();
            }
            CellRt.GetComponent<PersonProperty>().ChangePlayer(CellData,2);
            CellRt.localScale = new Vector3(1f, 1f, 1f);
            return CellRt;
        }
        else
        {
            // A reused cell can move between sections, so it is refilled and then re-parented by
            // the same inGroup rule used for new cells.
            RectTransform CellRt = LowCellRt;

            //赋值;
            CellRt.GetComponent<PersonProperty>().ChangePlayer(CellData,2);
            //刷新父节点;
            if (CellData.inGroup == 1)
            {
                CellRt.SetParent(desParent);
            }
            else {
                CellRt.SetParent(desParentSencond);
            }
            return CellRt;
        }
    }
    public void CleanRt() {
        CleanCell();
    }
    /// <summary>
    /// ParentRt is ignored. The children of both section parents are first collected into lists and
    /// then destroyed.
    /// </summary>
    protected override void CleanCellFunc(RectTransform ParentRt) {
        List<RectTransform> Rts = new List<RectTransform>();
        foreach (RectTransform rt in desParent)
        {
            Rts.Add(rt);
        }
        for (int i = 0; i < Rts.Count; i++)
        {
            Destroy(Rts[i].gameObject);
        }
        List<RectTransform> Rts2 = new List<RectTransform>();
        foreach (RectTransform rt in desParentSencond)
        {
            Rts2.Add(rt);
        }
        for (int i = 0; i < Rts2.Count; i++)
        {
            Destroy(Rts2[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<MarkBool> CellList)
    {

    }

    public void ToHistoryLabel() {
        ViewPort.GetComponent<ScrollRect>().inertia = false; //禁止惯性
        Vector3 labelPos = labelObj.position;
        // Positions of 1710 or more scroll the content down. Lower positions scroll it up. Inertia
        // stays off until the coroutine restores it.
        if (labelPos.y >= 1710f)
        {
            StartCoroutine(ScrollUp());
        }
        else
        {
            StartCoroutine(ScrollDown());
        }
    }

    IEnumerator ScrollUp()
    {
        // If labelObj starts between 1710 and 1735, the loop body never runs and inertia comes
        // back at once. At 60 fps the content moves about 33 units a frame.
        while (labelObj.position.y >= 1735f)//调值改位置
        {
            cententRect.anchoredPosition -= new Vector2(0, 2000f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        ViewPort.GetComponent<ScrollRect>().inertia = true; //继续惯性
    }


    IEnumerator ScrollDown()
    {
        while (labelObj.position.y <= 1695f)
        {
            cententRect.anchoredPosition += new Vector2(0, 2000f * Time.deltaTime);
            // StopAllCoroutines also ends this coroutine, so inertia is restored first.
            if (cententRect.anchoredPosition.y - cententRect.sizeDelta.y > 0) {//避免滑动超出
                ViewPort.GetComponent<ScrollRect>().inertia = true; //继续惯性
                StopAllCoroutines();
            }
            yield return new WaitForEndOfFrame();
        }
        ViewPort.GetComponent<ScrollRect>().inertia = true; //继续惯性
    }

    //向历史列表中增加新对话
    public void AddHistory(MarkBool history)
    {
        // A known recent contact is moved to the top of the recent section, after the group-1
        // entries, rather than re-added, so it is never duplicated.
        for (int i =0;i<hotList.Count;i++) {
            // Only entries already in the recent section (group 2) count as known contacts.
            if (hotList[i].playDT.userId == history.playDT.userId && hotList[i].inGroup == 2) {
                //说明该玩家存在，将玩家过往信息移动到顶部
                hotList[i].buttonType = 1;
                MarkBool entry = hotList[i];
                hotList.RemoveAt(i);//删除
                // The insert index is the number of group-1 entries. With 3 of them, the moved
                // entry lands at index 3. This assumes group-1 entries lead the list.
                hotList.Insert(hotList.FindAll(h => h.inGroup == 1).Count, entry);//将移除的项插入到最近玩家的开头
                Init(hotList);
                return;
            }
        }
        history.inGroup = 2;
        history.buttonType = 1;
        history.isFBFriend = false;
        bool noHistory = true;
        for (int j =0;j<hotList.Count;j++) {
            if (hotList[j].inGroup == 2) {
                noHistory = false;
                // With the first recent entry at j=3 and Count=23, 20 entries follow. The new
                // entry goes in at 3, and the last entry is dropped, which keeps 20 recent
                // entries.
                if (hotList.Count - j < 20)//不满20个插入玩家
                {
                    hotList.Insert(j, history);
                    break;
                }
                else {
                    hotList.Insert(j, history);
                    hotList.RemoveAt(hotList.Count - 1);
                    break;
                }
            }
        }
        if (noHistory) {
            //说明此时没有最近玩家，插入
            hotList.Add(history);
        }
        // The history header and footer are shown only while at least one group-2 entry exists.
        GetComponentInParent<FriendsSystem>().historyTop.SetActive(HaveHistory());
        GetComponentInParent<FriendsSystem>().historyBottom.SetActive(HaveHistory());
        Init(hotList);
    }
    private bool HaveHistory() {
        foreach (MarkBool entry in hotList)
        {
            if (entry.inGroup == 2)
                return true;
        }
        return false;
    }
    public void ToTop()
    {
        SpeedinessStart(0f);
    }
}
