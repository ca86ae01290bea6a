// The "MainGameUI" scene's mission part: the mission map page (tab 2), mission info (single and series), mission history,
// the top designs popup, the vote panel, and the ranking block that the friends' circle page (tab 3) holds.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void JoinMissions(MainScene m)
    {
        // Map must run first, because it fills Page[2], which JoinMail reads. History also builds
        // the top designs popup.
        MissionScene.Map(m);
        MissionScene.Info(m);
        MissionScene.History(m);
        MissionScene.Vote(m);
    }

    /// <summary>The ranking lists and featured works (RankingListControl) under parent, for CircleOfFriend.rankingList.</summary>
    public static RankingListControl BuildRanking(Transform parent) { return MissionScene.Ranking(parent); }
}

/// <summary>
/// Builders for the mission part. Each one works under the transform it is given and passes parts
/// to components by field name.
/// </summary>
static class MissionScene
{
    /// <summary>
    /// Returns the RectTransform of a new node, passing active through unchanged.
    /// </summary>
    static RectTransform Rt(string name, Transform parent, bool active = true) { return Ui.Node(name, parent, active).GetComponent<RectTransform>(); }
    /// <summary>
    /// A button under parent, wired to the named method of target, with an optional label.
    /// </summary>
    static Button Click(string name, Transform parent, MonoBehaviour target, string method, string label = null)
    {
        return Ui.Wire(Ui.Btn(name, parent, label), target, method);
    }
    // A UILoopPlus list: its content holds the spacers and the cell panel (returned).
    static RectTransform Loop<T>(UILoopPlus<T> loop, int rows, string cells)
    {
        RectTransform content = Rt(loop.name + "Content", loop.transform);
        // The content's order is TopSpace, then the cells panel, then BottomSpace, so the panel
        // always sits between the two spacers.
        loop.Set("ContentRt", content).Set("TopCube", Ui.Add<LayoutElement>("TopSpace", content));
        // The panel is a child of content. Callers that need the content itself take panel.parent,
        // as Ranking does.
        RectTransform panel = Rt(cells, content);
        loop.Set("BottomCube", Ui.Add<LayoutElement>("BottomSpace", content));
        // rows becomes RowNum, and both column counts are 1. Vote passes 6, the featured works
        // pass 10 and each ranking list passes 20.
        loop.RowNum = rows; loop.ColumnNum = loop.WideColumnNum = 1;
        return panel;
    }

    public static void Map(MainScene m)
    {
        // Index 2 is the mission map tab, matching "MapTab" in the tab order.
        MissionMapMgr map = m.SetPage<MissionMapMgr>(2, "MissionMap");
        Transform t = map.transform;
        Ui.Label("DayCountdown", t).gameObject.AddComponent<CountdownTime>();
        RectTransform sites = Rt("MapSites", t);
        // MapRt, the sites area handed to the site controller, gets a fixed size of 1080 by 1600.
        sites.sizeDelta = new Vector2(1080, 1600);
        // MapLabel runs twice, giving separate prefabs for unfinished and finished missions. The
        // history button and the finger also go to the site controller.
        MissionMapSiteCtrl site = Ui.Add<MissionMapSiteCtrl>("SiteCtrl", t).Set("MissionPrefab", MapLabel("MissionLabel"))
            .Set("MissionFinishPrefab", MapLabel("MissionFinishedLabel")).Set("MapRt", sites)
            .Set("HistoryBtn", Ui.Btn("HistoryButton", t, "History")).Set("finger", Ui.Node("Finger", t, false));
        MissionMapVoteCtrl vote = Ui.Add<MissionMapVoteCtrl>("VoteStrip", t);
        // The vote strip gets a prefab per vote mission and the VoteMissions rect as the parent
        // for its cells.
        vote.Set("VoteCellPrefab", Ui.Prefab("VoteMission", go =>
        {
            Transform c = go.transform;
            go.AddComponent<MissionMapVoteCell>().Set("LoadingGo", Ui.Node("Loading", c)).Set("SiteImage", Ui.Add<RawImage>("Picture", c))
                .Set("PraiseImage", Ui.Add<Image>("Praise", c)).Set("NameImage", Ui.Add<Image>("NameBack", c)).Set("NameText", Ui.Label("VoteMissionName", c))
                .Set("TypeText", Ui.Label("SceneType", c)).Set("SiteText", Ui.Label("Site", c)).Set("EventBtn", Ui.Btn("VoteMissionButton", c));
        })).Set("ParentRt", Rt("VoteMissions", vote.transform));
        // SignInButton is made directly under the map page. JoinMail later finds it by this exact
        // name to add the check-in red dot, so a rename must change both places.
        map.Set("SiteCtrl", site).Set("VoteCtrl", vote).Set("VoteBtn", Ui.Btn("VoteButton", t, "Vote"))
            .Set("SignInBtn", Ui.Btn("SignInButton", t, "Sign in")).Set("GiftBtn", Ui.Btn("GiftButton", t, "Gift"));
    }

