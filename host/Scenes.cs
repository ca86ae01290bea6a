// The scene files' part: what building each of the game's three scenes creates, with the references the scripts read.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Pairs each scene name with the method that builds that scene's objects.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Update", Update);
        SceneManager.Register("Login", Login);
        SceneManager.Register("MainGameUI", MainGameUI);
    }

    // Scene objects get their references before they wake: roots are built inactive, then switched on in order.
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Creates a parentless node, passing false, and queues it for Wake. Every builder must end
    /// with Wake; otherwise its roots stay off until the next build's Wake switches them on.
    /// </summary>
    internal static GameObject Root(string name)
    {
        GameObject go = Ui.Node(name, null, false);
        roots.Add(go);
        return go;
    }
    /// <summary>
    /// Activates the roots in the order Root queued them: for the Update scene that is EventSystem,
    /// then LuaGlobal, then Canvas. It then empties the list so the next build starts with none.
    /// </summary>
    static void Wake()
    {
        foreach (GameObject go in roots) go.SetActive(true);
        roots.Clear();
    }

    /// <summary>
    /// Builds the Update scene: an EventSystem, the LuaGlobal root, and a canvas whose Update child
    /// carries StreamingAssetsManager and the Update script, which gets the label and the popup.
    /// </summary>
    static void Update()
    {
        Root("EventSystem").AddComponent<EventSystem>();
        Root("LuaGlobal").AddComponent<LuaGlobal>();
        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject update = Ui.Node("Update", canvas.transform);
        update.AddComponent<StreamingAssetsManager>();
        // The popup is an inactive child of this canvas and is built before the Update script. It
        // is handed over as PopupPrefab although it is a scene object.
        var popup = UpdatePopup(canvas.transform);
        // global:: is required because, inside Scenes, the name Update means this method, not the
        // component type.
        update.AddComponent<global::Update>()
            .Set("m_text", Ui.Label("UpdateText", canvas.transform))
            .Set("PopupPrefab", popup);
        Wake();
    }

    /// <summary>
    /// Builds the popup under parent with false and hands PopupCtrlUpdate its references by field
    /// name. InfoText sits inside InfoBox, EnterBtnText inside EnterBtn, and BuyInfo is also built
    /// with false.
    /// </summary>
    static GameObject UpdatePopup(Transform parent)
    {
        GameObject go = Ui.Node("UpdatePopup", parent, false);
        var info = Ui.Node("InfoBox", go.transform);
        var enter = Ui.Btn("EnterBtn", go.transform);
        go.AddComponent<PopupCtrlUpdate>()
            .Set("TitleText", Ui.Label("TitleText", go.transform))
            .Set("InfoText", Ui.Label("InfoText", info.transform))
            .Set("BuyInfoGo", Ui.Node("BuyInfo", go.transform, false))
            .Set("EnterBtn", enter)
            .Set("EnterBtnText", Ui.Label("EnterBtnText", enter.transform))
            .Set("LeftBtn", Ui.Btn("LeftBtn", go.transform))
            .Set("RightBtn", Ui.Btn("RightBtn", go.transform));
        return go;
    }

    /// <summary>
    /// Builds the Login scene: a GameGlobal root carrying GameGlobal, NetworkClient, FBTools and
    /// AppsFlyerInit; a MusicManager with three named clips; and a canvas holding the background,
    /// LoginMgr, the loading overlay and the popup root.
    /// </summary>
    static void Login()
    {
        Root("EventSystem").AddComponent<EventSystem>();
        GameObject global = Root("GameGlobal");
        global.AddComponent<GameGlobal>();
        global.AddComponent<NetworkClient>();
        global.AddComponent<FBTools>();
        global.AddComponent<AppsFlyerInit>();
        GameObject music = Root("MusicManager");
        music.AddComponent<MusicManager>().Set("menu", Clip("menu")).Set("press", Clip("press")).Set("close", Clip("close"));

        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        Transform c = canvas.transform;
        // The background: the stored cover (the built-in one, a blank placeholder, for index 1), and the next one fetched.
        var cover = new Texture2D(1, 1);
        RawImage background = Ui.Add<RawImage>("Background", c);
        background.texture = cover;
        // CoverImg's FirstImage is the same texture object the RawImage shows.
        background.gameObject.AddComponent<CoverImg>().FirstImage = cover;
        background.gameObject.AddComponent<CoverMgr>();
        c.gameObject.AddComponent<LoginMgr>()
            .Set("AccountLoginBtn", Ui.Btn("AccountLoginBtn", c, "Account"))
            .Set("FacebookLoginBtn", Ui.Btn("FacebookLoginBtn", c, "Facebook"))
            .Set("FacebookBindBtn", Ui.Btn("FacebookBindBtn", c, "Bind Facebook"))
            .Set("verson", Ui.Label("Version", c))
            .Set("cdnUrl", Ui.Label("CdnUrl", c))
            .Set("serverUrl", Ui.Label("ServerUrl", c));
        Loading(c);
        Ui.Add<PopupMgr>("PopupRoot", c).Set("PopupPrefab", PopupPrefab);
        Wake();
    }

    /// <summary>
    /// Makes an AudioClip that holds nothing but the given name.
    /// </summary>
    internal static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    /// <summary>
    /// Internal, so other parts of Scenes can reuse it. The overlay's Image becomes
    /// LoadingBackAppear's backGround, and the Spinner child gets m_Speed 180. A separate Loading
    /// node's LoadingCtrl gets the overlay's RectTransform as LoadRt.
    /// </summary>
    internal static void Loading(Transform parent)
    {
        var overlay = Ui.Node("LoadingOverlay", parent);
        overlay.AddComponent<Image>();
        overlay.AddComponent<LoadingBackAppear>().Set("backGround", overlay.GetComponent<Image>()).Set("black", Color.black);
        Ui.Add<LoadingRotation>("Spinner", overlay.transform).Set("m_Speed", 180f);
        Ui.Add<LoadingCtrl>("Loading", parent).Set("LoadRt", overlay.GetComponent<RectTransform>());
    }

    // A prefab asset: built once, never in a scene; PopupMgr instantiates it.
    static GameObject PopupPrefab
    {
        get
        {
            // Each read of this property calls Ui.Prefab again. The callback adds a BuyInfo group
            // built with false that holds two count labels and two icons, gives each button its
            // own text label, and hands all of them to PopupCtrl by field name.
            return Ui.Prefab("Popup", go =>
            {
                Transform t = go.transform;
                var title = Ui.Label("TitleText", t);
                var info = Ui.Node("InfoBox", t);
                var buy = Ui.Node("BuyInfo", t, false);
                var enter = Ui.Btn("EnterBtn", t);
                var left = Ui.Btn("LeftBtn", t);
                var right = Ui.Btn("RightBtn", t);
                go.AddComponent<PopupCtrl>()
                    .Set("TitleText", title)
                    .Set("InfoText", Ui.Label("InfoText", info.transform))
                    .Set("BuyInfoGo", buy)
                    .Set("DiamondCountText", Ui.Label("DiamondCount", buy.transform))
                    .Set("GoodsCountText", Ui.Label("GoodsCount", buy.transform))
                    .Set("MoneyIcon", Ui.Add<Image>("MoneyIcon", buy.transform))
                    .Set("KeyIcon", Ui.Add<Image>("KeyIcon", buy.transform))
                    .Set("EnterBtn", enter).Set("EnterBtnText", Ui.Label("EnterBtnText", enter.transform))
                    .Set("LeftBtn", left).Set("LeftBtnText", Ui.Label("LeftBtnText", left.transform))
                    .Set("RightBtn", right).Set("RightBtnText", Ui.Label("RightBtnText", right.transform));
            });
        }
    }
}
