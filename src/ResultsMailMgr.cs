/*
 * Shows one results mail for a submitted design: mission name, design picture, average stars,
 * rewards, the player's own rating and the mission's top designs. Init derives a score from the
 * design's stored star value and passes it to both the star display and the prize manager, so the
 * reward tiers follow the displayed average. The picture request is keyed by the icon object and
 * is cancelled both in BackHide and on disable. The share button posts the current design with the
 * local player's id and name.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

/// <summary>
/// 邮件详情管理
/// </summary>
[Hotfix]
public class ResultsMailMgr : MonoBehaviour ,IPanelUIBase
{
    #region  Constructor
    #endregion

    #region Members
    [SerializeField] Text m_DesignBeanName;
    [SerializeField] RawImage m_Icon;
    [SerializeField] GameObject m_Loading;
    [SerializeField] StarsCtr m_StarsCtr;                          //平均星数
    [SerializeField] MailPrizesMgr m_PrizesMgr;
    [SerializeField] Text m_PlayerStars;
    [SerializeField] TopDesignsMgr m_TopDesingsMgr;                //该任务的top10图纸列表
    [SerializeField] Button m_ShareBtn;                            //分享按钮
    private DesignBean m_DesignBean;
    private ScrollRect m_ScrollRect;
    #endregion

    #region RegisterEvents
    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {        
        m_ShareBtn.onClick.RemoveAllListeners();
        m_ShareBtn.onClick.AddListener(ShareBtnDown);
        // Null when no ScrollRect sits on this object; Init checks for that before resetting the
        // scroll.
        m_ScrollRect = this.GetComponent<ScrollRect>();
    }
    #endregion

    #region Methods
    //初始化
    public void Init(DesignBean designBean)
    {
        //滚动条位置复位
        if(m_ScrollRect != null)
        {
            // Tweens the content back to local y 0 over 0.1 seconds, so each mail opens at the
            // same scroll position.
            m_ScrollRect.content.DOLocalMoveY(0, 0.1f);
        }

        m_DesignBean = designBean;
        m_DesignBeanName.text = MissionContentMeta.Get(MissionMeta.Get(m_DesignBean.missionId).MissionNameId).TextContent;

        //图纸图片
        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);
        RemoteTextureManager.Instance.AddWorksPictureTask(m_DesignBean.path, false, m_Icon.gameObject, Tex => {

            m_Icon.gameObject.SetActive(true);
            m_Icon.texture = Tex;
            m_Loading.SetActive(false);
        });

        // Stored stars are hundredths: 437 gives 4.37, and 620 gives 6.2, which is capped to 5.
        float score = designBean.star / 100f >= 5 ? 5 : designBean.star / 100f;

        //平均星级
        m_StarsCtr.Init(score);

        //显示奖励信息
        m_PrizesMgr.Init(designBean.missionId, score);

        //玩家星级       
        if (designBean.missionId == DesignEnteredPanel.Init_Design_Missionid) //序章任务显示固定星级
        {
            m_PlayerStars.text = "2.00";
        }
        else
        {
            // Uses the same hundredths scale with two decimals, so 385 shows as 3.85; this value
            // is not capped.
            m_PlayerStars.text = (designBean.userStar / 100f).ToString("0.00");
        }

        //展示该任务的Top10图纸列表
        m_TopDesingsMgr.Init(designBean.missionId);
    }

    private void ShareBtnDown()
    {
        // Only the id and name are filled in; the share call also gets the design stored by the
        // last Init.
        PlayerBean playerBean = new PlayerBean();
        playerBean.userId = PlayerData.Instance.UserId;
        playerBean.name = PlayerData.Instance.UserName;
        FBTools.Instance.FacebookShare(playerBean, m_DesignBean, null);
    }
  
    /// <summary>
    /// 进入动画
    /// </summary>
    public void SkipShow()
    {
        
    }

    /// <summary>
    /// 结束动画
    /// </summary>
    public void SkipHide()
    {
       
    }

    /// <summary>
    /// 进入动画
    /// </summary>
    public void BackShow()
    {
       
    }

    /// <summary>
    /// 退出动画
    /// </summary>
    public void BackHide()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
    #endregion
}