    static GameObject MapLabel(string name)
    {
        return Ui.Prefab(name, go =>
        {
            Transform t = go.transform;
            Button text = Ui.Btn("MissionName", t);
            // The name button's RectTransform becomes BtnRt, and its MissionSite text is made
            // inside it. The icon button, the time line and the time bar sit beside it.
            go.AddComponent<MissionMapLabelCtrl>().Set("IconBtn", Ui.Btn("MissionIcon", t)).Set("TextBtn", text)
                .Set("MissionText", Ui.Label("MissionSite", text.transform)).Set("BtnRt", text.GetComponent<RectTransform>())
                .Set("LineRt", Rt("TimeLine", t)).Set("BarImage", Ui.Add<Image>("TimeBar", t));
        });
    }

    public static void Info(MainScene m)
    {
        // InfoBase fills the fields shared through MissionInfoBase first. The chain then adds the
        // single mission's own type, back and time parts.
        MissionInfoMgr info = InfoBase(m.Panel<MissionInfoMgr>("MissionInfo"));
        Transform t = info.transform;
        info.Set("TypeImage", Ui.Add<Image>("TypeBack", t)).Set("TypeText", Ui.Label("MissionType", t)).Set("BackImage", Ui.Add<Image>("Back", t))
            .Set("TimeIcon", Ui.Add<Image>("TimeIcon", t)).Set("TimeText", Ui.Label("TimeLeft", t));

        MissionInfoSeriesMgr series = InfoBase(m.Panel<MissionInfoSeriesMgr>("MissionInfoSeries"));
        t = series.transform;
        // The series panel gets separate series prize prefabs in addition to the ones InfoBase
        // gave it. Every PrizeCell and FurniturePrizeCell call builds a new prefab, so no two
        // fields share one.
        series.Set("TypeText", Ui.Label("MissionType", t)).Set("NumberText", Ui.Label("SeriesProgress", t)).Set("TimeText", Ui.Label("TimeLeft", t))
            .Set("IconPrefab", Ui.Prefab("SeriesIcon", go => go.AddComponent<Image>())).Set("IconParent", Rt("SeriesIcons", t))
            .Set("LineUnfinish", Rt("LineUnfinished", t)).Set("LineFinish", Rt("LineFinished", t))
            .Set("SeriesPrizeText", Ui.Label("SeriesPrizeValue", t)).Set("SeriesPrizeInfo", Ui.Label("SeriesPrizeInfo", t))
            .Set("SeriesPrizeCellParent", Rt("SeriesPrizes", t)).Set("SeriesPrizePrefab", PrizeCell()).Set("SeriesFurniturePrizePrefab", FurniturePrizeCell());
    }

    /// <summary>
    /// Generic so the caller keeps its own panel type for further Set calls.
    /// </summary>
    static T InfoBase<T>(T p) where T : MissionInfoBase
    {
        Transform t = p.transform;
        // The design button holds its own text and loading node, which become SkipBtn, SkipBtnText
        // and LoadingGo.
        Button design = Ui.Btn("DesignButton", t);
        // KeyNumber, MoneyNumber, JewelNumber and AddKeyNumber each come from Amount, so each
        // number sits inside its own row node.
        return p.Set("PrizePrefab", PrizeCell()).Set("FurniturePrizePrefab", FurniturePrizeCell()).Set("CellParent", Rt("VotePrizes", t))
            .Set("ImageLoadingGo", Ui.Node("PictureLoading", t)).Set("Backdrop", Ui.Add<RawImage>("Picture", t))
            .Set("RoomType", Ui.Label("RoomType", t)).Set("Site", Ui.Label("Site", t)).Set("Name", Ui.Label("MissionName", t)).Set("Info", Ui.Label("Brief", t))
            .Set("KeyNumber", Amount("Cost", t)).Set("MoneyNumber", Amount("Cash", t)).Set("JewelNumber", Amount("Diamonds", t)).Set("AddKeyNumber", Amount("Keys", t))
            .Set("SkipBtn", design).Set("SkipBtnText", Ui.Label("DesignButtonText", design.transform)).Set("LoadingGo", Ui.Node("Loading", design.transform, false));
    }
    // The number sits in a row that is hidden when the amount is zero.
    static Text Amount(string name, Transform t) { return Ui.Label(name, Ui.Node(name + "Row", t).transform); }

