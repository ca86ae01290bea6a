/*
 * Each brand cell in a grid downloads and shows its brand's logo behind a loading indicator. The
 * main button opens the furniture filter panel for the brand, and the info button opens the brand
 * introduction panel. SetBrand starts the download and clears isBrandLogo until the texture
 * arrives. If the cell is disabled before then, OnDisable cancels the task keyed on the icon's
 * GameObject, and OnEnable restarts it because the flag is still false.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class BrandGridCtr : MonoBehaviour
{
    [SerializeField]
    private RawImage m_Icon;

    [SerializeField]
    private Image m_Loading;

    [SerializeField]
    private Button m_Button;

    [SerializeField]
    private Button m_InfoBtn;

    public int m_BrandId;

    /// <summary>
    /// Starts true, so a cell that was never given a brand makes no logo request when it is
    /// enabled.
    /// </summary>
    bool isBrandLogo = true;

    private void Awake()
    {
        // Runtime listeners are cleared before adding, so each button keeps one runtime handler
        // even if Awake logic runs again.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(GotoShop);

        m_InfoBtn.onClick.RemoveAllListeners();
        m_InfoBtn.onClick.AddListener(ShowBrandInfo);
    }

    public void SetBrand(int brandId)
    {
        isBrandLogo = false;
        m_BrandId = brandId;
        m_Loading.gameObject.SetActive(true);
        RemoteTextureManager.Instance.AddFurnitureBrandLogoTask(m_BrandId, m_Icon.gameObject, tex =>
        {
            m_Loading.gameObject.SetActive(false);
            m_Icon.texture = tex;
            isBrandLogo = true;
        });
    }

    public void GotoShop()
    {
        // A MainUI must exist among the parents, and the brand id is passed to the filter panel as
        // a BRAND filter.
        FilterMgr view = gameObject.GetComponentInParent<MainUI>().ShowPanel<FilterMgr>();
        view.SetFurnitureList(m_BrandId, FilterType.BRAND);
        MusicManager.Instance.PlayPress();
    }

    public void ShowBrandInfo()
    {
        FurnitureBrandMgr view = gameObject.GetComponentInParent<MainUI>().ShowPanel<FurnitureBrandMgr>();
        view.SetBrandIntroduction(m_BrandId);
        MusicManager.Instance.PlayPress();
    }

    void OnEnable()
    {
        if(!isBrandLogo)
        {
            m_Loading.gameObject.SetActive(true);
            RemoteTextureManager.Instance.AddFurnitureBrandLogoTask(m_BrandId, m_Icon.gameObject, tex =>
            {
                m_Loading.gameObject.SetActive(false);
                m_Icon.texture = tex;
                isBrandLogo = true;
            });
        }
    }

    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
}
