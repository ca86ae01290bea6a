// The "MainGameUI" scene's social part: the friends page (tab 1), the friends' circle with the ranking (tab 3), the own
// profile (tab 4), and the panels of another player's profile, a design's detail, the comments and the likes/shares lists.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The social pages are built in SocialScene, and this partial hook only forwards the main
    /// scene to it.
    /// </summary>
    static partial void JoinSocial(MainScene m) { SocialScene.Join(m); }
}

/// <summary>
/// Static builder for the social pages, panels and row prefabs. Join builds the pages, and the
/// properties below build each row prefab when read.
/// </summary>
static class SocialScene
{
    /// <summary>
    /// The on and off tab text colours used by both the friends page and the circle page; each
    /// channel is a byte value over 255, giving a float from 0 to 1.
    /// </summary>
    static readonly Color selectColor = new Color(91 / 255f, 137 / 255f, 171 / 255f, 1), noSelectColor = new Color(109 / 255f, 109 / 255f, 109 / 255f, 1);
    /// <summary>
    /// Each read makes a new 1 by 1 texture, so every field set from Blank gets its own object.
    /// </summary>
    static Texture Blank { get { return new Texture2D(1, 1); } }
    /// <summary>
    /// Returns null when the object has no RectTransform.
    /// </summary>
    static RectTransform Rt(GameObject go) { return go.GetComponent<RectTransform>(); }

    // An inspector-wired handler, on scene objects and prefabs alike (kept by Instantiate).
    static Button Tap(string name, Transform parent, MonoBehaviour target, string method, string label = null)
    {
        return Ui.Wire(Ui.Btn(name, parent, label), target, method);
    }

    /// <summary>A UILoopPlus list's base references: its content with the top and bottom spacers around the cells' panel.</summary>
    static RectTransform Loop(Component loop, RectTransform content, int rows, int columns = 1)
    {
        // TopCube is added to the content first, then the Cells node, then BottomCube, so the
        // cells sit between the two spacers; WideColumnNum always equals columns.
        loop.Set("ContentRt", content).Set("TopCube", Ui.Add<LayoutElement>("TopCube", content))
            .Set("RowNum", rows).Set("ColumnNum", columns).Set("WideColumnNum", columns);
        RectTransform cells = Rt(Ui.Node("Cells", content));
        loop.Set("BottomCube", Ui.Add<LayoutElement>("BottomCube", content));
        // Callers pass the returned Cells node on as the list's desParent or CellsPanel.
        return cells;
    }

