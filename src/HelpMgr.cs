/*
 * Root of the help screen. It wires the back, contact and top buttons, builds the category list
 * through FaqTypeMgr on Init, and tracks the last clicked category header so only one stays
 * expanded.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HelpMgr : MonoBehaviour
{
    [SerializeField]
    private Button m_BackBtn;

    [SerializeField]
    private FaqTypeMgr m_FaqTypeMgr;

    [SerializeField]
    private Button m_ContactUsBtn;
    [SerializeField]
    private Button m_TopBtn;

    [SerializeField]
    private RectTransform m_ContentRT;

    private HelpFirstMenuCtr m_FirstMenuCtr;

    private float m_MoveSpeed = 1500;


    private void Awake()
    {
        m_BackBtn.onClick.RemoveAllListeners();
        m_BackBtn.onClick.AddListener(GoBack);

        m_ContactUsBtn.onClick.RemoveAllListeners();
        m_ContactUsBtn.onClick.AddListener(GoContactUs);

        m_TopBtn.onClick.RemoveAllListeners();
        m_TopBtn.onClick.AddListener(GoTop);
    }

    public void Init()
    {
        m_FaqTypeMgr.Init(this);
    }

    private void GoBack()
    {
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        MusicManager.Instance.PlayClose();
    }

    private void GoContactUs()
    {
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<ContactUsMgr>();
        MusicManager.Instance.PlayPress();
    }

    private void GoTop()
    {
        float moveT =  m_ContentRT.rect.height / m_MoveSpeed;
        m_ContentRT.DOLocalMoveY(0, 1);
        MusicManager.Instance.PlayPress();
    }

    public void SetLastMenuCtr(HelpFirstMenuCtr LastMenuCtr)
    {
        // A repeat click on the same header is skipped here, so its own toggle stands. A different
        // header first collapses the previous one.
        if (m_FirstMenuCtr != null && !LastMenuCtr.Equals(m_FirstMenuCtr))
        {
            m_FirstMenuCtr.HideSecondMenu();
        }
        m_FirstMenuCtr = LastMenuCtr;
    }

    private void OnDisable()
    {
        // Returns the list to local y 0 in a short tween whenever the panel is disabled, so it
        // reopens at that scroll position.
        m_FaqTypeMgr.GetComponent<ScrollRect>().content.DOLocalMoveY(0, 0.1f);
    }
}