    static GameObject PrizeCell()
    {
        return Ui.Prefab("PrizeCell", go =>
        {
            Transform t = go.transform;
            // A prize cell for non-furniture prizes: picture, level, name, icon and amount.
            go.AddComponent<MissionInfoPrizeCell>().Set("PrizeImage", Ui.Add<Image>("PrizePicture", t)).Set("LevelText", Ui.Label("PrizeLevel", t))
                .Set("NameText", Ui.Label("PrizeName", t)).Set("PrizeIcon", Ui.Add<Image>("PrizeIcon", t)).Set("PrizeNumText", Ui.Label("PrizeAmount", t));
        });
    }

    static GameObject FurniturePrizeCell()
    {
        return Ui.Prefab("FurniturePrizeCell", go =>
        {
            Transform t = go.transform;
            // A furniture prize cell, which adds a loading node and a brand label and shows a
            // price as its number.
            go.AddComponent<MissionInfoFurniturePrizeCell>().Set("LoadingGo", Ui.Node("Loading", t)).Set("PrizeImage", Ui.Add<RawImage>("PrizePicture", t))
                .Set("LevelText", Ui.Label("PrizeLevel", t)).Set("BrandText", Ui.Label("PrizeBrand", t)).Set("NameText", Ui.Label("PrizeName", t))
                .Set("PrizeIcon", Ui.Add<Image>("PrizeIcon", t)).Set("PrizeNumText", Ui.Label("PrizePrice", t));
        });
    }

    public static void History(MainScene m)
    {
        MissionHistoryMgr h = m.Panel<MissionHistoryMgr>("MissionHistory");
        Transform t = h.transform;
        // Built like Loop, but the content holds two sections between the TopSpace and BottomSpace
        // spacers. Each section has a mark rect and a cells rect.
        RectTransform content = Rt("MissionHistoryContent", t);
        h.Set("ContentRt", content).Set("TopCube", Ui.Add<LayoutElement>("TopSpace", content));
        RectTransform voting = Rt("VotingSection", content), past = Rt("PastSection", content);
        RectTransform votingMark = Rt("VotingMark", voting), pastMark = Rt("PastMark", past), votingCells = Rt("VotingCells", voting), pastCells = Rt("PastCells", past);
        h.Set("BottomCube", Ui.Add<LayoutElement>("BottomSpace", content));
        // The history list runs with 10 rows and a single column.
        h.RowNum = 10; h.ColumnNum = h.WideColumnNum = 1;
        // Voting and past cells go to separate parents. Each of the four prefabs starts from
        // HistoryCell's shared fields, then adds its own state, type, series and button parts.
        h.Set("VotingParent", votingCells).Set("PastParent", pastCells)
            .Set("VotingPrefab", HistoryCell<MissionHistoryVotingCell>("VotingCell", (c, x) => c.Set("LoadingGo", Ui.Node("Loading", x))
                .Set("SiteImage", Ui.Add<RawImage>("Picture", x)).Set("StateBack", Ui.Add<Image>("StateBack", x)).Set("StateImage", Ui.Add<Image>("StateIcon", x))
                .Set("StateText", Ui.Label("State", x)).Set("TypeImage", Ui.Add<Image>("TypeBack", x)).Set("TypeText", Ui.Label("MissionType", x))
                .Set("SkipBtn", Ui.Btn("GoVoteButton", x))))
            .Set("VotingSeriesPrefab", HistoryCell<MissionHistoryVotingSeriesCell>("VotingSeriesCell", (c, x) => c.Set("LoadingGo", Ui.Node("Loading", x))
                .Set("SiteImage", Ui.Add<RawImage>("Picture", x)).Set("StateImage", Ui.Add<Image>("StateIcon", x)).Set("StateText", Ui.Label("State", x))
                .Set("IconPrefab", Ui.Prefab("SeriesIcon", go => go.AddComponent<Image>())).Set("IconParent", Rt("SeriesIcons", x))
                .Set("LineUnfinish", Rt("LineUnfinished", x)).Set("LineFinish", Rt("LineFinished", x)).Set("MissionType", Ui.Label("MissionType", x))
                .Set("MissionNumber", Ui.Label("SeriesProgress", x)).Set("SkipBtn", Ui.Btn("GoVoteSeriesButton", x))))
            .Set("PastPrefab", HistoryCell<MissionHistoryPastCell>("PastCell", (c, x) => c.Set("StateImage", Ui.Add<Image>("StateIcon", x))
                .Set("StateBack", Ui.Add<Image>("StateBack", x)).Set("StateText", Ui.Label("State", x)).Set("TypeImage", Ui.Add<Image>("TypeBack", x))
                .Set("TypeText", Ui.Label("MissionType", x)).Set("SkipBtn", Ui.Btn("TopDesignsButton", x))))
            .Set("PastSeriesPrefab", HistoryCell<MissionHistoryPastSeriesCell>("PastSeriesCell", (c, x) => c.Set("StateImage", Ui.Add<Image>("StateIcon", x))
                .Set("StateText", Ui.Label("State", x)).Set("MissionType", Ui.Label("MissionType", x)).Set("MissionNumber", Ui.Label("SeriesProgress", x))
                .Set("SkipBtn", Ui.Btn("SeriesTopDesignsButton", x))));
        // The headers sit directly under the panel, outside the scrolled content, while the marks
        // move with their sections.
        Button votingHeader = Ui.Btn("VotingHeader", t, "Voting"), pastHeader = Ui.Btn("PastHeader", t, "Past");
        // The label controller sits on the history panel itself and gets it back as MyUILoop. It
        // also gets both header rects, both marks and the past cells rect.
        h.gameObject.AddComponent<MissionHistoryLabelCtrl>().Set("VotingLabelRt", votingMark).Set("PastLabelRt", pastMark)
            .Set("VotingLabel", votingHeader.GetComponent<RectTransform>()).Set("PastLabel", pastHeader.GetComponent<RectTransform>())
            .Set("VotingBtn", votingHeader).Set("PastBtn", pastHeader).Set("PastCellPanel", pastCells).Set("MyUILoop", h);
        // The top designs popup is built here, as part of the history set-up.
        TopDesigns(m);
    }

