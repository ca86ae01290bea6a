/*
 * Singleton host for the confirmation popup. The first instance to wake claims Instance and later
 * ones leave it alone; OnDestroy clears it only when this object holds it.
 */
using UnityEngine;
using UnityEngine.Events;
using XLua;

/// <summary>
/// All popup管理器
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class PopConfirmMgr : MonoBehaviour
{
    public static PopConfirmMgr Instance { get; private set; }
    public GameObject PopupPrefab;
    private PupConfirmCtr MyPopupCtrl;

    /// <summary>
    /// 開啟New Popup
    /// </summary>
    public void ShowPopup(int confirmID, int closeButtonID, UnityAction EnterBtnCollback)
    {
        // The popup is instantiated from PopupPrefab under this object on first use and then
        // reused for every later call.
        if (MyPopupCtrl == null)
        {
            Init();
        }
        MyPopupCtrl.ShowPopup(confirmID, closeButtonID, EnterBtnCollback);
    }

    /// <summary>
    /// 初始化Popup
    /// </summary>
    private void Init()
    {
        GameObject newPopup = Instantiate(PopupPrefab, this.transform);
        MyPopupCtrl = newPopup.GetComponent<PupConfirmCtr>();
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
