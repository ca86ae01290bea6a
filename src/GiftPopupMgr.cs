/*
 * Button handlers for a popup under MainUI: one closes the popup, and the other closes it and then
 * opens the PayPopupMgr panel.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class GiftPopupMgr : MonoBehaviour
{
    //退出事件
    public void HidePopup()
    {
        MusicManager.Instance.PlayClose();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }

    //打开购买钻石商城
    public void ShowPayPopup()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>();
    }
}
