// The "MainGameUI" scene's shop part: the store page (new arrivals, brands, types), the filter and brand panels, the
// furniture info popup with its buy button, and the pay popup with its card, diamond-pack and convert cells.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void JoinShop(MainScene m)
    {
        StoreMgr store = m.SetPage<StoreMgr>(0, "StorePage");
        Transform s = store.transform;
        // One ToggleGroup over the three store tabs, so the tabs act as a single choice among New,
        // Brands and Types.
        ToggleGroup tabs = Ui.Add<ToggleGroup>("StoreTabs", s);
        // Only the new-arrivals image starts active; the brand and type images are made with the
        // false argument, matching the Brand and Type lists that Logos builds inactive. Each Set
        // hands the store manager the object under the given field name and returns the manager,
        // so the whole chain fills one object.
        store.Set("NewArrivalsToggle", Tab("NewArrivalsTab", tabs, "New")).Set("BrandToggle", Tab("BrandsTab", tabs, "Brands")).Set("TypeToggle", Tab("TypesTab", tabs, "Types"))
            .Set("NewarrivalsImage", Ui.Node("NewArrivalsImage", s)).Set("LeftImage", Ui.Node("LeftImage", s))
            .Set("BrandImage", Ui.Node("BrandImage", s, false)).Set("TypeImage", Ui.Node("TypeImage", s, false))
            .Set("NewArrivals", NewArrivals(s)).Set("Brand", Logos<BrandMgr, BrandGridCtr>("Brands", "BrandLogo", s))
            .Set("Type", Logos<TypeMgr, TypeGridCtr>("Types", "TypeIcon", s));

        // The filter panel is built as a panel of the main scene and passed whole to FilterPanel,
        // which wires its list, tag bar and tag selector.
        FilterPanel(m.Panel<FilterMgr>("FilterPanel"));

        FurnitureBrandMgr brand = m.Panel<FurnitureBrandMgr>("BrandPage");
        Transform b = brand.transform;
        // The brand page's title, picture, loading image and brief are given to FurnitureBrandMgr
        // under its own field names.
        brand.Set("m_BrandTitle", Ui.Label("BrandTitle", b)).Set("m_Icon", Ui.Add<RawImage>("BrandPicture", b))
            .Set("m_Loading", Ui.Add<Image>("BrandPictureLoading", b)).Set("m_BrandInfo", Ui.Label("BrandBrief", b));
        // These two buttons get runtime listeners that point straight at the brand manager's
        // methods, not the name-based Ui.Wire used for cloned cells.
        Ui.Btn("BrandShopButton", b, "Shop").onClick.AddListener(brand.GotoShop);
        Ui.Btn("BrandWebsiteButton", b, "Website").onClick.AddListener(brand.GotoWebsite);

        // The info and pay popups are built by their own helpers below.
        FitmentInfo(m.Popup<FitmentInfoMgr>("FurnitureInfo"));
        PayPopup(m.Popup<PayPopupMgr>("PayPopup"));
    }

    /// <summary>
    /// Creates the toggle under the group's object, joins it to the group and then adds its label.
    /// PayPopup reads this label back with GetChild(0), so nothing may be added to the toggle
    /// before the label.
    /// </summary>
    static Toggle Tab(string name, ToggleGroup group, string label)
    {
        Toggle t = Ui.Add<Toggle>(name, group.transform);
        t.group = group;
        Ui.Label(name + "Text", t.transform, label);
        return t;
    }

    /// <summary>
    /// Sets a fixed width and height through sizeDelta and returns the cast RectTransform; the cast
    /// throws if the object has only a plain Transform.
    /// </summary>
    static RectTransform Size(Component c, float w, float h)
    {
        var rt = (RectTransform)c.transform;
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>
    /// Adds a new LayoutElement so a parent layout group sizes the object to h; h = 0 gives the
    /// collapsed spacers used around the new-arrivals panels.
    /// </summary>
    static LayoutElement Height(Component c, float h)
    {
        LayoutElement e = c.gameObject.AddComponent<LayoutElement>();
        e.preferredHeight = h;
        return e;
    }

    // A scroll view (on the object itself) whose content gets a vertical layout.
    static RectTransform Scroll(GameObject go, string content)
    {
        // The ScrollRect sits on the object itself, so callers find it again with GetComponent, as
        // PayPopup does.
        ScrollRect scroll = go.AddComponent<ScrollRect>();
        // The viewport is a fixed 960 by 1500 child named after the object.
        scroll.viewport = Size(Ui.Node(go.name + "Viewport", go.transform).transform, 960, 1500);
        // Content starts 960 wide and zero high, and its VerticalLayoutGroup stacks whatever
        // callers add to it in creation order.
        scroll.content = Size(Ui.Add<VerticalLayoutGroup>(content, scroll.viewport).transform, 960, 0);
        return scroll.content;
    }

    /// <summary>
    /// A count badge: an inactive node holding one empty label. Cards and the info popup each make
    /// a Count and a LongCount.
    /// </summary>
    static GameObject Count(string name, Transform parent)
    {
        GameObject g = Ui.Node(name, parent, false);
        Ui.Label(name + "Text", g.transform);
        return g;
    }

    // A furniture card (NewArrivalsGridCtr, FilterGridCtr): picture, badges, counts, brand, name, price and its button.
    static T Card<T>(string name, string button, Transform parent) where T : MonoBehaviour
    {
        // With no parent the card is a prefab object to clone; with a parent it is a live cell
        // under that parent, as in FilterPanel.
        GameObject go = parent == null ? new GameObject(name).AsPrefab() : Ui.Node(name, parent);
        // A bare new GameObject has only a Transform, so a RectTransform is added before UI
        // children go under it; Ui.Node objects already have one, as the casts in Size show.
        if (parent == null) go.AddComponent<RectTransform>();
        // 320 high, the same height as the 240 by 320 grid cells that hold cards.
        Height(go.transform, 320);
        Transform t = go.transform;
        // The same field names are set on both card types, so NewArrivalsGridCtr and FilterGridCtr
        // must each carry all of them; the badges and the cash and diamond icons come from Badge
        // and start hidden.
        return go.AddComponent<T>().Set("m_Icon", Ui.Add<RawImage>("Icon", t)).Set("m_Loading", Ui.Node("Loading", t))
            .Set("m_New", Badge("New", t, "NEW")).Set("m_Hot", Badge("Hot", t, "HOT")).Set("m_Prize", Badge("Prize", t, "PRIZE"))
            .Set("m_Count", Count("Count", t)).Set("m_LongCount", Count("LongCount", t)).Set("m_Brand", Ui.Label("Brand", t)).Set("m_NameText", Ui.Label("Name", t))
            .Set("m_MoneyIcon", Badge("CashIcon", t, "cash")).Set("m_DiamondIcom", Badge("DiamondIcon", t, "diamonds")).Set("m_Price", Ui.Label("Price", t))
            .Set("m_Button", Ui.Btn(button, t));
    }

    // A badge or icon (its art a word), hidden until a script shows it.
    static GameObject Badge(string name, Transform parent, string text)
    {
        GameObject g = Ui.Label(name, parent, text).gameObject;
        // Hidden at build time; the word given as text is what shows once it is turned on.
        g.SetActive(false);
        return g;
    }

    static NewArrivalsMgr NewArrivals(Transform s)
    {
        // Added active, unlike the brand and type lists, so new arrivals are what the store shows
        // first.
        NewArrivalsMgr na = Ui.Add<NewArrivalsMgr>("NewArrivals", s);
        RectTransform content = Scroll(na.gameObject, "NewArrivalsContent");
        // Zero-high spacers go before and after DatePanels; in the content they run top spacer,
        // panels, bottom spacer.
        LayoutElement top = Height(Ui.Node("TopCube", content).transform, 0), bottom;
        GameObject panels = Ui.Add<VerticalLayoutGroup>("DatePanels", content).gameObject;
        bottom = Height(Ui.Node("BottomCube", content).transform, 0);
        // The floating date title sits on the list object, outside the scrolled content.
        DateTitleCtr title = Ui.Add<DateTitleCtr>("DateTitle", na.transform);
        title.m_DateText = Ui.Label("DateTitleText", title.transform);

        // DatePanel is a prefab: a grid of 240 by 320 cells for one date's items, with a date
        // header of its own.
        GameObject panel = new GameObject("DatePanel").AsPrefab();
        panel.AddComponent<RectTransform>();
        GridLayoutGroup grid = panel.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(240, 320);
        DateCtr date = Ui.Add<DateCtr>("DateHeader", panel.transform);
        var rt = (RectTransform)date.transform;
        // Anchor min, anchor max and pivot all at (0.5, 1) pin the header to the top centre of the
        // panel.
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 1);
        // ignoreLayout keeps the grid from placing the header as one of its cells.
        date.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        date.m_DateText = Ui.Label("DateText", date.transform);
        // Wired through Ui.Wire so every clone of the panel keeps its header's SetDateTop handler.
        Ui.Wire(date.gameObject.AddComponent<Button>(), date, "SetDateTop");
        NewArrivalsGridPanelCtr panelCtr = panel.AddComponent<NewArrivalsGridPanelCtr>().Set("m_dateCtr", date);

        // Passing a null parent makes the arrival card a prefab; Placeholder is an extra inactive
        // node given as m_Shadow.
        NewArrivalsGridCtr cell = Card<NewArrivalsGridCtr>("ArrivalCell", "ArrivalButton", null);
        cell.Set("m_Shadow", Ui.Node("Placeholder", cell.transform, false));
        // Five rows of four cells; the wide column count is set equal to the normal one.
        na.RowNum = 5; na.ColumnNum = na.WideColumnNum = 4;
        // ContentParent and ContentRt both get the scroll content, Contentrt gets the DatePanels
        // container, and each spacer is set under two names; NoNewArrivals is the hidden message
        // for an empty list.
        return na.Set("ContentParent", content).Set("Contentrt", panels.transform).Set("m_TopCube", top).Set("m_BottomCube", bottom)
            .Set("m_DateTitleCtr", title).Set("NewArrivalsGridPrefab", cell).Set("NewArrivalsGridPanelPrefab", panelCtr)
            .Set("Shadow", Badge("NoNewArrivals", na.transform, "Nothing new")).Set("gridLaoyoutGroup", grid)
            .Set("ContentRt", content).Set("TopCube", top).Set("BottomCube", bottom);
    }

    // BrandMgr or TypeMgr: a scroll view holding the inactive template cell it clones per brand or type.
    static TMgr Logos<TMgr, TCell>(string name, string cellName, Transform s) where TMgr : MonoBehaviour where TCell : MonoBehaviour
    {
        // Built inactive, so the store opens on new arrivals.
        TMgr mgr = Ui.Add<TMgr>(name, s, false);
        RectTransform grid = Scroll(mgr.gameObject, name + "Grid");
        // The template cell is created inactive, so the template itself is not shown as a brand or
        // type.
        GameObject go = Ui.Node(cellName, grid, false);
        Transform t = go.transform;
        RawImage icon = Ui.Add<RawImage>("Icon", t);
        TCell cell = go.AddComponent<TCell>().Set("m_Icon", icon).Set("m_Loading", Ui.Add<Image>("Loading", t));
        // The branch follows the runtime type of TCell: a BrandGridCtr gets a logo button and an i
        // button, and any other cell is built as a type cell.
        if (cell is BrandGridCtr) cell.Set("m_Button", Ui.Btn("BrandButton", t)).Set("m_InfoBtn", Ui.Btn("BrandInfoButton", t, "i"));
        else
        {
            cell.Set("m_Button", Ui.Btn("TypeButton", t)).Set("m_TypeName", Ui.Label("TypeName", t));
            // TypeButtonCtr gets the same Icon object as the cell, plus an inactive SelectedIcon
            // node.
            go.AddComponent<TypeButtonCtr>().Set("m_Icon", icon.gameObject).Set("m_SelectIcon", Ui.Node("SelectedIcon", t, false));
        }
        // m_grid0 is the template cell and m_gridParent the scroll content it sits in.
        return mgr.Set("m_grid0", cell).Set("m_gridParent", grid);
    }

    static void FilterPanel(FilterMgr filter)
    {
        Transform f = filter.transform;
        // The filter results scroll inside the panel; the tag bar and selector are siblings
        // outside the scroll.
        RectTransform content = Scroll(filter.gameObject, "FilterContent");
        FilterFurnitureList list = Ui.Add<FilterFurnitureList>("FilterList", content);
        // The list's own grid gives 240 by 320 cells, matching the 320 height that Card sets.
        list.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(240, 320);
        // Because a parent is passed, the template card is a live child of the list, not a prefab.
        list.m_grid0 = Card<FilterGridCtr>("FilterCell", "FilterItemButton", list.transform);

        FilterTagList tags = Ui.Add<FilterTagList>("TagBar", f);
        tags.gameObject.AddComponent<Image>();
        ScrollRect chipScroll = Ui.Add<ScrollRect>("ChipScroll", tags.transform);
        // Chips are laid out in one row inside the chip scroll's content.
        chipScroll.content = (RectTransform)Ui.Add<HorizontalLayoutGroup>("Chips", chipScroll.transform).transform;
        // The chip template sits in that row; its grey name and grey remove marks start inactive.
        FilterTagGrid chip = Ui.Add<FilterTagGrid>("TagChip", chipScroll.content);
        chip.m_TagName = Ui.Label("ChipName", chip.transform);
        chip.m_TextImageNull = Ui.Node("ChipNameGrey", chip.transform, false);
        chip.m_CloseImageNull = Ui.Node("ChipRemoveGrey", chip.transform, false);
        // Wired through Ui.Wire so each chip cloned from this template keeps OnClickRemove.
        Ui.Wire(Ui.Btn("RemoveChipButton", chip.transform, "x"), chip, "OnClickRemove");
        tags.m_Grid0 = chip;
        tags.m_TagScroll = chipScroll;
        // The tip and the Clear button are separate objects given to the tag list.
        tags.m_TagTouchTip = Ui.Label("TagTip", tags.transform, "Tap to add tags").gameObject;
        tags.m_TagClearButton = Ui.Btn("ClearTagsButton", tags.transform, "Clear").gameObject;

        // The selector starts inactive and holds both columns: tag kinds on the left, tag choices
        // on the right.
        GameObject selector = Ui.Node("TagSelector", f, false);
        tags.m_TagSelector = selector;
        // The choices list is itself built inactive; it and its choice template both get a
        // reference back to the tag list.
        FilterTagRightList right = Ui.Add<FilterTagRightList>("TagChoices", selector.transform, false);
        right.m_Scroll = right.gameObject.AddComponent<ScrollRect>();
        right.m_FilterTagList = tags;
        FilterTagRightButton choice = Ui.Add<FilterTagRightButton>("TagChoice", right.transform);
        choice.gameObject.AddComponent<Image>();
        choice.gameObject.AddComponent<Button>();
        choice.m_TagName = Ui.Label("TagChoiceName", choice.transform);
        choice.m_FilterTagList = tags;
        // The Chosen mark starts inactive on the choice template.
        choice.m_SelectMark = Ui.Node("Chosen", choice.transform, false);
        right.m_Button0 = choice;
        tags.m_FilterRightList = right;

        FilterTagLeftList left = Ui.Add<FilterTagLeftList>("TagKinds", selector.transform);
        left.m_Scroll = left.gameObject.AddComponent<ScrollRect>();
        left.m_RightList = right;
        // The order fixes the indexes used below: m_Brand is index 0 and m_Type index 5, so
        // reordering this array changes which buttons they get.
        string[] kinds = { "Brand", "Colour", "Material", "Pattern", "Style", "Type" };
        left.m_ButtonList = new FilterTagLeftButton[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            FilterTagLeftButton k = Ui.Btn(kinds[i] + "Tags", left.transform, kinds[i]).gameObject.AddComponent<FilterTagLeftButton>();
            // Each kind starts its own block of IDs: i = 0 gives 101 for Brand, i = 2 gives 301
            // for Material, i = 5 gives 601 for Type.
            k.m_StartID = (i + 1) * 100 + 1;
            k.m_SelectMark = Ui.Node(kinds[i] + "Chosen", k.transform, false);
            left.m_ButtonList[i] = k;
        }
        // filterFurnitureList is assigned directly while the rest of the filter manager's fields
        // go through Set.
        filter.filterFurnitureList = list;
        filter.Set("m_ContentRT", content).Set("m_FilterTagList", tags).Set("m_Brand", left.m_ButtonList[0].gameObject)
            .Set("m_Type", left.m_ButtonList[5].gameObject).Set("m_filterFurnitureNotFound", Badge("NotFound", f, "Not found"));
    }

    static void FitmentInfo(FitmentInfoMgr info)
    {
        Transform t = info.transform;
        // The InfoBrand node holds the brand name label, and the node itself, not the label, is
        // what goes in as BrandText.
        GameObject brand = Ui.Node("InfoBrand", t);
        Ui.Label("InfoBrandName", brand.transform);
        GameObject buttons = Ui.Node("BuyButtons", t);
        Transform bt = buttons.transform;
        // Buy, Purchase and Owned share the BuyButtons parent, and BuyButtonCtr on that parent
        // gets all three.
        Button buy = Ui.Btn("BuyButton", bt, "Buy"), purchase = Ui.Btn("PurchaseButton", bt);
        GameObject owned = Ui.Node("Owned", bt, false);
        Ui.Label("OwnedText", owned.transform, "Owned");
        // Each of the three gets a CanvasGroup, so its alpha and input can be set for the whole
        // object at once.
        foreach (GameObject g in new[] { buy.gameObject, purchase.gameObject, owned }) g.AddComponent<CanvasGroup>();
        // Purchase starts hidden while Buy shows; Owned was already built inactive.
        purchase.gameObject.SetActive(false);
        buttons.AddComponent<BuyButtonCtr>().Set("BuyInGame", buy.gameObject).Set("Purchase", purchase.gameObject).Set("Owned", owned);
        // The purchase price icons and text are children of the purchase button, so they hide and
        // show with it.
        Transform p = purchase.transform;
        info.Set("CloseBtn", Ui.Btn("CloseInfoButton", t, "Close")).Set("FitmentIcon", Ui.Add<RawImage>("Picture", t)).Set("Loading", Ui.Node("PictureLoading", t))
            .Set("NewIcon", Badge("New", t, "NEW")).Set("HotIcon", Badge("Hot", t, "HOT")).Set("PrizeIcon", Badge("Prize", t, "PRIZE"))
            .Set("Count", Count("Count", t)).Set("LongCount", Count("LongCount", t)).Set("BrandText", brand).Set("NameText", Ui.Label("InfoName", t))
            .Set("MoneyIcon", Badge("CashIcon", t, "cash")).Set("DiamondIcon", Badge("DiamondIcon", t, "diamonds"))
            .Set("MoneyText", Ui.Label("InfoPrice", t)).Set("PurchaseMoneyIcon", Badge("PurchaseCashIcon", p, "cash"))
            .Set("PurchaseDiamondIcon", Badge("PurchaseDiamondIcon", p, "diamonds")).Set("PurchaseMoneyText", Ui.Label("PurchasePrice", p))
            .Set("BrandBtn", Ui.Btn("BrandIntroButton", t, "Brand")).Set("WebsiteBtn", Ui.Btn("WebsiteButton", t, "Website"))
            .Set("ShadowImage", Ui.Node("NoBrandShade", t)).Set("ShadowBtn", Ui.Btn("UnavailableButton", t))
            .Set("BuyInGameText", Ui.Label("BuyInGameText", t, "Buy it in the game")).Set("BuyInGameTopImage", Ui.Add<Image>("BuyInGameTop", t))
            .Set("BuyInGameBottomImage", Ui.Add<Image>("BuyInGameBottom", t));
    }

    static void PayPopup(PayPopupMgr pay)
    {
        Transform t = pay.transform;
        // All pay tabs share one ToggleGroup, and the popup object itself becomes the scroll view.
        ToggleGroup tabs = Ui.Add<ToggleGroup>("PayTabs", t);
        RectTransform content = Scroll(pay.gameObject, "PayContent");
        // ScrollView is the ScrollRect that Scroll added to the popup object.
        pay.Set("ScrollView", pay.GetComponent<ScrollRect>()).Set("ContentRt", content).TopLimit = -40; // the first label's place
        pay.Speed = 3000;
        // Each pass builds one tab and one section and sets five fields named from the key, for
        // example CardToggle, CardText, CardBar, CardLabelRt and CardRt.
        foreach (string k in new[] { "Card", "Diamonds", "Cash", "Keys" })
        {
            Toggle tab = Tab(k + "Tab", tabs, k);
            // GetChild(0) is the label Tab added; each section is an 80-high label then a cell
            // column, so the content runs Card label, Card cells, Diamonds label, Diamonds cells
            // and so on in array order.
            pay.Set(k + "Toggle", tab).Set(k + "Text", tab.transform.GetChild(0).GetComponent<Text>()).Set(k + "Bar", Ui.Node(k + "Bar", tab.transform, false))
                .Set(k + "LabelRt", (RectTransform)Height(Ui.Label(k + "Label", content, k), 80).transform)
                .Set(k + "Rt", (RectTransform)Ui.Add<VerticalLayoutGroup>(k + "Cells", content).transform);
        }
        Ui.Btn("ClosePayButton", t, "Close").onClick.AddListener(pay.HidePayPopup);

        // PayCell returns the cell prefab and hands back its button through the out parameter.
        GameObject card = PayCell("CardCell", "BuyCardButton", out Button cardBtn);
        Transform c = card.transform;
        // Three state panels for the card cell: not bought, to claim, and claimed. Labels with the
        // same name in different panels are separate objects.
        GameObject none = Ui.Node("CardNotBought", c), claim = Ui.Node("CardToClaim", c), got = Ui.Node("CardClaimed", c);
        card.AddComponent<CardCell>().Set("ClickBtn", cardBtn).Set("NotPurchasedPanel", none).Set("NotReceivedPanel", claim).Set("ReceivedPanel", got)
            .Set("DiamondsCountInNotPurchased", Ui.Label("CardDiamonds", none.transform)).Set("PriceInNotPurchased", Ui.Label("CardPrice", none.transform))
            .Set("EverydayDiamondsInNotPurchased", Ui.Label("CardDaily", none.transform)).Set("BonusInNotPurchased", Ui.Label("CardBonus", none.transform))
            .Set("EverydayDiamondsInNotReceived", Ui.Label("CardDaily", claim.transform)).Set("RemainingDaysInNotReceived", Ui.Label("CardDaysLeft", claim.transform))
            .Set("DiamondsCountInReceived", Ui.Label("CardDiamonds", got.transform)).Set("PriceInReceived", Ui.Label("CardPrice", got.transform))
            .Set("RemainingDaysInReceived", Ui.Label("CardDaysLeft", got.transform));

        GameObject pack = PayCell("DiamondPack", "BuyPackButton", out Button packBtn);
        Transform d = pack.transform;
        // PackBonusTag holds the bonus label, and PackTag, given as LabelGo, holds the tag text.
        GameObject bonus = Ui.Node("PackBonusTag", d), label = Ui.Node("PackTag", d);
        // The pack price label sits on the buy button itself.
        pack.AddComponent<DiamondsCell>().Set("ClickBtn", packBtn).Set("DiamondsCount", Ui.Label("PackDiamonds", d)).Set("Bonus", Ui.Label("PackBonus", bonus.transform))
            .Set("Price", Ui.Label("PackPrice", packBtn.transform)).Set("LabelGo", label).Set("LabelText", Ui.Label("PackTagText", label.transform));

        GameObject goods = PayCell("ConvertCell", "ConvertButton", out Button goodsBtn);
        Transform g = goods.transform;
        // Both sprites are loaded by name from a Resources folder; Resources.Load returns null
        // when no such sprite is found.
        goods.AddComponent<CommodityCell>().Set("ClickBtn", goodsBtn).Set("GoodsIcon", Ui.Add<Image>("GoodsIcon", g)).Set("GoodsCount", Ui.Label("GoodsCount", g))
            .Set("Price", Ui.Label("ConvertPrice", goodsBtn.transform)).Set("CashIcon", Resources.Load<Sprite>("CashIcon")).Set("KeysIcon", Resources.Load<Sprite>("KeysIcon"));
        // The three cell prefabs are given to the popup under its prefab field names.
        pay.Set("CardPrefab", card).Set("DiamondsPrefab", pack).Set("CommodityPrefab", goods);
    }

    static GameObject PayCell(string name, string button, out Button b)
    {
        // A prefab root, 200 high through a LayoutElement, with one button; the caller adds the
        // cell script and its labels.
        GameObject go = new GameObject(name).AsPrefab();
        Height(go.AddComponent<RectTransform>(), 200);
        b = Ui.Btn(button, go.transform);
        return go;
    }
}
