/*
 * Contact popup with two buttons. Close hides this panel through the parent MainUI with a close
 * sound; the website button plays a press sound and opens a link read from text entry 6233 once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactUsMgr : MonoBehaviour
{
    [SerializeField]
    private Button m_CloseBtn;

    [SerializeField]
    private Button m_WebsiteBtn;

    private string url;

    private void Awake()
    {
        url = TextContentMeta.GetText(6233);

        m_CloseBtn.onClick.RemoveAllListeners();
        m_CloseBtn.onClick.AddListener(GoBack);

        m_WebsiteBtn.onClick.RemoveAllListeners();
        m_WebsiteBtn.onClick.AddListener(GotoWebsite);
    }

    private void GoBack()
    {
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        MusicManager.Instance.PlayClose();
    }

    private void GotoWebsite()
    {
        MusicManager.Instance.PlayPress();
        Application.OpenURL(url);
    }
}