    public static void Join(MainScene m)
    {
        // Friends page: the follow list and the hot players with the players met lately.
        FriendsSystem fs = m.SetPage<FriendsSystem>(1, "FriendsPage");
        Transform f = fs.transform;
        // The tab buttons call the page's ClickFistButton and ClickSecondButton by name.
        Button tab1 = Tap("FollowingTab", f, fs, "ClickFistButton", "Following"), tab2 = Tap("PlayersTab", f, fs, "ClickSecondButton", "Players");
        ControlFriendList fl = Ui.Add<ControlFriendList>("FriendList", f);
        // The friend list content is a plain node under the list, and Loop gives it 20 rows; fc is
        // made before fcells in this declaration.
        RectTransform fc = Rt(Ui.Node("FriendContent", fl.transform)), fcells = Loop(fl, fc, 20);
        // The invite row is placed inside the cells container, among the friend rows.
        GameObject invite = Ui.Node("AddFriend", fcells);
        Tap("InviteButton", invite.transform, fl, "ToAddFBFriend", "Invite Facebook friends");
        fl.Set("personPerfabe", PersonCell).Set("desParent", fcells);
        // The hot list has its own ScrollRect child whose content, HotContent, gets 30 rows of
        // players.
        ControlHotList hl = Ui.Add<ControlHotList>("HotList", f);
        ScrollRect view = Ui.Add<ScrollRect>("HotView", hl.transform);
        RectTransform hc = Rt(Ui.Node("HotContent", view.transform)), recoms = Loop(hl, hc, 30);
        // After the players' cells and their bottom spacer come the met-players title and an end
        // marker.
        Text historyTitle = Ui.Label("HistoryTitle", hc, "Players you met");
        GameObject historyEnd = Ui.Node("HistoryEnd", hc);
        // History, the second parent for met players, is created here, after HistoryEnd; labelObj
        // is the title's transform, the same object given below as historyTop.
        hl.Set("personPerfabe", PersonCell).Set("desParent", recoms).Set("desParentSencond", Rt(Ui.Node("History", hc)))
            .Set("labelObj", historyTitle.transform).Set("ViewPort", view.gameObject).Set("cententRect", hc);
        // GetComponentInChildren with true finds the tab label even when it is inactive; the tab
        // marks are children of the tabs.
        fs.Set("firstText", tab1.GetComponentInChildren<Text>(true)).Set("firstImage", Ui.Node("FollowingTabMark", tab1.transform))
            .Set("secondText", tab2.GetComponentInChildren<Text>(true)).Set("secondImage", Ui.Node("PlayersTabMark", tab2.transform))
            .Set("selectColor", selectColor).Set("noSelectColor", noSelectColor).Set("friendList", fl.gameObject).Set("hotList", hl.gameObject)
            .Set("friendParent", fc).Set("hotParent", hc).Set("loadingCircle", Ui.Node("LoadingCircle", f, false))
            .Set("noFriendText", Ui.Label("NoFriendText", f, "You follow no one yet.").gameObject).Set("bottomGroup", Ui.Node("FriendListEnd", fc))
            .Set("historyTop", historyTitle.gameObject).Set("historyBottom", historyEnd).Set("addFBFriend", invite);

        // Friends' circle page: the feed and the ranking.
        CircleOfFriend cf = m.SetPage<CircleOfFriend>(3, "CirclePage");
        Transform c = cf.transform;
        // The same tab pattern as the friends page, with the same method names on CircleOfFriend.
        Button news = Tap("NewsTab", c, cf, "ClickFistButton", "News"), rank = Tap("RankingTab", c, cf, "ClickSecondButton", "Ranking");
        // NewsTop and RankingTop are buttons inside the tabs, wired to the circle page's to-top
        // methods.
        Tap("NewsTop", news.transform, cf, "NewListToTop");
        Tap("RankingTop", rank.transform, cf, "RankingListToTop");
        CircleOfFriendList feed = Ui.Add<CircleOfFriendList>("NewsList", c);
        RectTransform nc = Rt(Ui.Node("NewsContent", feed.transform));
        ScrollRect newsScroll = feed.gameObject.AddComponent<ScrollRect>(); // pulled past its ends: refresh, and more
        newsScroll.content = nc;
        // The news feed scrolls vertically only.
        newsScroll.horizontal = false;
        // The no-more message starts hidden.
        GameObject noMore = Ui.Label("NoMoreText", feed.transform, "No more posts").gameObject;
        noMore.SetActive(false);
        // desContent and parentContent both point at the same news content; desParent is Loop's
        // cells node with 10 rows.
        feed.Set("desParent", Loop(feed, nc, 10)).Set("desContent", nc).Set("parentContent", nc.gameObject).Set("personLabel", PostCell)
            .Set("noMoreText", noMore).Set("loadingCircle", Ui.Node("MoreLoading", feed.transform, false));
        // The ranking is built by Scenes.BuildRanking under the page, and its own RectTransform
        // serves as rankingParent.
        GameObject ranking = Scenes.BuildRanking(c).gameObject;
        cf.Set("FirstText", news.GetComponentInChildren<Text>(true)).Set("FirstImage", Ui.Node("NewsTabMark", news.transform))
            .Set("SecondText", rank.GetComponentInChildren<Text>(true)).Set("SecondImage", Ui.Node("RankingTabMark", rank.transform))
            .Set("selectColor", selectColor).Set("noSelectColor", noSelectColor).Set("newsList", feed.gameObject).Set("newsParent", nc)
            .Set("rankingList", ranking).Set("rankingParent", Rt(ranking)).Set("loadingCircle", Ui.Node("LoadingCircle", c, false));

        // Comments of a post.
        CircleReply cr = m.Panel<CircleReply>("CommentsPanel");
        // The comments content gets 20 rows.
        RectTransform rc = Rt(Ui.Node("CommentsContent", cr.transform)), rcells = Loop(cr, rc, 20);
        // The post's own info block is placed inside the cells container, so it is laid out
        // together with the comments.
        Transform src = Ui.Node("SouceInfo", rcells).transform;
        cr.Set("usePerfab", CommentCell).Set("desParent", rcells).Set("content", rc)
            .Set("headImage", Ui.Add<RawImage>("AuthorPhoto", src)).Set("userName", Ui.Label("AuthorName", src)).Set("timeText", Ui.Label("PostTime", src))
            .Set("commentText", Ui.Label("PostText", src)).Set("commentImage", Ui.Add<RawImage>("Picture", src))
            .Set("conmentTitle", Ui.Label("CommentsTitle", src)).Set("titleCountText", Ui.Label("CommentsCount", src));
        Tap("CommentsTop", cr.transform, cr, "ContentToTop");
        // The field has no text child of its own here; typed is the label that shows what is
        // typed.
        InputField input = Ui.Add<InputField>("CommentInput", cr.transform);
        Text typed = Ui.Label("CommentInputText", input.transform);
        input.onValueChanged.AddListener(s => typed.text = s); // the field shows what is typed in its text child
        // CircleReplyInput sits on the input object and gets the shown text, the comments content
        // and both send states.
        CircleReplyInput ci = input.gameObject.AddComponent<CircleReplyInput>();
        // SendButtonOff is a plain node, while SendButton is a live button wired to
        // SendButtonFunc.
        ci.Set("inputText", typed).Set("content", rc).Set("nolightSendButton", Ui.Node("SendButtonOff", input.transform))
            .Set("lightSendButton", Tap("SendButton", input.transform, ci, "SendButtonFunc", "Send").gameObject);

        // Who liked or shared a post.
        LikesAndShare ls = m.Panel<LikesAndShare>("LikesPanel");
        // Likes and shares share one panel; only the rows, the title and the count are given.
        ls.Set("desParent", Loop(ls, Rt(Ui.Node("LikesContent", ls.transform)), 20)).Set("usePerfab", LikerCell)
            .Set("titleText", Ui.Label("LikesPanelTitle", ls.transform)).Set("titleCountText", Ui.Label("LikesPanelCount", ls.transform));

        // Own profile page, with the mail box, level rewards, settings, photo and rename.
        SelfDesignBlogMgr self = Blog(m.SetPage<SelfDesignBlogMgr>(4, "ProfilePage"));
        Transform s = self.transform;
        // Profile actions are wired by method name on SelfDesignBlogMgr, after Blog has added the
        // parts all profiles share.
        Button mail = Tap("MailButton", s, self, "SkipToMail", "Mail"), setting = Tap("SettingButton", s, self, "SkipToSetting", "Settings");
        Tap("LevelButton", s, self, "SkipToUpLv", "Level rewards");
        Tap("PhotoButton", s, self, "SetPhotoImage", "Change photo");
        Tap("RenameButton", s, self, "ChangeName", "Rename");
        // The rename box and both mail badges start inactive; each badge has its own MailCount
        // label, given as NumOne and NumMore.
        GameObject rename = Ui.Node("RenameBox", s, false), one = Ui.Node("MailBadge", mail.transform, false), more = Ui.Node("MailBadgeMore", mail.transform, false);
        InputField name = Ui.Add<InputField>("NameInput", rename.transform);
        Tap("RenameOkButton", rename.transform, self, "ChangeNameRequest", "OK");
        Tap("RenameCancelButton", rename.transform, self, "CancelChangeName", "Cancel");
        self.Set("NumOne", Ui.Label("MailCount", one.transform)).Set("NumMore", Ui.Label("MailCount", more.transform))
            .Set("SettingRed", Ui.Node("SettingRedDot", setting.transform, false)).Set("InputGo", rename).Set("NameInput", name)
            .Set("PlaceholderText", Ui.Label("NamePlaceholder", name.transform));

        // Another player's profile.
        OtherDesignBlogMgr other = Blog(m.Panel<OtherDesignBlogMgr>("OtherProfilePanel"));
        Transform o = other.transform;
        // FollowIcon is the Image component of the unfollow button, read with GetComponent.
        other.Set("FollowBtn", Tap("FollowButton", o, other, "OnClickFollow", "Follow"))
            .Set("FollowIcon", Tap("UnfollowButton", o, other, "OnClickUnfo", "Following").GetComponent<Image>());
        Tap("ReportButton", o, other, "ClickReportBtn", "Report");

        // A design's detail.
        UserDesignInfoMgr ud = m.Panel<UserDesignInfoMgr>("DesignPanel");
        // The creator photo node holds the RawImage photo, and its object is given as UserPhotoGO.
        Transform u = ud.transform, photo = Ui.Node("CreatorPhoto", u).transform;
        RectTransform main = Rt(Ui.Node("DesignContent", u));
        // Design items use the StockCell prefab, the same one as a profile's inventory; the
        // loading node, picture and items panel sit in DesignContent.
        ud.Set("MainPanel", main).Set("CellsPanel", Rt(Ui.Node("DesignItems", main))).Set("CellPrefab", StockCell)
            .Set("LoadingGo", Ui.Node("DesignLoading", main)).Set("WorksImage", Ui.Add<RawImage>("DesignPicture", main))
            .Set("MissionName", Ui.Label("MissionName", u)).Set("UserPhotoGO", photo.gameObject).Set("UserPhoto", Ui.Add<RawImage>("Photo", photo))
            .Set("UserName", Ui.Label("CreatorName", u)).Set("IconType", Ui.Add<Image>("StarsOrTimeIcon", u)).Set("TextType", Ui.Label("StarsOrTime", u))
            .Set("ShareBtn", Tap("ShareButton", u, ud, "FbShareDesigned", "Share")).Set("DefaultPhoto", Blank)
            .Set("StarSprite", new Sprite { name = "Star" }).Set("AwaiteSprite", new Sprite { name = "Awaite" });
    }

