/*
 * Shows a player's profile panel and switches it between a works grid, a works list and an
 * inventory grid. BaseInit stores the player, resets the scroll position, shows a default photo
 * until the remote one arrives, fills in the name and level, then wires the tab toggles. The
 * toggle handlers all go through SwitchWindow, which shows one view at a time. It initializes a
 * view when the view becomes active and scrolls it to the top when the view was already showing.
 * BaseInit must run before any toggle event, because every view is initialized with MyUserInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class DesignBlogBase : MonoBehaviour
{
    [SerializeField]
    protected WorksGridCtrl WorksGridCtrlScript;
    [SerializeField]
    protected WorksListCtrl WorksListCtrlScript;
    [SerializeField]
    protected InventoryGridCtrl InventoryGridCtrlScript;
    [SerializeField]
    protected Sprite ShowBack;
    [SerializeField]
    protected Sprite ShowCheck;
    [SerializeField]
    protected Sprite HideBack;
    [SerializeField]
    protected Sprite HideCheck;
    [SerializeField]
    protected Texture DefaultPhoto;
    [SerializeField]
    protected Font Laoui;
    [SerializeField]
    protected Font LaouiB;

    [SerializeField]
    protected RawImage UserPhoto;
    [SerializeField]
    protected RawImage UserPhotoBig;
    [SerializeField]
    protected Text UserName;
    [SerializeField]
    protected Text ExpText;
    [SerializeField]
    protected Text StarsText;
    [SerializeField]
    protected Text LvText;
    [SerializeField]
    protected Image LvImage;
    [SerializeField]
    protected Toggle DesignBlogToggle;
    [SerializeField]
    protected Toggle InventoryToggle;
    [SerializeField]
    protected Text DesignBlogText;
    [SerializeField]
    protected Text InventoryText;
    [SerializeField]
    protected Toggle IsListToggle;
    [SerializeField]
    protected Image IsListBack;
    [SerializeField]
    protected Image IsListCheck;
    [SerializeField]
    protected RectTransform MainContent;
    /// <summary>
    /// Vertical local position that MainContent is reset to on every BaseInit, so each player's
    /// panel opens from the same spot.
    /// </summary>
    [SerializeField]
    protected float InitPos = 830f;
    [SerializeField]
    protected ClickToTop DesignBlogToTopCtrl;
    [SerializeField]
    protected ClickToTop InventoryToTopCtrl;
    
    /// <summary>
    /// Set only in BaseInit and handed to each view's Init in SwitchWindow.
    /// </summary>
    protected PlayerBean MyUserInfo;

    /// <summary>
    /// Cancels the photo task registered under UserPhoto's GameObject in BaseInit; the null check
    /// covers the manager no longer existing.
    /// </summary>
    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(UserPhoto.gameObject);
        }
    }

    protected void BaseInit(PlayerBean UserInfo)
    {
        MyUserInfo = UserInfo;
        MainContent.localPosition = new Vector3(MainContent.localPosition.x, InitPos, MainContent.localPosition.z);
        // The default texture is set first so a previous player's photo doesn't stay visible while
        // the new one downloads.
        UserPhoto.texture = DefaultPhoto;
        UserPhotoBig.texture = DefaultPhoto;
        // The task is keyed by UserPhoto's GameObject, the same key OnDisable cancels; one
        // downloaded texture fills both the small and the big image.
        RemoteTextureManager.Instance.AddUserPhotoTask(UserInfo.path, UserInfo.fbid, UserPhoto.gameObject, (Texture2D MyTexture) => {
            UserPhoto.texture = MyTexture;
            UserPhotoBig.texture = MyTexture;
        });
        UserName.text = UserInfo.name;
        LvInit();
        ToggleInit();
    }

    protected void CleanCell()
    {
        WorksGridCtrlScript.Clean();
        WorksListCtrlScript.Clean();
        InventoryGridCtrlScript.Clean();
        // With every flag false, SwitchWindow deactivates each view that is active and initializes
        // none.
        SwitchWindow(false,false,false);
    }

    private void LvInit()
    {
        ExpText.text = MyUserInfo.exp.ToString("N0");
        // Stars are kept in hundredths, e.g. 1234 shows as "12.34".
        StarsText.text = (MyUserInfo.stars / 100f).ToString("F2");

        int LvLimit = UtilsConfigMeta.Get(1).LevelLimit;

        // PrevMeta starts at level 1 with 0 exp and NextMeta at the entry fetched for LvLimit - 1;
        // the loop replaces them with the last reached entry and the first unreached one, stopping
        // at the first entry above the level limit. Example: entries at 100 exp (level 2) and 300
        // exp (level 3) with 150 exp give level 2 and a fill of (150-100)/(300-100) = 0.25.
        LevelPrizeMeta PrevMeta = new LevelPrizeMeta { Levels = 1, Exp = 0 };
        LevelPrizeMeta NextMeta = LevelPrizeMeta.Get(LvLimit - 1);
        foreach (LevelPrizeMeta meta in LevelPrizeMeta.GetAll())
        {
            if (meta.Levels > LvLimit)
                break;
            
            if (MyUserInfo.exp >= meta.Exp)
                PrevMeta = meta;
            else
            {
                NextMeta = meta;
                break;
            }
        }
        
        LvText.text = PrevMeta.Levels.ToString();

        // When no unreached entry replaced NextMeta, its Exp can be at or below PrevMeta's, so the
        // bar shows full instead of dividing by zero or a negative range.
        if (NextMeta.Exp <= PrevMeta.Exp)
            LvImage.fillAmount = 1;
        else
            LvImage.fillAmount = (float)(MyUserInfo.exp - PrevMeta.Exp) / (NextMeta.Exp - PrevMeta.Exp);
        
    }

    private void ToggleInit()
    {
        DesignBlogToggle.isOn = true;
        InventoryToggle.isOn = false;
        IsListToggle.isOn = true;
        
        // Listeners are cleared before being added so repeated BaseInit calls don't stack
        // duplicate handlers.
        DesignBlogToggle.onValueChanged.RemoveAllListeners();
        DesignBlogToggle.onValueChanged.AddListener(OnValChangedDesignBlog);

        InventoryToggle.onValueChanged.RemoveAllListeners();
        InventoryToggle.onValueChanged.AddListener(OnValChangedInventory);

        IsListToggle.onValueChanged.RemoveAllListeners();
        IsListToggle.onValueChanged.AddListener(OnValChangedIsList);

        // Called directly because DesignBlogToggle may already have been on, and then setting isOn
        // fires no change event.
        OnValChangedDesignBlog(true);
    }

    private void OnValChangedDesignBlog(bool IsOn)
    {
        // Off events are ignored, so only the tab being switched on restyles the panel.
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        // The active tab gets the bold font and blue; the other tab gets the regular font and
        // gray.
        DesignBlogText.font = LaouiB;
        DesignBlogText.color = new Color(91/255f, 137/255f, 171/255f, 1);
        InventoryText.font = Laoui;
        InventoryText.color = new Color(109/255f, 109/255f, 109/255f, 1);
        IsListBack.sprite = ShowBack;
        IsListCheck.sprite = ShowCheck;
        IsListToggle.interactable = true;
        // IsListToggle keeps the grid/list choice across tab switches: on shows the works list,
        // off shows the works grid.
        if (IsListToggle.isOn)
        {
            SwitchWindow(false, true,false);
        }
        else
        {
            SwitchWindow(true, false,false);
        }

        DesignBlogToTopCtrl.enabled = true;
        InventoryToTopCtrl.enabled = false;
        
    }

    private void OnValChangedInventory(bool IsOn)
    {
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        InventoryText.font = LaouiB;
        InventoryText.color = new Color(91 / 255f, 137 / 255f, 171 / 255f, 1);
        DesignBlogText.font = Laoui;
        DesignBlogText.color = new Color(109 / 255f, 109 / 255f, 109 / 255f, 1);
        // While the inventory is shown, the grid/list switch uses the hidden-look sprites and
        // can't be clicked.
        IsListBack.sprite = HideBack;
        IsListCheck.sprite = HideCheck;
        IsListToggle.interactable = false;
        SwitchWindow(false,false,true);

        DesignBlogToTopCtrl.enabled = false;
        InventoryToTopCtrl.enabled = true;
    }

    /// <summary>
    /// Both states pick a view, so unlike the tab handlers this acts on off events too.
    /// </summary>
    private void OnValChangedIsList(bool IsOn)
    {
        MusicManager.Instance.PlayPress();

        if (IsOn)
        {
            SwitchWindow(false, true,false);
        }
        else
        {
            SwitchWindow(true, false,false);
        }
    }

    /// <summary>
    /// For each view: if its active state must change, it is set, and the view is initialized when
    /// it turns on; if it is already in the wanted state and should be shown, it is scrolled to the
    /// top instead. Example: switching from the inventory back to the design blog with list mode on
    /// while the works list is still active scrolls the list to the top without reloading it.
    /// </summary>
    private void SwitchWindow(bool IsWorksGrid,bool IsWorksList, bool IsInventoryGrid)
    {
        if (WorksGridCtrlScript.gameObject.activeSelf != IsWorksGrid)
        {
            WorksGridCtrlScript.gameObject.SetActive(IsWorksGrid);
            if (IsWorksGrid)
                WorksGridCtrlScript.Init(MyUserInfo);
        }
        else
        {
            if (IsWorksGrid)
                WorksGridCtrlScript.ToTop();
        }

        if (WorksListCtrlScript.gameObject.activeSelf != IsWorksList)
        {
            WorksListCtrlScript.gameObject.SetActive(IsWorksList);
            if (IsWorksList)
                WorksListCtrlScript.Init(MyUserInfo);
        }
        else
        {
            if (IsWorksList)
                WorksListCtrlScript.ToTop();
        }

        if (InventoryGridCtrlScript.gameObject.activeSelf != IsInventoryGrid)
        {
            InventoryGridCtrlScript.gameObject.SetActive(IsInventoryGrid);
            if (IsInventoryGrid)
                InventoryGridCtrlScript.Init(MyUserInfo);
        }
        else
        {
            if (IsInventoryGrid)
                InventoryGridCtrlScript.ToTop();
        }
    }
}
