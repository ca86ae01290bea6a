/*
 * Confirmation popup that is shown and hidden by scale, one or zero, instead of deactivation.
 * ShowPopup also moves it to the last sibling so it draws above its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

/// <summary>
/// 跳窗控制器
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class PupConfirmCtr: MonoBehaviour
{
    public Text confirmText;
    public Text closeButtonText;
    public Button confirmButton;
    public Button closeButton;

    public void ShowPopup(int confirmButtonID, int closeButtonID, UnityAction EnterBtnCollback)
    {
        (GetComponent<RectTransform>()).localScale = Vector3.one;
        (GetComponent<RectTransform>()).SetAsLastSibling();
        confirmText.text = TextContentMeta.GetText(confirmButtonID);
        closeButtonText.text = TextContentMeta.GetText(closeButtonID);
        // Clearing the listeners on each show stops callbacks from earlier popups from piling up.
        // ClosePopup is added first, so it runs before the caller's callback.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(ClosePopup);
        if (EnterBtnCollback != null)
        {
            confirmButton.onClick.AddListener(EnterBtnCollback);
        }
    }

    public void ClosePopup()
    {
        MusicManager.Instance.PlayPress();
        (GetComponent<RectTransform>()).localScale = Vector3.zero;
    }

    private void Awake()
    {
        // The close button is wired once here and is not reset by ShowPopup.
        closeButton.onClick.AddListener(ClosePopup);
    }
}
