/*
 * Shows one ranked design. Init displays a loading marker, requests the design's picture by path
 * and swaps it in when it arrives, and the button opens that design's detail panel. Any pending
 * picture request is cancelled when the cell is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 方案排行榜item
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class PopupTopDesignWorksCell : MonoBehaviour
{
    [SerializeField]
    private RawImage WorksImage = null;
    [SerializeField]
    private Button SkipBtn = null;
    [SerializeField]
    private GameObject LoadingGo = null;

    private DesignBean MyDesign;
    private PlayerBean MyUserInfo;

    public void Init(DesignBean Design, PlayerBean UserInfo)
    {
        MyDesign = Design;
        MyUserInfo = UserInfo;

        LoadingGo.SetActive(true);
        WorksImage.texture = null;
        // The request is keyed by WorksImage's GameObject, which is the same key OnDisable passes
        // to CancelTask.
        RemoteTextureManager.Instance.AddWorksPictureTask(MyDesign.path, false, WorksImage.gameObject, (MyTexture) =>
        {
            WorksImage.texture = MyTexture;
            LoadingGo.SetActive(false);
        });
        SkipBtn.onClick.RemoveAllListeners();
        SkipBtn.onClick.AddListener(SkipToWorksInfo);
    }

    /// <summary>
    /// 跳转到方案详情页
    /// </summary>
    private void SkipToWorksInfo()
    {
        // Hides the enclosing ranking popup before showing the detail panel with the stored player
        // and design.
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject.GetComponentInParent<PopupTopDesignMgr>().gameObject);
        gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyUserInfo, MyDesign);
    }

    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(WorksImage.gameObject);
        }
    }
}