    /// <summary>A profile's parts (DesignBlogBase): photo, exp, stars, level bar, and the works grid, post list and inventory tabs.</summary>
    static T Blog<T>(T b) where T : DesignBlogBase
    {
        // Everything goes under ProfileContent, which is also given as MainContent and as the
        // to-top content.
        Transform t = b.transform;
        RectTransform main = Rt(Ui.Node("ProfileContent", t));
        // The works grid, list and inventory are built inactive; the grid and inventory get 10
        // rows by 3 columns, the list 10 rows of one.
        WorksGridCtrl grid = Ui.Add<WorksGridCtrl>("WorksGrid", main, false);
        grid.Set("CellPrefab", WorksCell).Set("CellsPanel", Loop(grid, Rt(Ui.Node("GridContent", grid.transform)), 10, 3));
        WorksListCtrl list = Ui.Add<WorksListCtrl>("WorksList", main, false);
        list.Set("CellPrefab", PostCell).Set("CellsPanel", Loop(list, Rt(Ui.Node("ListContent", list.transform)), 10));
        InventoryGridCtrl stock = Ui.Add<InventoryGridCtrl>("Inventory", main, false);
        stock.Set("CellPrefab", StockCell).Set("CellsPanel", Loop(stock, Rt(Ui.Node("InventoryContent", stock.transform)), 10, 3));
        // Three toggles on the profile root: works, inventory and list view.
        Toggle works = Ui.Add<Toggle>("WorksToggle", t), items = Ui.Add<Toggle>("InventoryToggle", t), isList = Ui.Add<Toggle>("ListViewToggle", t);
        // The sprites and fonts are new objects told apart only by name; both ClickToTop scripts
        // get the same main content.
        return b.Set("WorksGridCtrlScript", grid).Set("WorksListCtrlScript", list).Set("InventoryGridCtrlScript", stock)
            .Set("ShowBack", new Sprite { name = "ShowBack" }).Set("ShowCheck", new Sprite { name = "ShowCheck" })
            .Set("HideBack", new Sprite { name = "HideBack" }).Set("HideCheck", new Sprite { name = "HideCheck" })
            .Set("DefaultPhoto", Blank).Set("Laoui", new Font { name = "Laoui" }).Set("LaouiB", new Font { name = "LaouiB" })
            .Set("UserPhoto", Ui.Add<RawImage>("Photo", t)).Set("UserPhotoBig", Ui.Add<RawImage>("PhotoBig", t))
            .Set("UserName", Ui.Label("PlayerName", t)).Set("ExpText", Ui.Label("Exp", t)).Set("StarsText", Ui.Label("Stars", t))
            .Set("LvText", Ui.Label("Level", t)).Set("LvImage", Ui.Add<Image>("LevelBar", t)).Set("DesignBlogToggle", works).Set("InventoryToggle", items)
            .Set("DesignBlogText", Ui.Label("WorksToggleText", works.transform, "Designs")).Set("InventoryText", Ui.Label("InventoryToggleText", items.transform, "Inventory"))
            .Set("IsListToggle", isList).Set("IsListBack", Ui.Add<Image>("ListViewBack", isList.transform)).Set("IsListCheck", Ui.Add<Image>("ListViewCheck", isList.transform))
            .Set("MainContent", main).Set("DesignBlogToTopCtrl", works.gameObject.AddComponent<ClickToTop>().Set("Content", main))
            .Set("InventoryToTopCtrl", items.gameObject.AddComponent<ClickToTop>().Set("Content", main));
    }


