// The room editor's part of "MainGameUI": HouseView with its furniture lists, tag bar, conditions and timer; the mission
// detail, unbought-items and design popups; and the placeholder room and furniture models the asset bundles give.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Cached prototypes. RoomPrefab fills roomPrefab on its first call, and the "*" loader fills
    /// furniturePrefab on its first call. Every later request returns that same object instead of
    /// building a new one.
    /// </summary>
    static GameObject roomPrefab, furniturePrefab;

    /// <summary>
    /// Builds the room editor's objects in a fixed order. First the two bundle loaders are
    /// registered. Then HouseView's fields are filled, then the tag bar and furniture lists, and
    /// last the three popups that HouseView's buttons lead to. The listeners added here capture v,
    /// tags and the popups directly, so each target object is created before the listener that
    /// calls it.
    /// </summary>
    static partial void JoinRoom(MainScene m)
    {
        // Only the name "r01-0001" is tied to RoomPrefab. RoomPrefab receives that name and reads
        // its slots from TypeIconMeta.
        AssetBundle.Register("r01-0001", RoomPrefab);
        // The lambda ignores n. Whatever name it is called with, it returns one shared empty
        // "Furniture" prefab, created and stored by the assignment inside the conditional on the
        // first call.
        AssetBundle.Register("*", n => furniturePrefab != null ? furniturePrefab : furniturePrefab = new GameObject("Furniture").AsPrefab());
        m.UI.addTexture = Ui.Node("AddTexture", m.Canvas);
        // The same HouseView is stored on m.UI and kept in v. All objects below are parented under
        // h, the panel's transform, unless another parent is given.
        HouseView v = m.UI.m_HouseView = m.Panel<HouseView>("HouseView");
        Transform h = v.transform;
        v.m_FurnitureCache = true;
        v.m_HouseViewImage = Ui.Add<RawImage>("HouseImage", h);
        // The house image is fixed at 1080x810 twice: as the layout element's preferred size and
        // as the rect's own size. It therefore keeps that area whether or not a layout group
        // drives it.
        var size = v.m_HouseViewImage.gameObject.AddComponent<LayoutElement>();
        size.preferredWidth = 1080; size.preferredHeight = 810;
        v.m_HouseViewImage.rectTransform.sizeDelta = new Vector2(1080, 810);
        v.m_HouseViewImage.gameObject.AddComponent<HouseViewImage>();
        v.m_HouseUI = (RectTransform)Ui.Node("HouseUI", h).transform;
        // One template bubble under HouseUI, with a loading spinner and an 80x80 icon. It is
        // hidden at once and stored as m_Bubble0. The per-slot bubbles of the room prefab are
        // separate objects built in RoomPrefab.
        Button bubble = Ui.Btn("Bubble", v.m_HouseUI);
        Ui.Add<LoadingRotation>("BubbleLoading", bubble.transform);
        Ui.Add<Image>("BubbleIcon", bubble.transform).rectTransform.sizeDelta = new Vector2(80, 80);
        bubble.gameObject.SetActive(false);
        v.m_Bubble0 = bubble.gameObject.AddComponent<HouseViewBubble>();
        // Both sprite frame lists are set to new empty lists. The animation therefore starts with
        // no frames at all rather than with unset lists.
        var label = Ui.Add<UGUISpriteAnimation>("PurchaseLabel", v.m_HouseUI, false).Set("optionalSpriteFrames", new List<Sprite>()).Set("requireSpriteFrames", new List<Sprite>());
        Ui.Label("PurchaseLabelText", label.transform, "To buy");
        v.m_Lable0 = label.gameObject.AddComponent<HouseViewLabel>();
        // Show and Hide call the same ShowFurnitureUIBtnOnClick with true and false. Show starts
        // inactive while Hide stays active, so the panel opens in the state where hiding is the
        // offered action.
        v.m_ButtonShow = Ui.Btn("ShowBubblesButton", h, "Show").gameObject;
        v.m_ButtonShow.GetComponent<Button>().onClick.AddListener(() => v.ShowFurnitureUIBtnOnClick(true));
        v.m_ButtonShow.SetActive(false);
        Ui.Btn("HideBubblesButton", h, "Hide").onClick.AddListener(() => v.ShowFurnitureUIBtnOnClick(false));
        v.m_MissionInfo = Ui.Label("MissionInfo", h);
        // The progress button and Finish both open the same mission detail. The progress button's
        // GameObject is also handed to Tags as the tag list's target button.
        Button progress = Ui.Btn("MissionProgress", h);
        Ui.Label("ProgressText", progress.transform);
        progress.onClick.AddListener(v.ShowMissionDetail);
        v.m_MissionProgress = progress.gameObject;
        Button finish = Ui.Btn("FinishButton", h, "Finish");
        finish.onClick.AddListener(v.ShowMissionDetail);
        v.m_ButtonFinish = finish.gameObject;
        v.m_DescProgress = Ui.Node("Conditions", h);
        // Three condition rows, with a separator between each pair of neighbours. At i=0 no
        // separator is made. At i=1 separator 0 comes before Condition1, and at i=2 separator 1
        // comes before Condition2. The two-slot separator array is filled exactly, and the
        // siblings alternate row, separator, row, separator, row.
        v.m_ConditionDesc = new ConditionDesc[3];
        v.m_ConditionSeparator = new GameObject[2];
        for (int i = 0; i < 3; i++)
        {
            if (i > 0) v.m_ConditionSeparator[i - 1] = Ui.Node("Separator", v.m_DescProgress.transform);
            v.m_ConditionDesc[i] = Condition(Ui.Node("Condition" + i, v.m_DescProgress.transform));
        }
        // Both fields point at one shared zero-length array, so anything iterating over either
        // sees no objects.
        v.m_ShadowArray = v.m_HideArray = new GameObject[0];
        v.m_TagList = Tags(h, progress.gameObject);
        // The furniture panel holds a 1080x600 scroll. Its content holds, in sibling order, the
        // shop list, a Split node and the owned list. The three marks and the not-found label sit
        // on the panel itself, outside the scrolled content.
        v.m_FurnitureList = Ui.Node("FurniturePanel", h);
        Transform panel = v.m_FurnitureList.transform;
        ScrollRect scroll = v.m_FurnitureListScroll = Ui.Add<ScrollRect>("FurnitureScroll", panel);
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(1080, 600);
        scroll.content = (RectTransform)Ui.Node("ListContent", scroll.transform).transform;
        v.m_FurnitureListShop = List("shop", scroll.content, true);
        GameObject split = Ui.Node("Split", scroll.content);
        v.m_FurnitureListOwned = List("owned", scroll.content, false);
        v.m_FurnitureNotFound = Ui.Label("NotFound", panel, "No furniture found").gameObject;
        // FurnitureScroll receives the two list rects and the split rect from inside the content,
        // plus the Shop, Owned and none-owned marks from outside it. That gives it both the
        // scrolled positions and the fixed marks to relate.
        FurnitureScroll marks = scroll.gameObject.AddComponent<FurnitureScroll>();
        marks.m_MarkShop = Ui.Label("ShopMark", panel, "Shop").gameObject;
        marks.m_MarkOwned = Ui.Label("OwnedMark", panel, "Owned").gameObject;
        marks.m_Nofurniture = Ui.Label("NoneOwned", panel, "You own none").gameObject;
        marks.m_ShopList = (RectTransform)v.m_FurnitureListShop.transform;
        marks.m_OwnedList = (RectTransform)v.m_FurnitureListOwned.transform;
        marks.m_Split = (RectTransform)split.transform;
        // The countdown control's text label is created as its child, so the text moves and hides
        // with the control.
        v.m_CountDownCtrl = Ui.Add<MissionCountDownCtrl>("CountDown", h);
        v.m_CountDownCtrl.CountDownText = Ui.Label("CountDownText", v.m_CountDownCtrl.transform);
        // maskPanel and finger are assigned by field name through Set, and both nodes are created
        // inactive.
        v.Set("maskPanel", Ui.Node("HintMask", h, false)).Set("finger", Ui.Node("Finger", h, false));
        // The three popups come from m.Popup. Each is then filled by its own builder below, which
        // wires its buttons back to that popup's methods.
        Detail(m.Popup<MissionPlayDetail>("MissionDetail"));
        Unbought(m.Popup<UnPurchasedItems>("UnboughtItems"));
        Design(m.Popup<DesignEnteredPanel>("DesignPanel"));
    }

    /// <summary>The room bundle's prefab: a camera, a canvas with a bubble and a label per slot, a 3x3 FurnitureSlot per slot of its TypeIconMeta row.</summary>
    static GameObject RoomPrefab(string name)
    {
        // The cache ignores name after the first build. A later call with any other name still
        // returns the first room unchanged.
        if (roomPrefab != null) return roomPrefab;
        GameObject room = new GameObject(name).AsPrefab();
        Ui.Node("Camera", room.transform).AddComponent<Camera>();
        Transform canvas = Ui.Node("RoomCanvas", room.transform).transform;
        canvas.gameObject.AddComponent<Canvas>();
        int x = 0;
        foreach (int slot in TypeIconMeta.GetFirstScene(name).Slot.Keys)
        {
            // Each key gives a bubble button and a label on the room canvas and a FurnitureSlot on
            // the room root, all tagged with the key through m_index. A 3x3 size is set through
            // m_width and m_length.
            HouseViewBubble b = Ui.Btn("Bubble" + slot, canvas).gameObject.AddComponent<HouseViewBubble>();
            b.m_index = slot;
            ((RectTransform)b.transform).anchoredPosition = new Vector2(x * 200 - 300, 0);
            Ui.Add<HouseViewLabel>("Label" + slot, canvas).m_index = slot;
            FurnitureSlot s = Ui.Add<FurnitureSlot>("Slot" + slot, room.transform);
            s.m_index = slot;
            s.m_width = s.m_length = 3;
            s.transform.position = new Vector3(x++ * 4, 0, 0);
        }
        return roomPrefab = room;
    }


    /// <summary>
    /// A condition row holds two alternative children, Unfinished and Finished. Finished carries
    /// two tag labels, Unfinished one, and each ends with a count label. Labels share names within
    /// a branch and are told apart only by the field they go into.
    /// </summary>
    static ConditionDesc Condition(GameObject go)
    {
        Transform un = Ui.Node("Unfinished", go.transform).transform, done = Ui.Node("Finished", go.transform).transform;
        ConditionDesc c = go.AddComponent<ConditionDesc>();
        c.m_Unfinish = un.gameObject;
        c.m_TagUnfinish0 = Ui.Label("Tag", un).gameObject;
        c.m_TagUnfinishEnd = Ui.Label("Count", un).gameObject;
        c.m_Finish = done.gameObject;
        c.m_TagFinish0 = Ui.Label("Tag", done).gameObject;
        c.m_TagFinish1 = Ui.Label("Tag", done).gameObject;
        c.m_TagFinishEnd = Ui.Label("Count", done).gameObject;
        return c;
    }

    /// <summary>
    /// Builds the tag bar on an Image. That image also serves as TagMask's background, and the
    /// scroll's viewport is the scroll's own rect. Only one chip template, m_Grid0, is created. Its
    /// remove button reaches the chip by the method name "OnClickRemove".
    /// </summary>
    static TagList Tags(Transform h, GameObject target)
    {
        TagList tags = Ui.Add<Image>("TagList", h).gameObject.AddComponent<TagList>();
        Transform t = tags.transform;
        ScrollRect chips = tags.m_TagScroll = Ui.Add<ScrollRect>("TagScroll", t);
        chips.viewport = (RectTransform)chips.transform;
        chips.content = (RectTransform)Ui.Node("TagChips", chips.transform).transform;
        TagGrid chip = tags.m_Grid0 = Ui.Add<TagGrid>("TagChip", chips.content);
        chip.m_TagName = Ui.Label("TagName", chip.transform);
        chip.m_TextImageNull = Ui.Node("TagEmpty", chip.transform, false);
        chip.m_CloseImageNull = Ui.Node("RemoveEmpty", chip.transform, false);
        Ui.Wire(Ui.Btn("RemoveTag", chip.transform), chip, "OnClickRemove");
        Ui.Add<TagMask>("TagMask", t).Set("m_Scroll", chips).Set("m_Background", tags.GetComponent<Image>()).gameObject.AddComponent<Image>();
        tags.m_TagTouchTip = Ui.Label("TagTip", t, "Tap to filter").gameObject;
        tags.m_TagClearButton = Ui.Btn("ClearTags", t, "Clear").gameObject;
        tags.m_TagClearButton.GetComponent<Button>().onClick.AddListener(tags.ClearClassTagBtnOnClick);
        tags.m_TargetButton = target;
        // The tag selector starts inactive. Close calls ShowTagSelector(false), which suggests
        // ShowTagSelector with true is what opens it.
        tags.m_TagSelector = Ui.Node("TagSelector", t, false);
        Transform sel = tags.m_TagSelector.transform;
        Button close = Ui.Btn("CloseTagSelector", sel, "Close");
        close.onClick.AddListener(() => tags.ShowTagSelector(false));
        tags.m_TagSelectorClose = close.gameObject;
        TagLeftList left = Ui.Add<TagLeftList>("TagGroups", sel);
        // The right list is stored both on tags and on the left list, so the group buttons and the
        // tag list reach one shared choice list.
        TagRightList right = tags.m_TagRightList = left.m_RightList = Ui.Add<TagRightList>("TagChoices", sel);
        left.m_Scroll = left.gameObject.AddComponent<ScrollRect>();
        string[] groups = { "Brand", "Colour", "Material", "Pattern", "Style" };
        left.m_ButtonList = new TagLeftButton[groups.Length];
        // Five group buttons get start IDs from 101 + 100 * i: Brand 101, Colour 201, Material
        // 301, Pattern 401, Style 501. Each has a selection mark that starts inactive.
        for (int i = 0; i < groups.Length; i++)
        {
            Button b = Ui.Btn(groups[i] + "Tags", left.transform, groups[i]);
            left.m_ButtonList[i] = b.gameObject.AddComponent<TagLeftButton>();
            left.m_ButtonList[i].m_StartID = 101 + 100 * i;
            left.m_ButtonList[i].m_SelectMark = Ui.Node("GroupMark", b.transform, false);
        }
        // One choice template, m_Button0, whose name label and inactive mark live under the
        // button. It and the right list both point back at tags.
        Button choice = Ui.Btn("TagChoice", right.transform);
        right.m_Button0 = choice.gameObject.AddComponent<TagRightButton>();
        right.m_Button0.m_TagName = Ui.Label("ChoiceName", choice.transform);
        right.m_Button0.m_SelectMark = Ui.Node("ChoiceMark", choice.transform, false);
        right.m_Button0.m_TagList = right.m_TagList = tags;
        // The ScrollRects on the right and left lists are added with no content assigned here.
        right.m_Scroll = right.gameObject.AddComponent<ScrollRect>();
        return tags;
    }

    /// <summary>A furniture list ("owned" or "shop": the tiles read the name) with its tile template.</summary>
    static FurnitureList List(string name, Transform parent, bool shop)
    {
        // The list's GameObject carries a GridLayoutGroup for its tiles. The one tile template,
        // m_grid0, is named by shop, and m_IsShopGrid records the same flag.
        FurnitureList list = Ui.Add<GridLayoutGroup>(name, parent).gameObject.AddComponent<FurnitureList>();
        Button tile = Ui.Btn(shop ? "ShopTile" : "OwnedTile", list.transform);
        Transform t = tile.transform;
        FurnitureGrid g = list.m_grid0 = tile.gameObject.AddComponent<FurnitureGrid>();
        // Selecting the tile, buying and info are all reached by method names on the FurnitureGrid
        // through Ui.Wire.
        Ui.Wire(tile, g, "OnSelect");
        g.m_IsShopGrid = shop;
        g.m_Icon = Ui.Add<RawImage>("Icon", t);
        g.m_Loading = Ui.Node("Loading", t);
        g.m_NameText = Ui.Label("Name", t);
        g.m_Brand = Ui.Label("Brand", t);
        // The short and long counts sit in separate badge nodes, CountBadge and LongCountBadge.
        g.m_CountText = Ui.Label("Count", Ui.Node("CountBadge", t).transform);
        g.m_CountTextLong = Ui.Label("Count", Ui.Node("LongCountBadge", t).transform);
        g.m_Price = Ui.Label("Price", t);
        g.m_PriceMoney = Ui.Label("PriceCash", t, "cash").gameObject;
        g.m_PriceDiamond = Ui.Label("PriceDiamonds", t, "diamonds").gameObject;
        g.m_Hot = Ui.Label("Hot", t, "HOT").gameObject;
        g.m_New = Ui.Label("New", t, "NEW").gameObject;
        g.m_Prize = Ui.Label("Prize", t, "PRIZE").gameObject;
        g.m_Select = Ui.Label("Selected", t, "selected").gameObject;
        g.m_Owned = Ui.Label("Owned", t, "owned").gameObject;
        // The Effect node starts inactive. The other markers on the tile are created in their
        // default state.
        g.m_Large = Ui.Node("Effect", t, false);
        Button buy = Ui.Wire(Ui.Btn("BuyTileButton", t), g, "OnClickPurchase");
        g.m_Purchase = buy.gameObject;
        g.m_PurchasePrice = Ui.Label("BuyPrice", buy.transform);
        // BuyCash and BuyDiamonds each carry their own "not enough" label as a child, so showing
        // one currency node also shows its shortage text.
        g.m_PurchaseMoney = Ui.Node("BuyCash", buy.transform);
        g.m_PurchaseDiamond = Ui.Node("BuyDiamonds", buy.transform);
        Ui.Label("Short", g.m_PurchaseMoney.transform, "not enough cash");
        Ui.Label("Short", g.m_PurchaseDiamond.transform, "not enough diamonds");
        g.m_InfoBtn = Ui.Wire(Ui.Btn("TileInfoButton", t, "Info"), g, "ShowFurnitureInfo");
        g.m_GrayMaterial = new Material((Shader)null);
        g.m_ShadowArray = new GameObject[0];
        return list;
    }

    /// <summary>
    /// Fills the mission detail popup: mission texts, the stamina and currency prize labels, three
    /// selectable condition rows, a state badge, the action button and close. Last come the two
    /// vote prize cell templates under VotePrizes.
    /// </summary>
    static void Detail(MissionPlayDetail d)
    {
        Transform p = d.transform;
        d.m_MissionName = Ui.Label("MissionName", p);
        d.m_MissionTypeColor = Ui.Add<Image>("MissionTypeColor", p);
        d.m_MissionType = Ui.Label("MissionType", p);
        d.m_MissionDesc = Ui.Label("MissionBrief", p);
        d.m_CostStamina = Ui.Label("KeysCost", Ui.Node("Cost", p).transform);
        d.m_PrizeStamina = Ui.Label("KeysPrize", Ui.Node("PrizeKeys", p).transform);
        d.m_Money = Ui.Label("CashPrize", Ui.Node("PrizeCash", p).transform);
        d.m_Diamond = Ui.Label("DiamondPrize", Ui.Node("PrizeDiamonds", p).transform);
        d.m_Condition = new ConditionDesc[3];
        d.m_Line = new GameObject[2];
        for (int i = 0; i < 3; i++)
        {
            // The loop variable i is shared by every closure made in the loop, so without the copy
            // all three listeners would call SelectMissionCondition(3). With the copy, row k calls
            // it with k.
            int index = i;
            if (i > 0) d.m_Line[i - 1] = Ui.Node("Line", p);
            Button row = Ui.Btn("DetailCondition" + i, p);
            row.onClick.AddListener(() => d.SelectMissionCondition(index));
            d.m_Condition[i] = Condition(row.gameObject);
        }
        d.m_StateBk = Ui.Add<Image>("State", p);
        d.m_State = Ui.Label("StateText", d.m_StateBk.transform);
        Button ok = Ui.Btn("DetailButton", p);
        d.m_ButtonText = Ui.Label("DetailButtonText", ok.transform);
        ok.onClick.AddListener(d.OnButtonClick);
        Ui.Btn("CloseDetail", p, "Close").onClick.AddListener(d.Close);
        d.m_PrizeParent = (RectTransform)Ui.Node("VotePrizes", p).transform;
        // Two prize cell templates share VotePrizes. The plain cell uses an Image for its picture.
        // The furniture cell uses a RawImage, with a Loading node and a brand label in addition.
        d.m_PrizeCell = Ui.Add<MissionInfoPrizeCell>("PrizeCell", d.m_PrizeParent);
        Transform c = d.m_PrizeCell.transform;
        d.m_PrizeCell.Set("PrizeImage", Ui.Add<Image>("PrizeImage", c)).Set("PrizeIcon", Ui.Add<Image>("PrizeIcon", c))
            .Set("LevelText", Ui.Label("Level", c)).Set("NameText", Ui.Label("Name", c)).Set("PrizeNumText", Ui.Label("Number", c));
        d.m_PrizeFurnitureCell = Ui.Add<MissionInfoFurniturePrizeCell>("FurniturePrizeCell", d.m_PrizeParent);
        c = d.m_PrizeFurnitureCell.transform;
        d.m_PrizeFurnitureCell.Set("LoadingGo", Ui.Node("Loading", c)).Set("PrizeImage", Ui.Add<RawImage>("PrizeImage", c))
            .Set("PrizeIcon", Ui.Add<Image>("PrizeIcon", c)).Set("LevelText", Ui.Label("Level", c)).Set("BrandText", Ui.Label("Brand", c))
            .Set("NameText", Ui.Label("Name", c)).Set("PrizeNumText", Ui.Label("Number", c));
        d.Set("finger", Ui.Node("DetailFinger", p, false));
    }

    /// <summary>
    /// Fills the unbought-items popup. The required and optional sections each get one row
    /// template, an empty-state label and cash and diamond totals. Below them come the buy-all
    /// totals with shortage labels, and Buy all, Back and Close. Back calls Continue, while Close
    /// calls Close.
    /// </summary>
    static void Unbought(UnPurchasedItems u)
    {
        Transform p = u.transform;
        u.m_RequireItemsGridList = Ui.Node("RequiredList", p);
        u.m_RequireGrid = UnboughtRow(u.m_RequireItemsGridList.transform);
        u.m_NoRequireItemsGrid = Ui.Label("NoneRequired", p, "Nothing required").gameObject;
        u.m_RequireMoneyText = Ui.Label("RequiredCash", p).gameObject;
        u.m_RequireDiamondText = Ui.Label("RequiredDiamonds", p).gameObject;
        u.m_OptionalItemsGridList = Ui.Node("OptionalList", p);
        u.m_OptionalGrid = UnboughtRow(u.m_OptionalItemsGridList.transform);
        u.m_NoOptionalItemsGrid = Ui.Label("NoneOptional", p, "Nothing optional").gameObject;
        u.m_OptionalMoneyText = Ui.Label("OptionalCash", p).gameObject;
        u.m_OptionalDiamondText = Ui.Label("OptionalDiamonds", p).gameObject;
        u.m_BuyMoney = Ui.Node("AllCash", p);
        u.m_BuyMoneyRed = Ui.Label("AllCashShort", p, "not enough cash").gameObject;
        u.m_BuyMoneyTotal = Ui.Label("AllCashTotal", p).gameObject;
        u.m_BuyDiamond = Ui.Node("AllDiamonds", p);
        u.m_BuyDiamondRed = Ui.Label("AllDiamondsShort", p, "not enough diamonds").gameObject;
        u.m_BuyDiamondTotal = Ui.Label("AllDiamondsTotal", p).gameObject;
        u.m_BuyAll = Ui.Btn("BuyAllButton", p, "Buy all");
        u.m_BuyAll.onClick.AddListener(u.BuyAll);
        u.m_BackBtn = Ui.Btn("UnboughtBackButton", p, "Back");
        u.m_BackBtn.onClick.AddListener(u.Continue);
        Ui.Btn("CloseUnbought", p, "Close").onClick.AddListener(u.Close);
    }

    /// <summary>
    /// One row template per list. The Buy button reaches the row's Buy method by name. Cash and
    /// diamonds each have a normal and a shortage label.
    /// </summary>
    static UnPurchasedItemsGrid UnboughtRow(Transform list)
    {
        UnPurchasedItemsGrid g = Ui.Add<UnPurchasedItemsGrid>("UnboughtItem", list);
        Transform t = g.transform;
        g.m_Icon = Ui.Add<RawImage>("Icon", t);
        g.m_Loading = Ui.Node("Loading", t);
        g.m_NameText = Ui.Label("Name", t);
        g.m_Brand = Ui.Label("Brand", t);
        g.m_Price = Ui.Label("Price", t);
        g.m_PriceMoney = Ui.Label("Cash", t, "cash").gameObject;
        g.m_PriceMoneyRed = Ui.Label("CashShort", t, "not enough cash").gameObject;
        g.m_PriceDiamond = Ui.Label("Diamonds", t, "diamonds").gameObject;
        g.m_PriceDiamondRed = Ui.Label("DiamondsShort", t, "not enough diamonds").gameObject;
        Ui.Wire(Ui.Btn("BuyItemButton", t, "Buy"), g, "Buy");
        return g;
    }

    /// <summary>
    /// Fills the design-entered panel: vote time, house picture, worth and three reward labels, a
    /// series strip with one step template, a free caption field and three preset captions, and
    /// Publish and Share.
    /// </summary>
    static void Design(DesignEnteredPanel e)
    {
        Transform p = e.transform;
        e.TopImg = Ui.Node("TopImage", p);
        e.m_TitleBk = Ui.Add<Image>("Title", p);
        e.m_Time = Ui.Label("VoteTime", p);
        e.m_HouseImage = Ui.Add<RawImage>("DesignImage", p);
        e.m_Score = Ui.Label("Worth", p).gameObject;
        e.m_Money = Ui.Label("DesignCash", p).gameObject;
        e.m_Diamond = Ui.Label("DesignDiamonds", p).gameObject;
        e.m_Stamina = Ui.Label("DesignKeys", p).gameObject;
        e.m_SeriesMission = Ui.Node("Series", p);
        // SeriesStep is the step template inside SeriesSteps. Its icon is a child Image that is
        // not stored in any field.
        e.m_Series0 = Ui.Add<Image>("SeriesStep", Ui.Node("SeriesSteps", e.m_SeriesMission.transform).transform).gameObject;
        Ui.Add<Image>("SeriesIcon", e.m_Series0.transform);
        e.m_Input = Ui.Add<InputField>("Caption", p);
        e.m_PreInputText = new Text[3];
        e.m_PreInputSelectMark = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Same closure capture as the detail rows: each preset caption button calls
            // SelectPreInput with its own index 0, 1 or 2.
            int index = i;
            Button b = Ui.Btn("Caption" + i, p);
            b.onClick.AddListener(() => e.SelectPreInput(index));
            e.m_PreInputText[i] = Ui.Label("CaptionText", b.transform);
            e.m_PreInputSelectMark[i] = Ui.Node("CaptionMark", b.transform);
        }
        // Publish is wired to SendCircleInfo and Share to Share.
        Ui.Btn("PublishButton", p, "Publish").onClick.AddListener(e.SendCircleInfo);
        Ui.Btn("ShareButton", p, "Share").onClick.AddListener(e.Share);
    }
}