    static GameObject HistoryCell<T>(string name, Action<T, Transform> parts) where T : MissionHistoryCellBase
    {
        return Ui.Prefab(name, go =>
        {
            Transform t = go.transform;
            // The component is added before the shared fields are set, so parts chains on the same
            // cell.
            T cell = go.AddComponent<T>();
            cell.Set("Name", Ui.Label("MissionName", t)).Set("Info", Ui.Label("Brief", t)).Set("RoomType", Ui.Label("RoomType", t)).Set("Site", Ui.Label("Site", t));
            // parts runs after Name, Info, RoomType and Site are set, and it receives the cell and
            // its transform.
            parts(cell, t);
        });
    }

    static void TopDesigns(MainScene m)
    {
        // Made as a popup, so it goes under PopupRoot rather than PanelRoot.
        PopupTopDesignMgr p = m.Popup<PopupTopDesignMgr>("TopDesigns");
        Transform t = p.transform;
        // The works prefab holds one design picture with a button and a loading node, and WorksRt
        // is the rect its cells go into.
        p.Set("Name", Ui.Label("MissionName", t)).Set("TypeImage", Ui.Add<Image>("TypeBack", t)).Set("TypeText", Ui.Label("MissionType", t))
            .Set("RoomType", Ui.Label("RoomType", t)).Set("Site", Ui.Label("Site", t)).Set("Info", Ui.Label("Brief", t)).Set("Line", Ui.Add<Image>("Line", t))
            .Set("TopText", Ui.Label("TopTitle", t, "Top designs")).Set("WorksRt", Rt("TopDesignCells", t))
            .Set("CloseBtn", Ui.Btn("CloseTopDesigns", t)).Set("BackBtn", Ui.Btn("TopDesignsBack", t))
            .Set("WorksPrefab", Ui.Prefab("TopDesign", go =>
            {
                Transform c = go.transform;
                go.AddComponent<PopupTopDesignWorksCell>().Set("WorksImage", Ui.Add<RawImage>("DesignPicture", c))
                    .Set("SkipBtn", Ui.Btn("TopDesignButton", c)).Set("LoadingGo", Ui.Node("Loading", c));
            }));
    }

