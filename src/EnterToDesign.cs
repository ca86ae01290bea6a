/*
 * Skips the MissionInfoMgr under MainUI to its design step when this object is disabled.
 */
using UnityEngine;

/// <summary>
///     用于初始化过度界面 用于直接进入编辑场景 跳转任务
/// </summary>
public class EnterToDesign : MonoBehaviour
{
    private void OnDisable()
    {
        this.gameObject.GetComponentInParent<MainUI>().GetComponentInChildren<MissionInfoMgr>().SkipToDesign();
    }
}
