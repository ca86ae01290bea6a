// The "MainGameUI" scene's part: MainUI with its top bar, tab bar, back button, pages, panel root and popup root, and
// the shared managers. Each area joins its pages, panels and popups through its Join method (Scenes.<Area>.cs).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>What the area set-ups hang their objects on.</summary>
public sealed class MainScene
{
    /// <summary>
    /// Set before any Join runs, so every area set-up can reach MainUI through it.
    /// </summary>
    public MainUI UI;
    /// <summary>
    /// Pages is placed under PanelRoot, and PopupRoot is made later under the canvas. Panel and
    /// Popup parent their objects to these, so both roots must be assigned before any Join call, as
    /// MainGameUI does.
    /// </summary>
    public Transform Canvas, Pages, PanelRoot, PopupRoot;
    /// <summary>The tab bar's pages: 0 store, 1 friends, 2 mission map, 3 friends' circle and ranking, 4 own profile.</summary>
    public readonly GameObject[] Page = new GameObject[5];
    /// <summary>
    /// One mark node per tab, indexed like Page and tabs, each made under its own tab button.
    /// </summary>
    public readonly GameObject[] Mark = new GameObject[5];

    /// <summary>Places an area's page (holding an IPanelUIBase) at its tab.</summary>
    public T SetPage<T>(int index, string name) where T : Component
    {
        // index must be 0 to 4, or the array store throws; a second page at the same index
        // replaces the first in Page. Example: Map calls SetPage<MissionMapMgr>(2, "MissionMap"),
        // so Page[2] becomes the map page that JoinMail later searches.
        T page = Ui.Add<T>(name, Pages, false);
        Page[index] = page.gameObject;
        return page;
    }
    /// <summary>
    /// Panels share PanelRoot with the Pages node, while Popup uses PopupRoot.
    /// </summary>
    public T Panel<T>(string name) where T : Component { return Ui.Add<T>(name, PanelRoot, false); }
    public T Popup<T>(string name) where T : Component { return Ui.Add<T>(name, PopupRoot, false); }
}

public static partial class Scenes
{
    /// <summary>
    /// The position in this array is the page index passed to GotoMainPage and the index into Page
    /// and Mark, so reordering it changes which page each tab opens.
    /// </summary>
    static readonly string[] tabs = { "StoreTab", "FriendsTab", "MapTab", "CircleTab", "ProfileTab" };

    static void MainGameUI()
    {
        Root("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        Transform c = canvas.transform;
        var m = new MainScene { Canvas = c };
        m.UI = canvas.AddComponent<MainUI>();
        // PanelRoot has to exist first, because Pages is placed under it.
        m.PanelRoot = Ui.Node("PanelRoot", c).transform;
        m.Pages = Ui.Node("Pages", m.PanelRoot).transform;
        Ui.Add<RawImage>("Cover", c).gameObject.AddComponent<CoverMainPage>();
        m.UI.addTexture = Ui.Node("AddTexture", c);

        Transform top = Ui.Node("TopBar", c).transform;
        m.UI.m_Star = Ui.Label("Stars", top);
        m.UI.m_Money = Ui.Label("Money", top);
        m.UI.m_Diamond = Ui.Label("Diamonds", top);
        m.UI.m_Key = Ui.Label("Keys", top);
        Ui.Btn("PayButton", top).onClick.AddListener(m.UI.ShowPayPopup);
        Ui.Btn("HelpButton", top).onClick.AddListener(m.UI.ShowHelpPopup);

        GameObject tabBar = Ui.Node("TabBar", c);
        m.UI.m_TabBar = tabBar;
        for (int i = 0; i < tabs.Length; i++)
        {
            // Each pass gets its own copy. A lambda capturing i would share the one loop variable,
            // so every tab would call GotoMainPage(5) once the loop ends; with index, the third
            // tab calls GotoMainPage(2).
            int index = i;
            Button tab = Ui.Btn(tabs[i], tabBar.transform);
            tab.onClick.AddListener(() => m.UI.GotoMainPage(index));
            m.Mark[i] = Ui.Node(tabs[i] + "Mark", tab.transform, false);
        }
        Button back = Ui.Btn("BackButton", c);
        back.onClick.AddListener(m.UI.NavigationBack);
        m.UI.m_BackButton = back.gameObject;
        // GetChild(3) and GetChild(4) rely on the tab buttons being the tab bar's only children,
        // in the order of tabs, so they are CircleTab and ProfileTab. The marks hang under the
        // buttons and do not shift this count.
        m.UI.CircleOfFriendsRed = new[] { Ui.Node("CircleRedDot", tabBar.transform.GetChild(3), false) };
        m.UI.SelfDesignBlogRed = new[] { Ui.Node("ProfileRedDot", tabBar.transform.GetChild(4), false) };

        Ui.Add<RemoteTextureManager>("RemoteTextureManager", c);
        Ui.Add<PurchaserMgr>("PurchaserMgr", c);
        // PopupRoot must exist before the Join calls, since Popup parents every popup under it.
        m.PopupRoot = Ui.Node("PopupRoot", c).transform;
        Loading(c);
        Ui.Add<PopupMgr>("PopupMgr", c).Set("PopupPrefab", PopupPrefab);
        Ui.Add<PopConfirmMgr>("PopConfirmMgr", c).Set("PopupPrefab", ConfirmPrefab);
        Ui.Add<LightHintMgr>("LightHintMgr", c).Set("PopupPrefab", HintPrefab);

        // JoinMail reads Page[2], so JoinMissions must stay ahead of it in this sequence.
        JoinServices(m); JoinShop(m); JoinRoom(m); JoinMissions(m); JoinSocial(m); JoinMail(m);
        // These are handed over only after every Join, and as the same array objects, so MainUI
        // sees every page that SetPage stored.
        m.UI.m_MainPage = m.Page;
        m.UI.m_PageSelectMark = m.Mark;
        m.UI.m_PopupRoot = m.PopupRoot;
        m.UI.m_PanelRoot = m.PanelRoot;
        Wake();
    }

    // Each area's part of the scene, in its own file.
    static partial void JoinServices(MainScene m);
    static partial void JoinMail(MainScene m);
    static partial void JoinShop(MainScene m);
    static partial void JoinRoom(MainScene m);
    static partial void JoinMissions(MainScene m);
    static partial void JoinSocial(MainScene m);

    /// <summary>
    /// Each read of this property calls Ui.Prefab again. The confirm and close labels are made
    /// inside their buttons and passed to PupConfirmCtr along with the buttons.
    /// </summary>
    static GameObject ConfirmPrefab
    {
        get
        {
            return Ui.Prefab("Confirm", go =>
            {
                Button ok = Ui.Btn("ConfirmButton", go.transform), close = Ui.Btn("CloseButton", go.transform);
                go.AddComponent<PupConfirmCtr>().Set("confirmText", Ui.Label("ConfirmText", ok.transform))
                    .Set("closeButtonText", Ui.Label("CloseText", close.transform)).Set("confirmButton", ok).Set("closeButton", close);
            });
        }
    }
    static GameObject HintPrefab
    {
        get
        {
            return Ui.Prefab("Hint", go =>
            {
                // The hint's text and its background image become contentText and backGroundImg of
                // LightHintCtr.
                go.AddComponent<LightHintCtr>().Set("contentText", Ui.Label("HintText", go.transform)).Set("backGroundImg", Ui.Add<Image>("HintBack", go.transform).gameObject);
            });
        }
    }
}