    public static void Vote(MainScene m)
    {
        VoteMgr vote = m.Panel<VoteMgr>("Vote");
        Transform t = vote.transform;
        // The loop list sits under the vote panel, and the title's VoteLabelCtrl is given this
        // same loop.
        VoteLoopCtrl loop = Ui.Add<VoteLoopCtrl>("VoteList", t);
        Ui.Label("VoteTitle", t).gameObject.AddComponent<VoteLabelCtrl>().Set("MyUILoop", loop);
        // Loop with 6 rows returns the VotePairs panel as CellsPanel. Each VotePair holds two
        // works, one vote button for each side and a target text.
        loop.Set("VoteNumber", Ui.Label("VoteCount", t)).Set("CellsPanel", Loop(loop, 6, "VotePairs")).Set("CellPrefab", Ui.Prefab("VotePair", go =>
        {
            Transform c = go.transform;
            VoteCell cell = go.AddComponent<VoteCell>();
            cell.Set("TargetText", Ui.Label("VoteTarget", c)).Set("Vote1Btn", Ui.Btn("Vote1Button", c)).Set("Vote2Btn", Ui.Btn("Vote2Button", c))
                .Set("VoteWorks1", VoteWorks("Works1", c)).Set("VoteWorks2", VoteWorks("Works2", c));
            // Each author button calls the cell's own skip method for its side.
            Click("Works1Author", c, cell, "SkipWorks1Info");
            Click("Works2Author", c, cell, "SkipWorks2Info");
        }));
        vote.Set("MyVoteLoopCtrl", loop);
    }

