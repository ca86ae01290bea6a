/*
 * Shows the friend list as a looping scroll of person cells built from MarkBool entries. The
 * UILoopPlus base is driven through BaseUpdate each frame and calls the overrides here to create,
 * clear and extend cells. Init clears the existing cells and then hands the given list to the base
 * loop. That same list object is kept in saveList, which ControlButton appends to directly.
 */
using UnityEngine;
using System.Collections.Generic;

using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class ControlFriendList : UILoopPlus<MarkBool> {
    public GameObject personPerfabe;
    public RectTransform desParent;

    public List<MarkBool> saveList = new List<MarkBool>();

    void Update() {
        BaseUpdate();
    }

    public void Init(List<MarkBool> getData) {
        CleanRt();
        saveList = getData;
        InitUILoop(saveList);
    }

    /// <param name="parentRt">父ReactView的变换组件RectTransform</param>
    protected override RectTransform CreateCellFunc(MarkBool cellData, RectTransform parentRt, RectTransform lowCellRt) {
        RectTransform MyRt;

        // A null lowCellRt means no recycled cell was supplied, so a new prefab instance is
        // created under desParent with unit scale. Otherwise the given cell is pointed at the new
        // data and re-parented.
        if (lowCellRt == null) {
            MyRt = Instantiate(personPerfabe, desParent.transform).GetComponent<RectTransform>();
            MyRt.GetComponent<PersonProperty>().ChangePlayer(cellData); // 设置头像的相关属性
            MyRt.localScale = new Vector3(1f, 1f, 1f);
        } else {
            MyRt = lowCellRt;
            MyRt.GetComponent<PersonProperty>().ChangePlayer(cellData);
            MyRt.SetParent(desParent);
        }

        return MyRt;
    }


    public void CleanRt()
    {
        CleanCell();
    }

    protected override void CleanCellFunc(RectTransform parentRt) {
        List<RectTransform> CleanRtList = new List<RectTransform>(); //记录需要清除的页面

        // Children are collected first and destroyed afterwards. The entries named AddFriend and
        // GuanBo are skipped, so those fixed items survive a clear.
        foreach (RectTransform MyChileRt in desParent) { // 清除cell
            if (MyChileRt.name.Equals("AddFriend") || MyChileRt.name.Equals("GuanBo")) {
                // 跳过这两个子节点，不清除
                continue;
            }
            CleanRtList.Add(MyChileRt);
        }

        for (int i = 0; i < CleanRtList.Count; ++i) {
            Destroy(CleanRtList[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<MarkBool> CellList) {
        // When UpdateShow is false, this asks FriendsSystem to refresh the friend list and
        // restarts UpdateShowTime from zero.
        if (!UpdateShow) {
            // 添加完单个好友，检测到需要添加，那么跳转到好友刷新那个上面，进行异步通信
            GetComponentInParent<FriendsSystem>().HotOrRecom("friendList", false);
            UpdateShow = false;
            UpdateShowTime = 0f;
        }
    }

    /// <summary>
    /// 跳转到fb邀请好友系统
    /// </summary>
    public void ToAddFBFriend() {
        MusicManager.Instance.PlayPress();
        FBTools.Instance.FacebookAppRequest();
    }

    /// <summary>
    /// 恢复到最初始的位置
    /// </summary>
    public void ToTop() {
        SpeedinessStart();
        SpeedinessExecute(0);
    }
}