    /// <summary>A player's row on the friends page (PersonProperty, ControlButton).</summary>
    static GameObject PersonCell
    {
        get
        {
            // Ui.Prefab gets the name and a callback that fills the new prefab object.
            return Ui.Prefab("PersonCell", go =>
            {
                Transform t = go.transform;
                PersonProperty p = go.AddComponent<PersonProperty>();
                // ControlButton is the click target for the follow, unfollow and profile buttons.
                ControlButton cb = go.AddComponent<ControlButton>();
                GameObject group = Ui.Node("FollowButtons", t);
                GameObject follow = Tap("FollowButton", group.transform, cb, "ClickFollowButton", "Follow").gameObject;
                GameObject unfollow = Tap("UnfollowButton", group.transform, cb, "ClickUnfoButton", "Unfollow").gameObject;
                GameObject followed = Ui.Label("FollowedMark", group.transform, "Followed").gameObject;
                // The photo is a child of ProfileButton, so a tap on it reaches SkipToUserInfo.
                p.Set("headImg", Ui.Add<RawImage>("Photo", Tap("ProfileButton", t, cb, "SkipToUserInfo").transform))
                    .Set("playerName", Ui.Label("PlayerName", t)).Set("exp", Ui.Label("Exp", t)).Set("star", Ui.Label("Stars", t))
                    .Set("level", Ui.Label("Level", t)).Set("FBimg", Ui.Node("FacebookMark", t)).Set("followButtonGruop", group)
                    .Set("followButton", follow).Set("unfollowButton", unfollow).Set("haveFollowButton", followed).Set("defultHeadImg", Blank);
                // ControlButton gets the same unfollow, follow and followed objects as
                // PersonProperty, under its own field names.
                cb.Set("unfoBackground", unfollow).Set("followBackGround", follow).Set("haveFollowButton", followed);
            });
        }
    }

