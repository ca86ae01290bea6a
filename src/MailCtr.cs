/*
 * Drives one row of the mail list. MailsMgr calls Init with one mail and the full design list, and
 * Init picks the icons, title and body text from the mail's type (1 to 5). Read switches the row
 * between its read and unread looks. ShowMailInfo marks an unread mail as read through the parent
 * MailsMgr and opens the detail panel for its type through the parent MainUI. RemoveMail asks
 * MailsMgr to delete the mail, but only once it has been read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using XLua;
[Hotfix(HotfixFlag.Stateless)]
public class MailCtr : MonoBehaviour {

    [SerializeField]
    private Text m_TitleText;
    [SerializeField]
    private Text m_InfoText;
    [SerializeField]
    private Image m_UnreadIcon;
    [SerializeField]
    private Image m_ReadIcon;
    [SerializeField]
    private GameObject m_ReadBackground;
    [SerializeField]
    private GameObject m_WhiteBackground;
    [SerializeField]
    private Button m_MailBtn;
    [SerializeField]
    private GameObject m_Star;
    [SerializeField]
    private Text m_Vote;
    [SerializeField]
    private Button m_RemoveBtn;

    [SerializeField]
    private Sprite UnReadReward;
    [SerializeField]
    private Sprite ReadReward;
    [SerializeField]
    private Sprite UnReadResult;
    [SerializeField]
    private Sprite ReadResult;
    [SerializeField]
    private Sprite UnReadInform;
    [SerializeField]
    private Sprite ReadInform;

    private MailBean mailBean;
    private DesignBean designBean;
    /// <summary>
    /// Set from the mail state in Init and set to true in ShowMailInfo. RemoveCtr reads it to
    /// decide whether the row may be swiped.
    /// </summary>
    public bool isRead;

    /// <summary>
    /// Assigned only in Init, and only for type-3 mails.
    /// </summary>
    private string infoTextStr = string.Empty;

    public void Init(MailBean mailBean,List<DesignBean> designBeanList)
    {
        this.mailBean = mailBean;
        // Splitting on double quotes puts the first quoted value after the first quoted key at
        // index 3. For example, {"msg":"Hi"} splits into {, msg, :, Hi and }. If the text has
        // fewer than four parts, the whole text is used.
        string[] infoStrs = mailBean.text.Split('"');
        if (mailBean.type == 3 && infoStrs.Length > 3)
        {
            infoTextStr = infoStrs[3];
        }
        else if(mailBean.type == 3)
        {
            infoTextStr = mailBean.text;
        }
        // A state of 2 counts as read; any other state counts as unread.
        isRead = mailBean.state == 2;
        Read(isRead);
        // The star and vote line are hidden first, so each type branch only turns on what it needs
        // on a reused row.
        m_Star.SetActive(false);
        m_Vote.gameObject.SetActive(false);
        designBean = null;
        // Null when no design in the list has this mail's designId.
        designBean = GetDesignBean((int)mailBean.designId, designBeanList);
        if (mailBean.type == 1)
        {
            m_UnreadIcon.sprite = UnReadResult;
            m_ReadIcon.sprite = ReadResult;
            m_TitleText.text = TextContentMeta.GetText(6110).Replace("\\n", "\n");
            if(designBean==null)
            {
                Debug.LogError("结算奖励中未获取对应的作品数据");
                // The info text is cleared so a recycled row does not keep the previous mail's; the
                // vote line was hidden above.
                m_InfoText.text = string.Empty;
                return;
            }
            m_InfoText.text = MissionContentMeta.Get(MissionMeta.Get(designBean.missionId).MissionNameId).TextContent.Replace("\\n", "\n");
            m_Vote.gameObject.SetActive(true);
            if (isRead == false)
            {
                m_Vote.text = TextContentMeta.GetText(6111).Replace("\\n", "\n");
            }
            else
            {
                m_Star.SetActive(true);
                // The rating is stored scaled by 100 and capped at 5. For example, 437 shows as
                // 4.37 and 612 shows as 5.00.
                float star = designBean.star / 100f >= 5f ? 5f : designBean.star / 100f;
                m_Vote.text = star.ToString("0.00");
            }
        
        }
        else if(mailBean.type==2)
        {
            m_UnreadIcon.sprite = UnReadReward;
            m_ReadIcon.sprite = ReadReward;
            m_TitleText.text = TextContentMeta.GetText(6170).Replace("\\n", "\n");
            // A designId of 0 selects a different body text from a nonzero one.
            if (mailBean.designId == 0)
            {
                m_InfoText.text = TextContentMeta.GetText(6171).Replace("\\n", "\n");
            }
            else
            {
                m_InfoText.text = TextContentMeta.GetText(6194).Replace("\\n", "\n");
            }
           
        }
        else if(mailBean.type==3)
        {
            m_UnreadIcon.sprite = UnReadInform;
            m_ReadIcon.sprite = ReadInform;
            m_TitleText.text = TextContentMeta.GetText(6169).Replace("\\n", "\n");
            m_InfoText.text = infoTextStr.Replace("\\n", "\n");
        }
        else if (mailBean.type == 4)
        {
            m_UnreadIcon.sprite = UnReadInform;
            m_ReadIcon.sprite = ReadInform;
            m_TitleText.text = TextContentMeta.GetText(6169).Replace("\\n", "\n");
            m_InfoText.text = TextContentMeta.GetText(6209).Replace("\\n", "\n");
        }
        else if (mailBean.type == 5)
        {
            m_UnreadIcon.sprite = UnReadInform;
            m_ReadIcon.sprite = ReadInform;
            m_TitleText.text = TextContentMeta.GetText(6170).Replace("\\n", "\n");
            m_InfoText.text = TextContentMeta.GetText(6211).Replace("\\n", "\n");
        }
        
    }
   
    /// <summary>
    /// Linear scan that returns the first design whose designId matches, or null when none does.
    /// </summary>
    private DesignBean GetDesignBean(int designId, List<DesignBean> designBeanList)
    {
        for (int i = 0; i < designBeanList.Count; i++)
        {
            if (designId == designBeanList[i].designId)
            {
                return designBeanList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Shows exactly one icon of each pair and one background of each pair.
    /// </summary>
    private void Read(bool isRead)
    {
        m_ReadIcon.gameObject.SetActive(isRead);   
        m_UnreadIcon.gameObject.SetActive(!isRead);
        m_ReadBackground.SetActive(isRead);
        m_WhiteBackground.SetActive(!isRead);
    }
    public void ShowMailInfo()
    {
        // Only the first open sends a read request. The row switches to its read look at once,
        // without waiting for the server reply.
        if (isRead == false)
        {
            // When the server confirms, MailsMgr refetches and rebuilds the whole list.
            GetComponentInParent<MailsMgr>().ReadMail((int)mailBean.mailId);
            isRead = true;
            Read(isRead);
        }
        MainUI mainUI = gameObject.GetComponentInParent<MainUI>(); 
        if (mailBean.type == 1)
        {
            // designBean is whatever Init found, which may be null.
            mainUI.ShowPanel<ResultsMailMgr>().Init(designBean);
        }
        else if(mailBean.type==2)
        {
            mainUI.ShowPanel<RewardMailMgr>().Init(mailBean, infoTextStr);
        }
        else if (mailBean.type == 3)
        {
            mainUI.ShowPanel<InformMailMgr>().Init(mailBean);
        }
        else if (mailBean.type == 4)
        {
            mainUI.ShowPanel<RewardMailMgr>().Init(mailBean, infoTextStr);
        }
        else if (mailBean.type == 5)
        {
            mainUI.ShowPanel<RewardMailMgr>().Init(mailBean, infoTextStr);
        }
        MusicManager.Instance.PlayPress();
    }
    public void RemoveMail()
    {
        // Unread mails are not removed, but the close sound still plays.
        if (isRead)
        { 
            GetComponentInParent<MailsMgr>().RemoveMail((int)mailBean.mailId);
            // The row is hidden straight away. The list is rebuilt only when the server confirms
            // the deletion.
            gameObject.SetActive(false);  
        }
        MusicManager.Instance.PlayClose();
    }

    void OnEnable()
    {
        // Puts the mail button back at its origin, so a row enabled again after a sideways slide
        // starts unslid.
        m_MailBtn.transform.localPosition = Vector3.zero;
    }
}
