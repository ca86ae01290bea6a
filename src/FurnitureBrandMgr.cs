/*
 * Panel that shows one brand's title, description and picture, and links to that brand's furniture
 * in the filter panel and to its website. SetBrandIntroduction stores the id and the brand's meta,
 * fills the texts, and starts a picture download keyed on the icon's GameObject, which OnDisable
 * cancels. GotoShop and GotoWebsite then act on the stored id and meta.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 家具品牌管理类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class FurnitureBrandMgr : MonoBehaviour,IPanelUIBase
{
    [SerializeField]
    private Text m_BrandTitle;

    [SerializeField]
    private RawImage m_Icon;

    [SerializeField]
    private Image m_Loading;

    [SerializeField]
    private Text m_BrandInfo;  //品牌文本

    int m_BrandId;

    void OnDisable()
    {
        //取消贴图下载任务
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }

    public void SetBrandIntroduction(int brandId)
    {
        m_BrandId = brandId;

        meta = FurnitureBrandMeta.Get(m_BrandId);
        // A BrandId of 0 leaves the title empty; otherwise the title text comes from the
        // FurnitureClassMeta looked up with that same id.
        if (meta.BrandId != 0)
        {
            m_BrandTitle.text = TextContentMeta.Get(FurnitureClassMeta.Get(meta.BrandId).ClassNameId).TextContent.Replace("\\n", "\n");
        }
        else
        {
            m_BrandTitle.text = string.Empty;
        }
        // Literal backslash-n sequences in the stored text are turned into real line breaks.
        m_BrandInfo.text = TextContentMeta.Get(meta.BrandBriefId).TextContent.Replace("\\n", "\n");

        // The previous brand's picture is dropped and the loading image shown until the texture
        // arrives.
        m_Icon.texture = null;
        m_Loading.gameObject.SetActive(true);
        RemoteTextureManager.Instance.AddFurnitureBrandPictureTask(m_BrandId, m_Icon.gameObject, (Texture2D tex) =>
        {
            m_Loading.gameObject.SetActive(false);
            m_Icon.texture = tex;
        });

        

    }

    public void GotoShop()
    {
        FilterMgr view = gameObject.GetComponentInParent<MainUI>().ShowPanel<FilterMgr>();
        view.SetFurnitureList(m_BrandId, FilterType.BRAND);
        
        MusicManager.Instance.PlayPress();
    }

    /// <summary>
    /// Assigned only by SetBrandIntroduction, so GotoWebsite depends on that call having run first.
    /// </summary>
    FurnitureBrandMeta meta;
    //前往品牌网站
    public void GotoWebsite()
    {
        string url = meta.BrandLink;
        Application.OpenURL(url);
        MusicManager.Instance.PlayPress();
    }



    #region UI in&ui out
    public void SkipShow()
    {
    }

    public void SkipHide()
    {
    }

    public void BackShow()
    {
    }

    public void BackHide()
    {
    }
    #endregion
}
