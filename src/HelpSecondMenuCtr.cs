/*
 * One question row. Init stores a FaqId and shows its title with escaped line breaks converted; a
 * click plays a press sound and opens the QuestionMgr popup through MainUI, passing the stored id.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpSecondMenuCtr : MonoBehaviour
{
    [SerializeField]
    private Text m_QuestionText;
    [SerializeField]
    private Button m_QuestionBtn;

    private int m_FaqId;

    private void Awake()
    {
        m_QuestionBtn.onClick.RemoveAllListeners();
        m_QuestionBtn.onClick.AddListener(ShowQuestin);
    }

    public void Init(int FaqId)
    {
        m_FaqId = FaqId;
        FaqContentMeta faqMeta = FaqContentMeta.Get(FaqId);

        m_QuestionText.text = faqMeta.FaqTitle.Replace("\\n", "\n");
    }

    private void ShowQuestin()
    {
        MusicManager.Instance.PlayPress();

        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<QuestionMgr>().Init(m_FaqId);
    }
}
