/*
 * Shows one voting pair of two works for a mission and sends the player's choice to the server.
 * Init stores the shared VoteGroupData, fills both VoteWorksCell children and rewires the two vote
 * buttons. A click records the chosen design id and posts a "vote_works" request. On a successful
 * reply the pair data gets both users, the caller's callback receives the returned times and
 * power, and both cells animate. Opening a work's detail panel is blocked until
 * MainUI.CanGotoOtherPage is set, which the first successful vote does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class VoteCell : MonoBehaviour
{
    [SerializeField]
    private Text TargetText;

    [SerializeField]
    private Button Vote1Btn;
    [SerializeField]
    private Button Vote2Btn;

    [SerializeField]
    private VoteWorksCell VoteWorks1;
    [SerializeField]
    private VoteWorksCell VoteWorks2;

    private VoteGroupData MyCellData;
    private long VoteId;    //当前选中作品ID
    private Action<int, int> VoteSucceed;


    /// <summary>
    /// The callback is replaced rather than added to, so a reused cell reports only to its latest
    /// owner.
    /// </summary>
    public void Init(VoteGroupData CellData, Action<int, int> Callback)
    {
        MyCellData = CellData;

        VoteSucceed = null;
        VoteSucceed = Callback;

        // The label comes from two lookups: the mission's TargetId, then that target's TargetName.
        TargetText.text = MissionTargetMeta.Get(MissionMeta.Get(MyCellData.MissionId).TargetId).TargetName;

        VoteWorksInit();

        // Listeners are cleared before adding, so repeated Init calls on the same cell do not
        // stack click handlers.
        Vote1Btn.onClick.RemoveAllListeners();
        Vote1Btn.onClick.AddListener(Vote1BtnOnClick);
        Vote2Btn.onClick.RemoveAllListeners();
        Vote2Btn.onClick.AddListener(Vote2BtnOnClick);
    }


    #region 数据请求 - 投票

    private void RequestWorksVote(long VoteWorksId)
    {
        VoteInfoReceive RequestData = new VoteInfoReceive
        {
            isGetList = false,
            getCount = 0,
            missionId = MyCellData.MissionId,
            doneWorkId = MyCellData.Works1.designId == VoteWorksId ? MyCellData.Works1.designId : MyCellData.Works2.designId,
            disWorkId = MyCellData.Works1.designId != VoteWorksId ? MyCellData.Works1.designId : MyCellData.Works2.designId
        };
        string JsonStr = JsonUtility.ToJson(RequestData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "vote_works", JsonStr, ReceiveWorksVote);
    }

    /// <summary> 
    /// 投票结果
    /// </summary>
    /// <param name="ReceiveData"></param>
    private void ReceiveWorksVote(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) { return; }

        VoteInfoBack BackData = JsonUtility.FromJson<VoteInfoBack>(ReceiveData.backStr);

        if (BackData.done)
        {
            // Users are matched to Works1 by userId, so User1 stays paired with Works1 whichever
            // order the reply lists them in.
            if (MyCellData.Works1.userId == BackData.user1.userId)
            {
                // VoteId here is the field set by the last button click, not a value taken from
                // the reply.
                MyCellData.UpdateData(BackData.user1, BackData.user2, VoteId);
            }
            else
            {
                MyCellData.UpdateData(BackData.user2, BackData.user1, VoteId);
            }

            VoteSucceed?.Invoke(BackData.times, BackData.power);
            // Animation starts after UpdateData, so the cells are given the new users and the
            // voted id.
            VoteStartAnimat();

            //第一次投票时，记录引导进度
            if (!MainUI.CanGotoOtherPage)
            {
                // The first successful vote unlocks other pages, stores the "step3" guide progress
                // in PlayerPrefs and shows the vote-award guide popup; later votes skip this
                // block.
                MainUI.CanGotoOtherPage = true;
                PlayerPrefs.SetFloat("step3", 3f);
                PlayerPrefs.Save();
                NoviceBootMgr.Instance.ShowPopup(NoviceBootStatus.VoteAward);
            }
        }
    }

    private void SendInfo()
    {
        GuideInfoReceive RequestData = new GuideInfoReceive
        {
            tag = 22,
            msg = "9527",
        };
        string JsonStr = JsonUtility.ToJson(RequestData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", JsonStr, SendInfoBack);
    }

    private void SendInfoBack(BackBean ReceivetData)
    {
    }
    #endregion






    /// <summary>
    /// 作品初始化
    /// </summary>
    private void VoteWorksInit()
    {
        // Both cells receive the pair's shared IsVote flag and voted design id alongside their own
        // work and user.
        VoteWorks1.Init(MyCellData.Works1, MyCellData.User1, MyCellData.IsVote, MyCellData.VoteId);
        VoteWorks2.Init(MyCellData.Works2, MyCellData.User2, MyCellData.IsVote, MyCellData.VoteId);
    }


    /// <summary>
    /// 开始播放动画
    /// </summary>
    private void VoteStartAnimat()
    {
        VoteWorks1.StartAnimat(MyCellData.User1, MyCellData.VoteId);
        VoteWorks2.StartAnimat(MyCellData.User2, MyCellData.VoteId);
    }

    /// <summary>
    /// 停止播放动画
    /// </summary>
    private void VoteStopAnimat()
    {
        VoteWorks1.StopAnimat();
        VoteWorks2.StopAnimat();
    }


    #region Vote View

    private void Vote1BtnOnClick()
    {
        MusicManager.Instance.PlayPress();
        VoteId = MyCellData.Works1.designId;
        RequestWorksVote(VoteId);
    }

    private void Vote2BtnOnClick()
    {
        MusicManager.Instance.PlayPress();
        VoteId = MyCellData.Works2.designId;
        RequestWorksVote(VoteId);
    }

    public void SkipWorks1Info()
    {
        MusicManager.Instance.PlayPress();

        // Until the guide is finished, a hint popup is shown instead and the animations keep
        // running.
        if (!MainUI.CanGotoOtherPage)
        {
            LightHintMgr.Instance.ShowPopup(PromptData.AchieveFoream);
            return;
        }
        // Animations are stopped before the detail panel for Works1's user is shown.
        VoteStopAnimat();
        gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyCellData.User1, MyCellData.Works1);
    }

    public void SkipWorks2Info()
    {
        MusicManager.Instance.PlayPress();

        if (!MainUI.CanGotoOtherPage)
        {
            LightHintMgr.Instance.ShowPopup(PromptData.AchieveFoream);
            return;
        }
        VoteStopAnimat();
        gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyCellData.User2, MyCellData.Works2);
    }

    /// <summary>
    /// Asks "game_info" for a single player, the owner of the given work.
    /// </summary>
    private void RequestUserInfo(DesignBean WorkInfo)
    {
        GameInfoReceive RequestData = new GameInfoReceive
        {
            type = 1,
            valueId = WorkInfo.userId,
            ids = new long[] { WorkInfo.userId }
        };
        string JsonStr = JsonUtility.ToJson(RequestData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", JsonStr, ReceiveUserInfo);
    }

    /// <summary>
    /// 接收用户信息
    /// </summary>
    private void ReceiveUserInfo(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData)) { return; }

        GameInfoBack BackData = JsonUtility.FromJson<GameInfoBack>(ReceiveData.backStr);
        // Only the first returned player is used because of the break: if its userId owns Works1
        // it becomes User1, any other id becomes User2, and the matching detail panel opens.
        foreach (var playerBean in BackData.players)
        {
            if (MyCellData.Works1.userId == playerBean.userId)
            {
                MyCellData.User1 = playerBean;
                gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyCellData.User1, MyCellData.Works1);
            }
            else
            {
                MyCellData.User2 = playerBean;
                gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyCellData.User2, MyCellData.Works2);
            }
            break;
        }
    }

    #endregion
}