    static VoteWorksCell VoteWorks(string name, Transform parent)
    {
        // Each works side has a result overlay with three animated states: voting, voted and vote
        // count.
        Transform t = Ui.Node(name, parent).transform, overlay = Ui.Node(name + "Result", t).transform;
        GameObject voting = Animated(name + "Voting", overlay), voted = Animated(name + "Voted", overlay), count = Animated(name + "VoteCount", overlay);
        var stars = new Image[5];
        var shines = new Image[5];
        // The stars are named Star1 to Star5 here, unlike Star0 to Star4 on the result mail.
        // stars[i] and shines[i] pair by index, and each shine gets its own Animation.
        for (int i = 0; i < 5; i++)
        {
            stars[i] = Ui.Add<Image>("Star" + (i + 1), voting.transform);
            shines[i] = Ui.Add<Image>("StarShine" + (i + 1), voting.transform);
            shines[i].gameObject.AddComponent<Animation>();
        }
        // The author's photo and name are inside the voting state. The voted text sits in a badge
        // inside the voted state. The three state objects become VotingGo, VoteGo and VoteNumGo.
        return t.gameObject.AddComponent<VoteWorksCell>().Set("LoadingGo", Ui.Node("Loading", t)).Set("WorksImage", Ui.Add<RawImage>("DesignPicture", t))
            .Set("VoteText", Ui.Label(name + "VotedText", Ui.Node("VotedBadge", voted.transform).transform)).Set("UserPhoto", Ui.Add<RawImage>("AuthorPhoto", voting.transform))
            .Set("UserName", Ui.Label(name + "AuthorName", voting.transform)).Set("WorksStar", stars).Set("WorksStarAnimat", shines)
            .Set("VotingGo", voting).Set("VoteGo", voted).Set("VoteNumGo", count);
    }
    /// <summary>
    /// A node with a CanvasGroup and an Animation, used for each of the three vote states.
    /// </summary>
    static GameObject Animated(string name, Transform parent)
    {
        GameObject go = Ui.Node(name, parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<Animation>();
        return go;
    }

    public static RankingListControl Ranking(Transform parent)
    {
        RankingListControl r = Ui.Add<RankingListControl>("Ranking", parent);
        Transform t = r.transform;
        // The outer scroll rect scrolls the ranking object's own RectTransform.
        ScrollRect outside = r.gameObject.AddComponent<ScrollRect>();
        outside.content = r.GetComponent<RectTransform>();
        RankingWorksList works = Ui.Add<RankingWorksList>("FeaturedWorks", t);
        Transform w = works.transform;
        // Loop returns the cells panel. Its parent, the loop content, becomes the inner scroll
        // content and the list's content field below.
        RectTransform cells = Loop(works, 10, "FeaturedWorkCells");
        RectTransform left = Rt("LeftBoard", w), right = Rt("RightBoard", w);
        // The left and right boards are placed 300 units to either side of the works list's anchor
        // point.
        left.anchoredPosition = new Vector2(-300, 0);
        right.anchoredPosition = new Vector2(300, 0);
        ScrollRect inside = w.gameObject.AddComponent<ScrollRect>();
        inside.content = (RectTransform)cells.parent;
        w.gameObject.AddComponent<LayoutElement>();
        w.gameObject.AddComponent<RankingViewAdjust>();
        // RankingContentCtr is given both the outer and the inner scroll rect.
        w.gameObject.AddComponent<RankingContentCtr>().Set("OutsideSr", outside).Set("InsideSr", inside);
        // nonePicObj lives inside the cells panel. Each featured work has two buttons, which call
        // ToDesignCenter and ToPersonalCenter on its cell.
        works.Set("desParent", cells).Set("content", cells.parent).Set("missionText", Ui.Label("FeaturedMission", Ui.Node("FeaturedTitle", w).transform))
            .Set("nonePicObj", Ui.Node("NonePicObj", cells, false)).Set("LeftBoard", left).Set("RightBoard", right)
            .Set("personPerfabe", Ui.Prefab("FeaturedWork", go =>
            {
                Transform c = go.transform;
                RankingWorksListRect cell = go.AddComponent<RankingWorksListRect>();
                cell.Set("workImg", Ui.Add<RawImage>("DesignPicture", c)).Set("headImg", Ui.Add<RawImage>("AuthorPhoto", c)).Set("userName", Ui.Label("AuthorName", c))
                    .Set("leftButton", Ui.Node("LeftArrow", c)).Set("rightButton", Ui.Node("RightArrow", c));
                Click("FeaturedDesignButton", c, cell, "ToDesignCenter");
                Click("FeaturedAuthorButton", c, cell, "ToPersonalCenter");
            }));
        // The four ranking lists share one scroll rect. TitleStickCtrl gets it together with the
        // outer one and both of their contents.
        ScrollRect lists = Ui.Add<ScrollRect>("RankingLists", t);
        lists.content = Rt("RankingListsContent", lists.transform);
        lists.gameObject.AddComponent<TitleStickCtrl>().Set("OutsideSr", outside).Set("InsideSr", lists)
            .Set("OutsideContentRt", outside.content).Set("InsideContentRt", lists.content);
        // worksList is the featured works GameObject, kept apart from the four lists.
        r.worksList = works.gameObject;
        // Each ranking is the GameObject that RankList returns, and all four sit in
        // RankingListsContent.
        r.friendRanking = RankList("FriendsRanking", lists.content);
        r.designRanking = RankList("ExpRanking", lists.content);
        r.startRanking = RankList("StarsRanking", lists.content);
        r.monthStarRanking = RankList("MonthRanking", lists.content);
        return r;
    }

    static GameObject RankList(string name, Transform parent)
    {
        RankingListChildControl list = Ui.Add<RankingListChildControl>(name, parent);
        // Each list runs with 20 rows, and desParent is the cells panel that Loop returns.
        list.desParent = Loop(list, 20, name + "Rows");
        list.personPerfabe = Ui.Prefab("RankingRow", go =>
        {
            Transform c = go.transform;
            RankingData row = go.AddComponent<RankingData>();
            // The whole-row button calls the row's ToPersonCenter and also carries a
            // ToPersonalButton, which is stored as scr.
            Button open = Click("PlayerButton", c, row, "ToPersonCenter");
            row.scr = open.gameObject.AddComponent<ToPersonalButton>();
            row.headImg = Ui.Add<RawImage>("PlayerPhoto", c);
            row.userName = Ui.Label("PlayerName", c);
            row.rankingValue = Ui.Label("RankValue", c);
            row.levelText = Ui.Label("PlayerLevel", c);
            // FBImg is a label showing "f", kept as its GameObject like the medals below.
            row.FBImg = Ui.Label("FacebookFriend", c, "f").gameObject;
            row.starImg = Ui.Node("StarIcon", c);
            row.expImg = Ui.Node("ExpIcon", c);
            // Medals one to three are labels with fixed text, and Place is the label left for
            // every other position.
            row.rankingFirst = Ui.Label("Medal1", c, "1").gameObject;
            row.rankingSecond = Ui.Label("Medal2", c, "2").gameObject;
            row.rankingThird = Ui.Label("Medal3", c, "3").gameObject;
            row.rankingOther = Ui.Label("Place", c);
        });
        return list.gameObject;
    }
}
