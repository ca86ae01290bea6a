/*
 * Opens the SettingCtr popup through MainUI when this object is disabled.
 */
using UnityEngine;

/// <summary>
///      进入设置 打开设置窗口
/// </summary>
public class EnterSettingPop : MonoBehaviour
{
    private void OnDisable()
    {
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<SettingCtr>().ShowPopup();
    }
}
