/*
 * Runs the mail list panel. Init sends a list request (type 1) through NetworkClient. The reply
 * fills mailBeanList and designBeanList, and UpdateMailBeanList then sorts, filters and shows the
 * mails in pooled MailCtr rows cloned from m_grid0. Read requests (type 2) and delete requests
 * (type 3) call Init again when they succeed, so the list is always refetched from the server. The
 * panel also tracks which row's button was last slid open, so opening another row slides the
 * earlier one back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using XLua;
[Hotfix(HotfixFlag.Stateless)]
public class MailsMgr : MonoBehaviour, IPanelUIBase   
{
    [SerializeField]
    private MailCtr m_grid0;
    /// <summary>
    /// Row pool that starts with the template. It grows as needed and never shrinks, and unused
    /// rows are hidden.
    /// </summary>
    private List<MailCtr> m_grid = new List<MailCtr>();
    [SerializeField]
    private RectTransform m_MailsParent;
    [SerializeField]
    private GameObject m_NotMailsFound;

    [SerializeField]
    private Transform m_ContentTransform;
    [SerializeField]
    private Button m_TitleBtn;
    private float m_RollSpeed = 500f;

    private Transform LastRemoveBtn;
    
    private List<MailBean> mailBeanList = new List<MailBean>();
    private MailInfoBack mailInfoBack;

    private List<DesignBean> designBeanList = new List<DesignBean>();

    private void Awake()
    {
        // The template stays hidden until there is data, because it doubles as the first row.
        m_grid0.gameObject.SetActive(false);
        m_grid.Add(m_grid0);
        // Existing listeners are cleared first, so Stick is registered only once.
        m_TitleBtn.onClick.RemoveAllListeners();
        m_TitleBtn.onClick.AddListener(Stick);
    }
    public void Init()
    {
        RequestMailInfo(1, 0, PlayerData.Instance.UserId.ToString(), "mail_edit");
        
    }


    private void SortMail()
    {
        // Drops type-1 mails whose vote has not ended. The rest are ordered by state, then by end
        // time from latest to earliest. For example, end times 100 and 200 give keys -100 and
        // -200, so the mail ending at 200 comes first.
        List<MailBean> sortedList = mailBeanList.Where(Current => isVoteEndTime(Current))
                                   .OrderBy(Current => Current.state)
                                   .ThenBy(Current => -EndTime(Current))
                                   .ToList();
        mailBeanList.Clear();
        mailBeanList.AddRange(sortedList);
    }
    /// <summary>
    /// For a type-1 mail, returns its mission's vote end time in Unix seconds. For any other mail,
    /// returns its time field.
    /// </summary>
    private long EndTime(MailBean mailBean)
    {
        if (mailBean.type == 1)
        {
            DesignBean designBean=null;
            for (int i = 0; i < designBeanList.Count; i++)
            {
                if (mailBean.designId == designBeanList[i].designId)
                {
                    designBean = designBeanList[i];
                    break;
                }
            }
            // Inside SortMail, Where runs before the sort keys are computed. Type-1 mails without
            // a matching design are therefore already dropped, so designBean is set here.
            MissionMeta missionMeta = MissionMeta.Get(designBean.missionId);
            if (missionMeta == null)
            {
               Debug.LogError("MissionMeta表中没有id为" + designBean.missionId + "的任务!");
                return 0;
            }
            if (missionMeta.MissionId == DesignEnteredPanel.Init_Design_Missionid)
            {
                // Returning -1 makes the sort key +1, which places this mail after dated mails of
                // the same state.
                return -1;
            }
            // VoteStartDate is read as digits: the part above 10000 is the year, the hundreds of
            // the last four digits are the month, and the last two digits are the day.
            int StartYear = missionMeta.VoteStartDate / 10000;
            int StartMonth = (missionMeta.VoteStartDate % 10000) / 100;
            int StartDays = (missionMeta.VoteStartDate % 10000) % 100;
            DateTime VoteEnd = new DateTime(StartYear, StartMonth, StartDays, 0, 0, 0, DateTimeKind.Utc);
            // Both fields are added as seconds from midnight UTC of that day.
            VoteEnd = VoteEnd.AddSeconds(missionMeta.VoteStartTime + missionMeta.VoteEndTime);
            DateTime Epoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            var SinceEpoch = VoteEnd.Subtract(Epoch);
            return (long)SinceEpoch.TotalSeconds;
        }
        return mailBean.time;
    }
    /// <summary>
    /// Keeps every non-type-1 mail. A type-1 mail is kept only if its design is found and its
    /// mission is either the initial design mission or one whose vote has ended.
    /// </summary>
    private bool isVoteEndTime(MailBean mailBean)
    {
        if (mailBean.type != 1)
        {
            return true;
        }
        DesignBean designBean = null;
        for (int i = 0; i < designBeanList.Count; i++)
        {
            if (mailBean.designId == designBeanList[i].designId)
            {
                designBean = designBeanList[i];
                break;
            }
        }
        if (designBean != null)
        {
            if (designBean.missionId == DesignEnteredPanel.Init_Design_Missionid || MissionTool.IsVoteEnd(MissionMeta.Get(designBean.missionId)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    private void UpdateMailBeanList()
    {
        SortMail();
        m_NotMailsFound.SetActive(false);
        int i;
        for (i = 0; i < mailBeanList.Count; i++)
        {
            // Rows are reused. A new clone is made only when there are more mails than rows.
            if (i >= m_grid.Count)
            {
                MailCtr newRow = Instantiate(m_grid0);
                // The clone goes under the template's parent. Its scale is reset because SetParent
                // keeps world scale by default.
                newRow.transform.SetParent(m_grid0.transform.parent);
                newRow.transform.localScale = Vector3.one;
                m_grid.Add(newRow);
            }
            MailCtr MailItem = m_grid[i];
            MailItem.gameObject.SetActive(true);
            MailItem.Init(mailBeanList[i],designBeanList);
        }
        // j starts at the mail count, so every row past the last mail is hidden.
        for (int j = i; j < m_grid.Count; j++)
        {
            m_grid[j].gameObject.SetActive(false);
        }
        if(mailBeanList.Count<=0)
        {
            m_NotMailsFound.SetActive(true);
        }
    }

    /// <summary>
    /// Type chooses the callback: 1 lists, 2 marks read, 3 deletes. Any other type sends nothing.
    /// </summary>
    private void RequestMailInfo(int Type, int MailId, string UserId, string FaceName)
    {
        MailInfoReceive mailInfoSend = new MailInfoReceive()
        {
            type = Type,
            mailId = MailId,
        };
        string Json = JsonUtility.ToJson(mailInfoSend);
        if (Type == 1)
        {
            NetworkClient.Instance.NetworkRequest(UserId, FaceName, Json, RequestMailSuccess);
        }
        else if(Type==2) //已读消息
        {  
            NetworkClient.Instance.NetworkRequest(UserId, FaceName, Json, ReadMailSuccess);
        }
        else if (Type == 3) //删除消息
        {
            NetworkClient.Instance.NetworkRequest(UserId, FaceName, Json, RemoveMailSuccess);
        }  

    }

    private void RequestMailSuccess(BackBean ReceiveDate)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveDate))
        {
            return;
        }
        // Designs arrive as JSON strings, and each one is parsed separately.
        mailInfoBack = JsonUtility.FromJson<MailInfoBack>(ReceiveDate.backStr);
        mailBeanList.Clear();
        mailBeanList.AddRange(mailInfoBack.mails);
        designBeanList.Clear();
        for (int i = 0; i < mailInfoBack.designs.Count; i++)
        {
            DesignBean designBean =JsonUtility.FromJson<DesignBean>(mailInfoBack.designs[i]);
            designBeanList.Add(designBean);
        }
        UpdateMailBeanList();
    }
    private void ReadMailSuccess(BackBean ReceiveDate)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveDate))
        {
            return;
        }
        mailInfoBack = JsonUtility.FromJson<MailInfoBack>(ReceiveDate.backStr);
        mailBeanList.Clear();
        mailBeanList.AddRange(mailInfoBack.mails);
        designBeanList.Clear();
        for (int i = 0; i < mailInfoBack.designs.Count; i++)
        {
            DesignBean designBean = JsonUtility.FromJson<DesignBean>(mailInfoBack.designs[i]);
            designBeanList.Add(designBean); 
        }

        // After the reward is handed over, Init refetches the list. Redrawing waits for that
        // reply.
        PlayerData.Instance.ReceiveRewardBackdata(mailInfoBack.reward, null);
        Init();
       
    }
    private void RemoveMailSuccess(BackBean ReceiveDate)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveDate))
        {
            return;
        } 
        // A successful delete refetches the list, which rebuilds the rows.
        Init();
    }

    public void ReadMail(int MailId)
    {
        RequestMailInfo(2, MailId, PlayerData.Instance.UserId.ToString(),"mail_edit");
    }
    public void RemoveMail(int MailId)
    {
        RequestMailInfo(3, MailId, PlayerData.Instance.UserId.ToString(), "mail_edit");
    }

    private void Stick()
    {
        MusicManager.Instance.PlayPress();
        // Scrolls the content back to the top over one second.
        m_ContentTransform.DOLocalMoveY(0, 1f);
    }

    public void ShowRemove(Transform BtnTransform)
    {
        LastRemoveBtn = BtnTransform;
    }
    /// <summary>
    /// Slides the previously open button back when it is a different one. Passing null closes any
    /// open button and clears the record.
    /// </summary>
    public void ResetLastRemoveBtn(Transform BtnTransform,float speed)
    {
        if (LastRemoveBtn != null &&(LastRemoveBtn.Equals(BtnTransform))==false)
        {
            LastRemoveBtn.DOLocalMoveX(0, speed);

        }
        LastRemoveBtn = BtnTransform;
    }                        

    public void SkipShow()
    {
        // Each time the panel is shown, it snaps to the top and reloads from the server.
        m_ContentTransform.DOLocalMoveY(0, 0.1f);
        Init();
    }
    public void SkipHide()
    {
    }
    public void BackShow()
    {
    }
    public void BackHide()
    {
        m_ContentTransform.DOLocalMoveY(0, 0.1f);
    }
}
