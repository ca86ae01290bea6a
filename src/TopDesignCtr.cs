/*
 * Controls one thumbnail in a mission's top-designs list. Init stores the design and its owner and
 * requests the design picture, and a tap opens the user design panel with both. The picture
 * request is keyed by the icon object: OnDisable cancels it, and OnEnable requests it again once a
 * design is set, so a thumbnail hidden before its picture arrived loads again when shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using XLua;

/// <summary>
/// 该关top10单个图纸控制
/// </summary>
[Hotfix]
public class TopDesignCtr :MonoBehaviour {
    #region Constructor
    #endregion

    #region Members
    [SerializeField] RawImage m_Icon;
    [SerializeField] GameObject m_Loading;
    Button m_TopDesignBtn;                                 //该按扭
    private DesignBean m_DesignBean;
    private PlayerBean m_PlayerBean;                 //玩家信息
    #endregion

    #region RegisterEvents
    /// <summary>
    /// 注册事件
    /// </summary>
    void Awake()
    {
        // Needs a Button on this same object; listeners are cleared first so that only ButtonDown
        // handles the click.
        m_TopDesignBtn = this.gameObject.GetComponent<Button>();
        m_TopDesignBtn.onClick.RemoveAllListeners();
        m_TopDesignBtn.onClick.AddListener(ButtonDown);
    }
    #endregion

    #region Methods
    //初始化
    public void Init(DesignBean desingBean, PlayerBean playerBean)
    {
        this.m_DesignBean = desingBean;
        this.m_PlayerBean = playerBean;

        //图纸图片
        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);
        RemoteTextureManager.Instance.AddWorksPictureTask(m_DesignBean.path, false, this.m_Icon.gameObject, Tex => {

            m_Icon.gameObject.SetActive(true);
            m_Icon.texture = Tex;
            m_Loading.SetActive(false);
        });
    }

    /// <summary>
    /// 点击图纸图片
    /// </summary>
    void ButtonDown()
    {
        // Uses the nearest MainUI above this thumbnail and the beans from the last Init.
        base.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(m_PlayerBean, m_DesignBean);

        MusicManager.Instance.PlayPress();
    }

    void OnEnable()
    {
        //图纸图片
        if (m_DesignBean != null)
        {
            m_Loading.SetActive(true);
            m_Icon.gameObject.SetActive(false);
            RemoteTextureManager.Instance.AddWorksPictureTask(m_DesignBean.path, false, this.m_Icon.gameObject, Tex => {

                m_Icon.gameObject.SetActive(true);
                m_Icon.texture = Tex;
                m_Loading.SetActive(false);
            });
        }
    }

    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
    #endregion


}