    /// <summary>A post (CircleOfFriendGroupCtr): its system card and its player card.</summary>
    static GameObject PostCell
    {
        get
        {
            return Ui.Prefab("PostCell", go =>
            {
                // Both cards are children of one post object; CircleOfFriendGroupCtr holds the
                // system card and the player card.
                go.AddComponent<CircleOfFriendGroupCtr>().Set("systemLabel", PostCard("SystemPost", go.transform)).Set("personLabel", PostCard("PlayerPost", go.transform));
            });
        }
    }

    static GameObject PostCard(string name, Transform parent)
    {
        // Built inactive.
        GameObject go = Ui.Node(name, parent, false);
        Transform t = go.transform;
        PersonLabel p = go.AddComponent<PersonLabel>();
        // The author photo and the post picture are buttons with their images as children.
        GameObject head = Tap("AuthorButton", t, p, "ToPersonalCenter").gameObject, picture = Tap("PostPicture", t, p, "ToWorkInfo").gameObject;
        // The likes, comments and shares counts are buttons, each holding a count label and a
        // title label.
        Button likes = Tap("LikesList", t, p, "LikeTextButton"), comments = Tap("CommentsList", t, p, "CommentTextButton"), shares = Tap("SharesList", t, p, "ShareTextButton");
        // noLikesButton and likesButton both call LikeImgButton.
        p.Set("topTitle", Ui.Label("PostTitle", t)).Set("missionName", Ui.Label("MissionName", t)).Set("contentText", Ui.Label("PostText", t))
            .Set("timeText", Ui.Label("PostTime", t)).Set("headGroup", head).Set("headImage", Ui.Add<RawImage>("AuthorPhoto", head.transform))
            .Set("userNameText", Ui.Label("AuthorName", t)).Set("defultHeadImg", Blank).Set("mask", Ui.Node("NoticeMask", t, false))
            .Set("contentImage", Ui.Add<RawImage>("Picture", picture.transform)).Set("loadingObj", Ui.Node("PictureLoading", picture.transform).transform)
            .Set("likesText", Ui.Label("LikesCount", likes.transform)).Set("likeTitle", Ui.Label("LikesTitle", likes.transform))
            .Set("replysText", Ui.Label("CommentsCount", comments.transform)).Set("replysTitle", Ui.Label("CommentsTitle", comments.transform))
            .Set("sharesText", Ui.Label("SharesCount", shares.transform)).Set("shareTitle", Ui.Label("SharesTitle", shares.transform))
            .Set("noLikesButton", Tap("LikeButton", t, p, "LikeImgButton", "Like").gameObject)
            .Set("likesButton", Tap("UnlikeButton", t, p, "LikeImgButton", "Liked").gameObject);
        Tap("CommentButton", t, p, "CommentImgButton", "Comment");
        Tap("ShareButton", t, p, "ShareImgButton", "Share");
        return go;
    }

