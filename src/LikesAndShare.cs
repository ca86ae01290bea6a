/*
 * GetListData sets the title and count from a ContentBean, clears old cells and requests the list
 * from reply_related, sending the list type as the reply type. Init keeps only entries of that
 * type and hands them to InitUILoop. The CreateCellFunc and CleanCellFunc overrides build and
 * clear cells under desParent. The AddCellFunc override requests entries after the last held
 * replyId, and AddList appends the matching ones to the same list. Update forwards each frame to
 * BaseUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using XLua;

/// <summary>
/// This is a scrolling list of users who liked (listType 1) or shared (listType 3) a post, with
/// cells reused by UILoopPlus.
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class LikesAndShare : UILoopPlus<ReplyBean>, IPanelUIBase
{

    public GameObject usePerfab;                        //预置
    public RectTransform desParent;                     //生成的父节点
    public Text titleText;                              //标题文本
    public Text titleCountText;                         //显示数目(Like || Share)
    public int listType;                                //(1:like   3:share)

    //跳转按钮显示面板
    public void SkipShow()
    {
        // Only logs the hook name; the other three hooks below do the same.
        print("SkipShow");
    }

    //返回按钮隐藏面板
    public void BackHide()
    {
        print("BackHide");
    }

    //跳转按钮隐藏面板
    public void SkipHide()
    {
        print("SkipHide");
    }

    //返回按钮显示面板
    public void BackShow()
    {
        print("BackShow");
    }

    /// <summary>
    /// Set by GetListData; AddCellFunc reads its contentId, so GetListData must run before any
    /// further request.
    /// </summary>
    private ContentBean data;
    //父界面获取数据
    public void GetListData(int ListType, ContentBean getData)
    {
        data = getData;
        CleanRt();
        // Any ListType other than 1 is treated as the share list.
        if (ListType == 1)
        {
            // Counts of 1000 or more show as 999+; e.g. 999 shows 999, 1000 shows 999+.
            titleCountText.text = getData.likes < 1000 ? getData.likes.ToString() : "999+";
            titleText.text = TextContentMeta.GetText(5009).Replace("\\n", "\n");
            listType = ListType;
        }
        else
        {
            titleCountText.text = getData.shares < 1000 ? getData.shares.ToString() : "999+";
            titleText.text = getData.shares > 1 ? TextContentMeta.GetText(5011).Replace("\\n", "\n") : TextContentMeta.GetText(5068).Replace("\\n", "\n");
            listType = ListType;
        }
        ReplyInfoReceive _send = new ReplyInfoReceive()
        {
            type = 1,
            reply = new ReplyBean()
            {
                replyId = 0,
                contentId = getData.contentId,
                userId = 0,
                type = listType,
                time = 0,
                text = string.Empty,
                name = string.Empty,
                fbid = string.Empty,
                path = PlayerData.Instance.Path
            }
        };
        string sendStr = JsonUtility.ToJson(_send);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, Init);
    }

    //初始化列表数据
    public void Init(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
            return;
        ReplyInfoBack JsonData = JsonUtility.FromJson<ReplyInfoBack>(ReceivetData.backStr);
        List<string> getlist = new List<string>(JsonData.replys);
        // The list is replaced, not appended to, so each Init drops earlier entries.
        getReplyBean = new List<ReplyBean>();
        foreach (string wordjson in getlist)
        {
            ReplyBean wordData = JsonUtility.FromJson<ReplyBean>(wordjson);
            if (wordData.type == listType)
            {
                getReplyBean.Add(wordData);
            }
        }

        //数据得到以后用来初始化列表
        InitUILoop(getReplyBean);
    }

    //创建或者复用回复对象
    private List<ReplyBean> getReplyBean;
    /// <summary>
    /// A null lowCellRt means a new prefab instance under desParent. Otherwise the given cell is
    /// re-initialised and re-parented to desParent. Either way the label gets listType, so the like
    /// icon matches the list.
    /// </summary>
    protected override RectTransform CreateCellFunc(ReplyBean cellData, RectTransform parentRt, RectTransform lowCellRt)
    {
        RectTransform goRect;
        if (lowCellRt == null)
        {
            goRect = Instantiate(usePerfab, desParent).GetComponent<RectTransform>();
            goRect.GetComponent<LikesAndShareLabel>().Init(cellData, listType);
        }
        else
        {
            goRect = lowCellRt;
            goRect.GetComponent<LikesAndShareLabel>().Init(cellData, listType);
            goRect.SetParent(desParent);
        }
        return goRect;
    }

    public void CleanRt()
    {
        CleanCell();
    }

    //清理
    protected override void CleanCellFunc(RectTransform parentRt)
    {
        // Children are gathered first and destroyed afterwards, so desParent is not changed while
        // it is being enumerated.
        List<RectTransform> children = new List<RectTransform>();
        foreach (RectTransform item in desParent)
        {
            children.Add(item);
        }
        for (int i = 0; i < children.Count; i++)
        {
            Destroy(children[i].gameObject);
        }

    }

    private void Update()
    {
        BaseUpdate();
    }

    //强制加速列表
    public void ContentToTop()
    {
        SpeedinessStart(0);
    }

    //去除所有重复内容
    private void DuplicateRemoval(List<ReplyBean> getList)
    {
        // Keeps the first entry per userId. For each UP, later entries with the same userId are
        // removed, and DOWN and Count step back so the shifted element is checked and the bound
        // stays valid; e.g. userIds 5,7,5,5 become 5,7.
        int Count = getList.Count;
        //双循环截取去重
        for (int UP = 0; UP < Count; UP++)
        {
            for (int DOWN = UP; DOWN < Count; DOWN++)
            {
                if (getList[DOWN].userId == getList[UP].userId && UP != DOWN)
                {
                    getList.RemoveAt(DOWN);
                    DOWN--;
                    Count--;
                }
            }
        }
    }

    //额外的收到信息操作(累加上去的数据)
    protected override void AddCellFunc(List<ReplyBean> CellList)
    {
        ReplyInfoReceive _send = new ReplyInfoReceive()
        {
            type = 1,
            reply = new ReplyBean()
            {
                replyId = getReplyBean.Count > 0 ? getReplyBean[getReplyBean.Count - 1].replyId : 0,
                contentId = data.contentId,
                userId = 0,
                type = listType,
                time = 0,
                text = string.Empty,
                name = string.Empty,
                fbid = string.Empty,
                path = PlayerData.Instance.Path
            }
        };
        //收到的回复数据
        string sendStr = JsonUtility.ToJson(_send);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, AddList);
    }

    //接收额外数据
    void AddList(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
            return;
        ReplyInfoBack JsonData = JsonUtility.FromJson<ReplyInfoBack>(ReceivetData.backStr);
        List<string> getlist = new List<string>(JsonData.replys);
        foreach (string wordjson in getlist)
        {
            ReplyBean wordData = JsonUtility.FromJson<ReplyBean>(wordjson);
            if (wordData.type == listType)
            {
                // Matching entries go onto getReplyBean, the same list handed to InitUILoop.
                getReplyBean.Add(wordData);
            }
        }
    }
}
