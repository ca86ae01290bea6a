/*
 * Handles one furniture picture slot: a loading marker shows until the remote texture for the
 * given id arrives, and disabling the slot cancels its pending request.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 家具商城-家具提示Cell
/// </summary>
[XLua.Hotfix]
public class FurniturePopCell : MonoBehaviour
{
    [SerializeField]
    private RawImage FurnitureImage;
    [SerializeField]
    private GameObject LoadingGo;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="Id">家具Id</param>
    public void Init(int Id)
    {
        FurnitureImage.gameObject.SetActive(false);
        LoadingGo.SetActive(true);

        // The task is registered under this slot's object, which is the same key OnDisable cancels
        // by.
        RemoteTextureManager.Instance.AddFuniturePictureTask(Id, false, this.gameObject, (MyTexture) =>
        {
            FurnitureImage.gameObject.SetActive(true);
            FurnitureImage.texture = MyTexture;

            LoadingGo.SetActive(false);
        });
    }


    /// <summary>
    /// 清理
    /// </summary>
    private void OnDisable()
    {
        // Cancelling is skipped when no manager instance exists.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(this.gameObject);
        }
    }
}