    /// <summary>A comment (CircleReplyRect).</summary>
    static GameObject CommentCell
    {
        get
        {
            return Ui.Prefab("CommentCell", go =>
            {
                Transform t = go.transform;
                CircleReplyRect r = go.AddComponent<CircleReplyRect>();
                // The commenter photo sits inside a button wired to ToPersonCenter.
                r.Set("headImg", Ui.Add<RawImage>("Photo", Tap("CommenterButton", t, r, "ToPersonCenter").transform)).Set("nameText", Ui.Label("CommenterName", t))
                    .Set("commentText", Ui.Label("CommentText", t)).Set("timeText", Ui.Label("CommentTime", t)).Set("defultImg", Blank);
                // Delete is wired to DeleteSelfCommentButton on every comment row.
                Tap("DeleteCommentButton", t, r, "DeleteSelfCommentButton", "Delete");
            });
        }
    }

    /// <summary>A row of the likes or shares list (LikesAndShareLabel).</summary>
    static GameObject LikerCell
    {
        get
        {
            return Ui.Prefab("LikerCell", go =>
            {
                Transform t = go.transform;
                LikesAndShareLabel l = go.AddComponent<LikesAndShareLabel>();
                // The photo sits inside a profile button; the follow button and the followed label
                // are separate objects.
                l.Set("headImage", Ui.Add<RawImage>("Photo", Tap("ProfileButton", t, l, "ToPersonalCenter").transform)).Set("userName", Ui.Label("PlayerName", t))
                    .Set("likesPicture", Ui.Node("LikeMark", t)).Set("followButton", Tap("FollowButton", t, l, "ClickFollowButton", "Follow").gameObject)
                    .Set("haveFollowButton", Ui.Label("FollowedMark", t, "Followed").gameObject).Set("defultImg", Blank);
            });
        }
    }

    /// <summary>A design in a profile's works grid (WorksGridCell).</summary>
    static GameObject WorksCell
    {
        get
        {
            return Ui.Prefab("WorksCell", go =>
            {
                Transform t = go.transform;
                // The picture is a child of WorkButton, which is also given as SkipBtn.
                Button open = Ui.Btn("WorkButton", t);
                go.AddComponent<WorksGridCell>().Set("LoadingGo", Ui.Node("WorkLoading", t)).Set("WorksImage", Ui.Add<RawImage>("WorkPicture", open.transform))
                    .Set("IconType", Ui.Add<Image>("StarsOrTimeIcon", t)).Set("TextType", Ui.Label("StarsOrTime", t)).Set("SkipBtn", open)
                    .Set("AwaiteSprite", new Sprite { name = "Awaite" }).Set("StarSprite", new Sprite { name = "Star" });
            });
        }
    }

    /// <summary>A furniture item of an inventory or a design (InventoryGridCell).</summary>
    static GameObject StockCell
    {
        get
        {
            return Ui.Prefab("StockCell", go =>
            {
                Transform t = go.transform;
                InventoryGridCell cell = go.AddComponent<InventoryGridCell>();
                // The picture sits inside FurnitureButton, wired to SkipToFurnitureInfo; each
                // count badge node holds its own Count label, given as NumOne and NumMore; the
                // FurnitureBrand label is given as FurnitureType.
                cell.Set("FurnitureImage", Ui.Add<RawImage>("FurniturePicture", Tap("FurnitureButton", t, cell, "SkipToFurnitureInfo").transform))
                    .Set("LoadingGo", Ui.Node("FurnitureLoading", t)).Set("HotIcon", Ui.Node("HotIcon", t)).Set("NewIcon", Ui.Node("NewIcon", t))
                    .Set("PrizeIcon", Ui.Node("PrizeIcon", t)).Set("NumOne", Ui.Label("Count", Ui.Node("CountBadge", t).transform))
                    .Set("NumMore", Ui.Label("Count", Ui.Node("CountBadgeMore", t).transform)).Set("FurnitureName", Ui.Label("FurnitureName", t))
                    .Set("FurnitureType", Ui.Label("FurnitureBrand", t)).Set("PriceIco", Ui.Add<Image>("PriceIcon", t)).Set("PriceText", Ui.Label("Price", t))
                    .Set("MoneyIcon", new Sprite { name = "Money" }).Set("JewelIcon", new Sprite { name = "Diamond" });
            });
        }
    }
}
