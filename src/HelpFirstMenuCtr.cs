/*
 * One collapsible FAQ category header. SetQuestionInfo resets it to collapsed and sets its title.
 * A click toggles the question list below it and then tells HelpMgr, which collapses whichever
 * other header was open. The m_isCollapsed flag decides whether UpdateSecondMenu expands or
 * collapses, and the arrow rotation and shadow follow that flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HelpFirstMenuCtr : MonoBehaviour
{
    [SerializeField]
    private Button m_FirstMenuBtn;
    [SerializeField]
    private Text m_FirstMenuText;
    [SerializeField]
    private RectTransform m_Arrow;
    [SerializeField]
    private RectTransform m_SecondMenuParent;
    [SerializeField]
    private FaqTitleMgr m_FaqTitleMgr;
    [SerializeField]
    private RectTransform m_ViewPortRT;
    [SerializeField]
    private RectTransform m_ContentRT;
    [SerializeField]
    private GameObject m_Shadow;

    private float m_Scale;
    private int m_faqTypeId;
    private HelpMgr m_HelpMgr;

    private float m_MoveSpeed = 1500;
    private bool m_isCollapsed = true;

    private void Awake()
    {
        m_FirstMenuBtn.onClick.RemoveAllListeners();
        m_FirstMenuBtn.onClick.AddListener(OnButtonDown);
        // Screen height divided by 1920, so a 960-pixel-high screen gives 0.5.
        m_Scale = Screen.height / 1920f;
    }

    public void SetQuestionInfo(int faqTypeId,HelpMgr helpMgr)
    {
        m_SecondMenuParent.gameObject.SetActive(false);
        m_HelpMgr = helpMgr;
        HideSecondMenu();

        m_faqTypeId = faqTypeId;
        FaqTypeMeta typeMeta = FaqTypeMeta.Get(faqTypeId);
        // Literal backslash-n sequences in the table text become real line breaks.
        m_FirstMenuText.text = TextContentMeta.GetText(typeMeta.TypeNameId).Replace("\\n", "\n");
    }

    private void OnButtonDown()
    {
        UpdateSecondMenu();
        MusicManager.Instance.PlayPress();
        // HelpMgr is notified after the toggle, so it can collapse the previous header without
        // touching this one.
        m_HelpMgr.SetLastMenuCtr(this);
    }

    public void HideSecondMenu()
    {
        // Forcing the flag to false first makes UpdateSecondMenu take its collapse branch, so the
        // header always ends collapsed whatever its prior state.
        m_isCollapsed = false;
        m_Shadow.SetActive(false);
        UpdateSecondMenu();
    }

    /// <summary>
    /// m_isCollapsed means the category is shut, so the next call expands: true expands and flips
    /// it false, false collapses and flips it true.
    /// </summary>
    private void UpdateSecondMenu()
    {
        if (m_isCollapsed)
        {
            // Expanding rebuilds the question rows for this category every time rather than
            // keeping the earlier list.
            m_FaqTitleMgr.Init(m_faqTypeId);
            m_SecondMenuParent.gameObject.SetActive(true);
            m_SecondMenuParent.GetComponent<FaqTitleMgr>().Init(m_faqTypeId);
            m_Arrow.localEulerAngles = new Vector3(0, 0, -90);
            m_isCollapsed = false;
            m_Shadow.SetActive(true);
        }
        else
        {
            // Collapse mirrors expand step for step, so the flag, arrow and shadow stay in
            // agreement.
            m_FaqTitleMgr.Hide();
            m_SecondMenuParent.gameObject.SetActive(false);
            m_Arrow.localEulerAngles = new Vector3(0, 0, 0);
            m_isCollapsed = true;
            m_Shadow.SetActive(false);
        }
    }

    private void SetTop()
    {
        float ContentH = m_ContentRT.rect.height;
        float MaskH = m_ViewPortRT.rect.height;
        float ContentRTWorldY = m_ContentRT.position.y;
        float MaskRTWorldY = m_ViewPortRT.position.y;
        float OffsetY = ContentRTWorldY - MaskRTWorldY;
        float BelowRowH = ContentH - (m_ContentRT.transform.position.y - this.transform.position.y);
        if (BelowRowH >= MaskH)
        {
            float moveH = MaskRTWorldY - this.transform.position.y;
            float time = moveH / m_MoveSpeed;
            m_ContentRT.DOLocalMoveY((m_ContentRT.localPosition.y + moveH) * m_Scale, Mathf.Abs(time));
        }
        else
        {
            float moveH = ContentH - OffsetY - MaskH;
            float time = moveH / m_MoveSpeed;
            m_ContentRT.DOLocalMoveY((m_ContentRT.localPosition.y + moveH) * m_Scale, Mathf.Abs(time));
        }
    }
}
