/*
 * Popup showing one FAQ entry. Init looks up the FaqId and fills the question and answer texts
 * with literal backslash-n turned into line breaks; the back button hides the popup through MainUI
 * with a close sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionMgr : MonoBehaviour
{
    [SerializeField]
    private Button m_BackBtn;
    [SerializeField]
    private Text m_QuestionText;
    [SerializeField]
    private Text m_SolutionText;

    private void Awake()
    {
        m_BackBtn.onClick.RemoveAllListeners();
        m_BackBtn.onClick.AddListener(GoBack);
    }

    public void Init(int FaqId)
    {
        FaqContentMeta faqMeta = FaqContentMeta.Get(FaqId);

        m_QuestionText.text = faqMeta.FaqTitle.Replace("\\n", "\n");
        m_SolutionText.text = faqMeta.FaqContent.Replace("\\n", "\n");
    }

    private void GoBack()
    {
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        MusicManager.Instance.PlayClose();
    }
}
