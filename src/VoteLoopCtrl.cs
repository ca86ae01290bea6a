/*
 * Drives a scrolling list of vote pairs. Init resets state and asks the server's "vote_works"
 * action for a batch. ReceiveVoteList parses the reply and drops pairs whose two works have
 * different missionId, as well as pairs that share a work with the recent-history queue. It
 * appends the rest to VoteGroupList and asks again, up to two more times, when too few arrived.
 * The first successful reply after Init feeds InitUILoop and the vote counter. Pulling for more
 * cells through AddCellFunc sends another request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class VoteLoopCtrl : UILoopPlus<VoteGroupData>
{
    [SerializeField]
    private GameObject CellPrefab;          //cell预设
    [SerializeField]
    private RectTransform CellsPanel;       //cellspanel
    [SerializeField]
    private Text VoteNumber;                //投票数量

    /// <summary>
    /// This same list instance is handed to InitUILoop, and later replies keep appending to it.
    /// </summary>
    private List<VoteGroupData> VoteGroupList;              //显示的vote数据
    /// <summary>
    /// Holds at most QueueGroupCount recently received beans; RepetitionInQueue filters new replies
    /// against it and drops the oldest on overflow.
    /// </summary>
    private Queue<VoteBean> VoteGroupQueue;                 //存储以前使用过的vote数据

    /// <summary>
    /// Set by Init and cleared after the first successful reply, so only that reply initialises the
    /// loop and the counter.
    /// </summary>
    private bool IsInit;                    //是否需要初始化
    /// <summary>
    /// Compared in ReceiveVoteList with what arrived to work out the shortfall.
    /// </summary>
    private int CurrentRequestCount;        //当前请求的列表数量
    /// <summary>
    /// Reset to 0 whenever a reply needs no follow-up request.
    /// </summary>
    private int RepetitionGetNum;           //重复获取的次数（当个数小了重复获取次数太多则不再获取）

    private const int RequestCount = 20;    //每次请求的数量
    private const int QueueGroupCount = 20;    //存储的数量

    private void Update()
    {
        BaseUpdate();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // New collections on each Init, so data from a previous showing is discarded.
        VoteGroupList = new List<VoteGroupData>();
        VoteGroupList.Clear();

        VoteGroupQueue = new Queue<VoteBean>(QueueGroupCount);
        VoteGroupQueue.Clear();

        IsInit = true;

        RepetitionGetNum = 0;

        // Existing cells are cleared before the first request goes out.
        CleanCell();
        RequestVoteList(RequestCount);
    }

    /// <summary>
    /// 创建cell
    /// </summary>
    /// <param name="CellData">cell数据</param>
    /// <param name="ParentRt">该对象的父节点</param>
    /// <param name="LowCellRt">已创建过的cell对象</param>
    /// <returns></returns>
    protected override RectTransform CreateCellFunc(VoteGroupData CellData, RectTransform ParentRt, RectTransform LowCellRt = null)
    {
        RectTransform MyRect;
        
        // Reuses LowCellRt when the base class supplies one, re-initialising it and moving it
        // under CellsPanel. Otherwise it instantiates CellPrefab there. Either way the cell
        // receives RefreshVoteNum to call back into.
        if (LowCellRt != null)
        {
            MyRect = LowCellRt;
            MyRect.GetComponent<VoteCell>().Init(CellData, RefreshVoteNum);
            MyRect.SetParent(CellsPanel);
        }

        else
        {
            MyRect = Instantiate(CellPrefab, CellsPanel).GetComponent<RectTransform>();
            MyRect.GetComponent<VoteCell>().Init(CellData, RefreshVoteNum);
        }

        return MyRect;
    }

    /// <summary>
    /// 清理cell
    /// </summary>
    /// <param name="ParentRt">父节点</param>
    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        // Collects every child of CellsPanel into a list, then destroys each one in a second loop.
        List<RectTransform> MyRectList = new List<RectTransform>();
        foreach (RectTransform MyRect in CellsPanel)
        {
            MyRectList.Add(MyRect);
        }

        for (int i = 0; i < MyRectList.Count; i++)
        {
            Destroy(MyRectList[i].gameObject);
        }
    }

    /// <summary>
    /// 拉动控制刷新时增加cell的方法
    /// </summary>
    /// <param name="CellList">额外增加的cell数据</param>
    protected override void AddCellFunc(List<VoteGroupData> CellList)
    {
        // Asks the server for another RequestCount pairs; the new data arrives through
        // ReceiveVoteList.
        RequestVoteList(RequestCount);
    }

    /// <summary>
    /// 请求投票列表
    /// </summary>
    /// <param name="GetCount">请求数量</param>
    private void RequestVoteList(int GetCount)
    {
        // Overwritten by every request, including the follow-up requests for a shortfall.
        CurrentRequestCount = GetCount;

        // A list request sets isGetList and getCount, with the three id fields sent as zero.
        VoteInfoReceive SendVoteInfo = new VoteInfoReceive
        {
            isGetList = true,
            getCount = GetCount,
            missionId = 0,
            doneWorkId = 0,
            disWorkId = 0
        };

        string SendVoteStr = JsonUtility.ToJson(SendVoteInfo);

        // Sent under the player's user id; ReceiveVoteList handles the reply.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "vote_works", SendVoteStr, ReceiveVoteList);
    }

    /// <summary>
    /// 接收vote列表数据
    /// </summary>
    /// <param name="ReceiveData">返回数据</param>
    private void ReceiveVoteList(BackBean ReceiveData)
    {
        // On failure nothing changes: no retry, and IsInit and RepetitionGetNum keep their values.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }

        VoteInfoBack ReceiveVoteInfo = JsonUtility.FromJson<VoteInfoBack>(ReceiveData.backStr);

        // Copied into a list so the filters below can remove entries in place.
        List<VoteBean> ReceiveGroupList = ReceiveVoteInfo.votes.ToList();

        //去除目标关卡不配對的作品
        RepetitionInReceive(ReceiveGroupList);

        //去除已存储的
        bool repetition = RepetitionInQueue(ReceiveGroupList);

        //循环分配到各个数据列表
        foreach (VoteBean MyBean in ReceiveGroupList)
        {
            // Each bean carries both works as JSON strings, parsed here into DesignBean.
            DesignBean disWork = JsonUtility.FromJson<DesignBean>(MyBean.disWorksId);
            DesignBean doneWork = JsonUtility.FromJson<DesignBean>(MyBean.doneWorksId);

            VoteGroupList.Add(new VoteGroupData(disWork, doneWork));
        }

        // Each surviving bean counts as two works against the request size. Asking for 20 and
        // keeping 7 pairs gives 20 - 14 = 6 more to request; keeping 10 or more gives none.
        int missingCount = CurrentRequestCount - ReceiveGroupList.Count * 2;

        // Allows at most two follow-up requests in a row. The counter goes 0 to 1 to 2, and a
        // third shortfall is accepted and resets it to 0.
        if (missingCount > 0 && RepetitionGetNum < 2)
        {
            RepetitionGetNum++;

            // The follow-up is sent before the IsInit check below.
            RequestVoteList(missingCount);
        }

        else
        {
            RepetitionGetNum = 0;
        }



        // Later replies only extend VoteGroupList.
        if (IsInit)
        {
            //代表第一次请求数据，将数据按每个VoteCell赋值并初始化
            InitUILoop(VoteGroupList);

            // Runs once per Init here, so the stamina top-up inside RefreshVoteNum happens at most
            // once per initial load from this path.
            RefreshVoteNum(ReceiveVoteInfo.times, ReceiveVoteInfo.power);

            IsInit = false;
        }
    }

    /// <summary>
    /// 刷新vote票数
    /// </summary>
    /// <param name="VoteNum"></param>
    private void RefreshVoteNum(int VoteNum,int VotePower)
    {
        // Config row 1 gives the votes per cycle, and the shown count wraps by modulo: 23 votes
        // with 10 per cycle shows "3/10".
        int allVoteCount = UtilsConfigMeta.Get(1).VotePowerTimes;

        VoteNumber.text = string.Format("{0}/{1}", (VoteNum % allVoteCount), allVoteCount);

        if (VotePower > 0)
        {
            int votePowerLimit = UtilsConfigMeta.Get(1).PowerLimit;

            // Room left below the stamina cap; the added power is clipped to it. With cap 100,
            // stamina 95 and power 10, 5 is added.
            int leftStamina = votePowerLimit - PlayerData.Instance.Stamina;

            if (leftStamina > 0)
            {
                PlayerData.Instance.Stamina = PlayerData.Instance.Stamina + (leftStamina > VotePower ? VotePower : leftStamina);
            }

            else
            {
                // At or above the cap, the parent PopTopMgr is notified instead of adding stamina.
                gameObject.GetComponentInParent<PopTopMgr>().VoteAddKeyZero();
            }
        }
    }

    /// <summary>
    /// 本次获取的数据中，后台会分配不配对的作品，在这里去除这些不配对的作品
    /// </summary>
    /// <param name="ReceiveGroupList"></param>
    private void RepetitionInReceive(List<VoteBean> ReceiveGroupList)
    {
        // Removes pairs whose two works belong to different missions; i steps back after a removal
        // so the element shifted into slot i is also checked.
        for (int i = 0; i < ReceiveGroupList.Count; i++)
        {
            DesignBean disWork = JsonUtility.FromJson<DesignBean>(ReceiveGroupList[i].disWorksId);
            DesignBean doneWork = JsonUtility.FromJson<DesignBean>(ReceiveGroupList[i].doneWorksId);

            if (disWork.missionId != doneWork.missionId)
            {
                ReceiveGroupList.Remove(ReceiveGroupList[i]);

                i--;
            }
        }
    }

    /// <summary>
    /// 本次获取的数据中，去除已存储的
    /// </summary>
    /// <param name="ReceiveGroupList"></param>
    private bool RepetitionInQueue(List<VoteBean> ReceiveGroupList)
    {
        // Becomes true if any received bean was dropped as already seen.
        bool hasRepetition = false;
        foreach (VoteBean MyVote in VoteGroupQueue)
        {
            // Removes every received bean that matches any remembered bean; j steps back after a
            // removal so the shifted element is compared too.
            for (int j = 0; j < ReceiveGroupList.Count; j++)
            {
                if (VoteBeanEquals(ReceiveGroupList[j], MyVote))
                {
                    ReceiveGroupList.Remove(ReceiveGroupList[j]);

                    j--;

                    hasRepetition = true;
                }
            }
        }

        //把新获取的数据加入队列数据
        foreach (VoteBean MyVote in ReceiveGroupList)
        {
            // Survivors are remembered, and the queue is trimmed back to 20: 18 stored plus 5 new
            // drops the 3 oldest.
            VoteGroupQueue.Enqueue(MyVote);

            if (VoteGroupQueue.Count > QueueGroupCount)
            {
                VoteGroupQueue.Dequeue();
            }
        }

        return hasRepetition;
    }

    private bool VoteBeanEquals(VoteBean Data1,VoteBean Data2)
    {
        // Compares the id strings by value, in every combination, so a work reused in a different
        // pair or role still counts as a match.
        if (Data1.disWorksId == Data2.disWorksId ||
            (Data1.disWorksId == Data2.doneWorksId) ||
            (Data1.doneWorksId == Data2.disWorksId) ||
            (Data1.doneWorksId == Data2.doneWorksId))
        {
            return true;
        }

        return false;
    }
}
