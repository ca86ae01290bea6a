/*
 * Runs a report panel with two option toggles, a submit button and a close button. Awake binds the
 * four button handlers, and Init clears both options and stores the given player record. Each
 * toggle flips its own flag, check image and text color. Submit and close both hide the panel
 * through the parent MainUI; submit then shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class ReportMgr : MonoBehaviour
{
    [SerializeField]
    private Button m_FirstBtn;
    [SerializeField]
    private GameObject m_FirstImage;

    [SerializeField]
    private Button m_SecondBtn;
    [SerializeField]
    private GameObject m_SecondImage;

    [SerializeField]
    private Button m_SubmitBtn;

    [SerializeField]
    private Button m_CloseBtn;

    [SerializeField]
    private Text m_FirstText;
    [SerializeField]
    private Text m_SecondText;


    private bool isDownFirstBtn;
    private bool isDownSecondBtn;

    PlayerBean playerBean;

    private void Awake()
    {
        // Runtime listeners are cleared before each add so every button gets exactly one handler
        // from code.
        this.m_FirstBtn.onClick.RemoveAllListeners();
        this.m_FirstBtn.onClick.AddListener(FirstBtnOnClick);
        this.m_SecondBtn.onClick.RemoveAllListeners();
        this.m_SecondBtn.onClick.AddListener(SecondBtnOnClick);
        this.m_SubmitBtn.onClick.RemoveAllListeners();
        this.m_SubmitBtn.onClick.AddListener(SubmitBtnOnClick);
        this.m_CloseBtn.onClick.RemoveAllListeners();
        this.m_CloseBtn.onClick.AddListener(CloseBtnOnClick);
    }

    /// <summary>
    /// The player record is optional; null is accepted and stored as is.
    /// </summary>
    public void Init(PlayerBean playerBean = null)
    {
        this.isDownFirstBtn = false;
        this.isDownSecondBtn = false;
        this.m_FirstImage.SetActive(this.isDownFirstBtn);
        this.m_SecondImage.SetActive(this.isDownSecondBtn);

        // Both texts start in the unselected color that the toggle handlers switch away from.
        this.m_FirstText.color= new Color32(181, 181, 181, 255);
        this.m_SecondText.color = new Color32(181, 181, 181, 255);


        this.playerBean = playerBean;
    }

    /// <summary>
    /// 第一个选项按钮点击
    /// </summary>
    private void FirstBtnOnClick()
    {
        this.isDownFirstBtn = !this.isDownFirstBtn;
        // The darker color marks a selected option and the lighter one an unselected option,
        // matching the image shown on the next line.
        this.m_FirstText.color = this.isDownFirstBtn ? new Color32(58, 58, 58, 255): new Color32(181, 181, 181, 255);
        this.m_FirstImage.SetActive(this.isDownFirstBtn);
        MusicManager.Instance.PlayPress();
    }

    /// <summary>
    /// 第二个选项按钮点击
    /// </summary>
    private void SecondBtnOnClick()
    {
        this.isDownSecondBtn = !this.isDownSecondBtn;
        this.m_SecondText.color = this.isDownSecondBtn ? new Color32(58, 58, 58, 255) : new Color32(181, 181, 181, 255);
        this.m_SecondImage.SetActive(this.isDownSecondBtn);
        MusicManager.Instance.PlayPress();
    }

    /// <summary>
    /// 提交反馈
    /// </summary>
    private void SubmitBtnOnClick()
    {
        if (!this.m_FirstBtn && !this.m_SecondBtn ) 
        {
            GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        }
        else
        {
            GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        }

        // The popup is shown after the panel is hidden, whichever options were chosen.
        PopupMgr.Instance.ShowPopup(6001, 3027, 5005);
        MusicManager.Instance.PlayPress();
    }

    /// <summary>
    /// 关闭按钮点击
    /// </summary>
    private void CloseBtnOnClick()
    {
        // Closing only hides the panel; the option flags stay as they were until the next Init.
        GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        MusicManager.Instance.PlayClose();
    }

}
