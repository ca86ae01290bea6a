// The "MainGameUI" scene's services: gain banners and level-up, the tutorial guides with their hooks, settings, help,
// contact us and report, as the scene file and its prefabs would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the scene's service popups under the popup root, and the gain banner manager and
    /// tutorial guides under the canvas. The guide list is built last because NoviceBootMgr is
    /// handed the reward popup created just before it.
    /// </summary>
    static partial void JoinServices(MainScene m)
    {
        Transform c = m.Canvas, p = m.PopupRoot;
        // VoteLoopCtrl finds PopTopMgr among its parents: it sits on the canvas.
        c.gameObject.AddComponent<PopTopMgr>().Set("PopTopPrefab", PopTopPrefab());

        // The level-up popup starts inactive. Its shade is a sibling of MainPanel under the popup,
        // not inside it. The photos, texts, rewards parent and both reward cell prefabs are set by
        // field name.
        var up = Ui.Add<LevelUpPopupMgr>("LevelUpPopup", p, false);
        Transform t = up.transform;
        RectTransform panel = Ui.Node("LevelUpPanel", t).GetComponent<RectTransform>();
        up.Set("UserPhoto", Ui.Add<RawImage>("UserPhoto", panel)).Set("BigUserPhoto", Ui.Add<RawImage>("BigUserPhoto", panel))
            .Set("TitleText", Ui.Label("LevelUpTitle", panel)).Set("InfoText", Ui.Label("LevelUpText", panel))
            .Set("ParentRt", Ui.Node("LevelUpRewards", panel).GetComponent<RectTransform>()).Set("MainPanel", panel)
            .Set("ShadePanel", Ui.Node("LevelUpShade", t)).Set("FurnitureCellPrefab", LvUpFurniturePrefab()).Set("CurrencyCellPrefab", LvUpCurrencyPrefab());
        Ui.Btn("LevelUpOkButton", panel, "OK").onClick.AddListener(up.HidePopup);
        Ui.Btn("LevelRewardsButton", panel, "Level rewards").onClick.AddListener(up.SkipToLvReward);

        var rewards = Ui.Add<LevelRewardsPopupMgr>("LevelRewardsPopup", p, false);
        RectTransform content = Ui.Node("LevelRewardsContent", rewards.transform).GetComponent<RectTransform>();
        rewards.Set("ContentRt", content).Set("TopCube", Ui.Add<LayoutElement>("TopCube", content)).Set("CellsPanel", Ui.Node("LevelRewardsCells", content).GetComponent<RectTransform>())
            .Set("BottomCube", Ui.Add<LayoutElement>("BottomCube", content)).Set("CellPrefab", LevelRewardsCellPrefab());
        // The level rewards grid is set to 10 rows and a single column, and the wide layout also
        // uses one column.
        rewards.RowNum = 10; rewards.ColumnNum = rewards.WideColumnNum = 1;
        Ui.Btn("LevelRewardsCloseButton", rewards.transform).onClick.AddListener(rewards.HidePopup);

        Settings(p);
        Help(p);
        // The report popup has two options. Each has a check node that starts inactive, and Submit
        // and Close are set by field name. No listeners are added here.
        var report = Ui.Add<ReportMgr>("Report", p, false);
        Transform r = report.transform;
        Button first = Ui.Btn("ReportOption1", r), second = Ui.Btn("ReportOption2", r);
        report.Set("m_FirstBtn", first).Set("m_FirstText", Ui.Label("ReportOption1Text", first.transform, "Inappropriate picture"))
            .Set("m_FirstImage", Ui.Node("ReportOption1Check", first.transform, false))
            .Set("m_SecondBtn", second).Set("m_SecondText", Ui.Label("ReportOption2Text", second.transform, "Inappropriate name"))
            .Set("m_SecondImage", Ui.Node("ReportOption2Check", second.transform, false))
            .Set("m_SubmitBtn", Ui.Btn("ReportSubmitButton", r, "Submit")).Set("m_CloseBtn", Ui.Btn("ReportCloseButton", r));

        // The reward popup after the first design, the tap hint and the guides, drawn over everything.
        var reward = Ui.Add<EnterMainMap>("FirstDesignReward", p, false);
        // The first-design reward popup has cash, key and diamond labels. Continue calls
        // ContinueButton.
        reward.cashText = Ui.Label("RewardCash", reward.transform);
        reward.keyText = Ui.Label("RewardKeys", reward.transform);
        reward.diamondText = Ui.Label("RewardDiamonds", reward.transform);
        Ui.Btn("ContinueButton", reward.transform, "Continue").onClick.AddListener(reward.ContinueButton);
        // Guides is a canvas child, not a popup child, so the hint and guide steps live outside
        // the popup root. The hint starts hidden.
        GameObject guides = Ui.Node("Guides", c);
        GameObject hint = Ui.Btn("GuideHint", guides.transform).gameObject;
        hint.SetActive(false);
        var h = hint.AddComponent<GuidesLigntingHint>();
        h.title = Ui.Label("GuideHintTitle", hint.transform); h.hintText = Ui.Label("GuideHintText", hint.transform); h.clickText = Ui.Label("GuideHintTap", hint.transform);
        // The guide prefabs in the order NoviceBootMgr receives them. Guide 2 also gets the daily
        // mission highlight, and guide 3 is restricted on its last step. Guide 8 carries
        // EnterPersonal on its first step and EnterSettingPop on its last. Guides 5 to 7 have one
        // plain step each.
        var steps = new List<GameObject>
        {
            Guide(1, 2, typeof(EnterToFinish)), MissionFinger(Guide(2, 2, typeof(EnterToDesign))), Guide(3, 2, typeof(EnterVotePanel), true),
            Guide(4, 3, typeof(GoBackToMainMap)), Guide(5, 1), Guide(6, 1), Guide(7, 1), Guide(8, 2, typeof(EnterSettingPop), firstHook: typeof(EnterPersonal)),
            Guide(9, 1, typeof(EnterOnSelect)),
        };
        guides.AddComponent<NoviceBootMgr>().Set("hintObj", hint).Set("stepObjPre", steps)
            .Set("rootObj", guides.GetComponent<RectTransform>()).Set("PopWindow", reward.gameObject);
    }

    /// <summary>Guide n: its steps (tap the step to go on; a restricted step only takes taps on its GuideTarget); the last
    /// step carries the hook acting when it closes, the first step firstHook. Guide 1 greets with FirstStepChangeText.</summary>
    static GameObject Guide(int n, int count, Type hook = null, bool restricted = false, Type firstHook = null)
    {
        // Traced for Guide(3, 2, typeof(EnterVotePanel), true): steps Guide3Step1 and Guide3Step2
        // are made, both inactive. Each has title index 8103, content index 8113 and tap index
        // 8001. Step 2 also gets a 240x240 GuideTarget at y -600 and the EnterVotePanel component.
        GameObject go = new GameObject("Guide" + n).AsPrefab();
        go.AddComponent<RectTransform>();
        var data = new List<StepData>();
        for (int s = 1; s <= count; s++)
        {
            GameObject back = Ui.Btn("Guide" + n + "Step" + s, go.transform).gameObject;
            back.SetActive(false);
            var step = new StepData
            {
                backGroundObj = back, titleText = Ui.Label("GuideTitle", back.transform), titleTextIndex = 8100 + n,
                contentText = Ui.Label("GuideText", back.transform), contentTextIndex = n == 1 && s == 1 ? 8051 : 8110 + n,
                haveClickText = true, clickText = Ui.Label("GuideTapText", back.transform), clickTextIndex = 8001,
            };
            if (n == 1 && s == 1) step.contentText.gameObject.AddComponent<FirstStepChangeText>().contentText = step.contentText;
            if (s == count && restricted)
            {
                step.canClickEverywhere = false;
                step.test = Ui.Btn("GuideTarget", back.transform).GetComponent<RectTransform>();
                step.test.sizeDelta = new Vector2(240, 240);
                step.test.localPosition = new Vector3(0, -600, 0);
            }
            // With count 1 the only step is both first and last, so hook and firstHook would land
            // on the same object. Guide 8 has two steps, so its two hooks go on separate steps.
            if (s == count && hook != null) back.AddComponent(hook);
            if (s == 1 && firstHook != null) back.AddComponent(firstHook);
            data.Add(step);
        }
        go.AddComponent<NoviceBootCtr>().allStetpData = data;
        return go;
    }

    /// <summary>Guide 2's first step: over a copy of the map's sites, the highlight on today's daily mission with the finger
    /// beside it, and the button that SetMissionRectPos moves onto it (lying on the guide, over the steps), which opens the
    /// mission's info; only a tap on it goes on.</summary>
    static GameObject MissionFinger(GameObject guide)
    {
        StepData step = guide.GetComponent<NoviceBootCtr>().allStetpData[0];
        RectTransform map = Ui.Node("GuideMap", step.backGroundObj.transform).GetComponent<RectTransform>();
        map.sizeDelta = new Vector2(1080, 1600);
        var highlight = Ui.Add<SetMissionRectPos>("MissionHighlight", map);
        highlight.finger = Ui.Node("GuideFinger", map).transform;
        // The button is a child of the guide root rather than of the step's background. It is
        // wired by name to ToDailyMission, and SetMissionRectPos is given its transform to move.
        Button button = Ui.Wire(Ui.Btn("DailyMissionButton", guide.transform), highlight, "ToDailyMission");
        button.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 240);
        highlight.buttonTrans = button.transform;
        step.canClickEverywhere = false;
        step.test = button.GetComponent<RectTransform>();
        return guide;
    }

    static GameObject PopTopPrefab()
    {
        // One PopTop prefab holds the three banner kinds: currency gain, experience gain and
        // Facebook login. PopTopCtrl receives all three GameObjects.
        GameObject go = new GameObject("PopTop").AsPrefab();
        go.AddComponent<RectTransform>();
        Transform t = go.transform;
        GameObject cur = Ui.Node("CurrencyPop", t), exp = Ui.Node("ExpPop", t), fb = Ui.Node("FbLoginPop", t);
        cur.AddComponent<CurrencyPop>().Set("Icon", Ui.Add<Image>("Icon", cur.transform)).Set("MinIcon", Ui.Add<Image>("MinIcon", cur.transform))
            .Set("InfoText", Ui.Label("GainText", cur.transform)).Set("AddText", Ui.Label("GainAdd", cur.transform)).Set("CountText", Ui.Label("GainCount", cur.transform));
        exp.AddComponent<ExpPop>().Set("ProgressBar", Ui.Add<Image>("ExpBar", exp.transform)).Set("LvText", Ui.Label("ExpLevel", exp.transform))
            .Set("InfoText", Ui.Label("ExpText", exp.transform)).Set("AddText", Ui.Label("ExpAdd", exp.transform)).Set("CountText", Ui.Label("ExpCount", exp.transform));
        fb.AddComponent<FbLoginPop>().Set("UserPhoto", Ui.Add<RawImage>("FbPhoto", fb.transform)).Set("ProgressBar", Ui.Add<Image>("FbBar", fb.transform))
            .Set("LvText", Ui.Label("FbLevel", fb.transform)).Set("InfoText", Ui.Label("FbText", fb.transform)).Set("NameText", Ui.Label("FbName", fb.transform));
        go.AddComponent<PopTopCtrl>().Set("CurrencyPopGo", cur).Set("ExpPopGo", exp).Set("FbLoginPopGo", fb);
        return go;
    }

    static GameObject LvUpCurrencyPrefab()
    {
        // The level-up currency cell: icon, small icon, name and count, built through Ui.Prefab.
        return Ui.Prefab("LvUpCurrency", go =>
        {
            go.AddComponent<LvUpCurrencyCell>().Set("Icon", Ui.Add<Image>("Icon", go.transform)).Set("MiniIcon", Ui.Add<Image>("MiniIcon", go.transform))
                .Set("NameText", Ui.Label("RewardName", go.transform)).Set("CountText", Ui.Label("RewardCount", go.transform));
        });
    }
    static GameObject LvUpFurniturePrefab()
    {
        // The level-up furniture cell: loading node, picture, name, type and price. Its info
        // button calls SkipToFurnitureInfo on that cell.
        return Ui.Prefab("LvUpFurniture", go =>
        {
            Transform t = go.transform;
            var cell = go.AddComponent<LvUpFurnitureCell>().Set("LoadingGo", Ui.Node("Loading", t)).Set("FurnitureImage", Ui.Add<RawImage>("FurnitureImage", t))
                .Set("FurnitureName", Ui.Label("FurnitureName", t)).Set("FurnitureType", Ui.Label("FurnitureType", t))
                .Set("PriceIco", Ui.Add<Image>("PriceIcon", t)).Set("PriceText", Ui.Label("FurniturePrice", t));
            Ui.Btn("FurnitureInfoButton", t).onClick.AddListener(cell.SkipToFurnitureInfo);
        });
    }
    static GameObject LevelRewardsCellPrefab()
    {
        // The level rewards row also needs the two level-up cell prefabs, so it calls both
        // builders again for its own FurnitureCellPrefab and CurrencyCellPrefab.
        return Ui.Prefab("LevelRewardsRow", go =>
        {
            Transform t = go.transform;
            go.AddComponent<LevelRewardsCell>().Set("BarImage", Ui.Add<Image>("Bar", t)).Set("LvInfo", Ui.Label("RowLevel", t)).Set("LockGo", Ui.Node("Lock", t))
                .Set("ExpCount", Ui.Label("RowExp", t)).Set("ParentRt", Ui.Node("RowRewards", t).GetComponent<RectTransform>())
                .Set("FurnitureCellPrefab", LvUpFurniturePrefab()).Set("CurrencyCellPrefab", LvUpCurrencyPrefab());
        });
    }

    static void Settings(Transform p)
    {
        var s = Ui.Add<SettingCtr>("Settings", p, false);
        Transform t = s.transform;
        s.personID = Ui.Label("UserIdText", t);
        // Sign-out and Link Facebook are kept as separate objects, FBgameObj and NoFBgameObj. Only
        // the sign-out button carries the Facebook name label.
        Button fb = Ui.Btn("SignOutButton", t, "Sign out"), noFb = Ui.Btn("LinkFacebookButton", t, "Link Facebook");
        s.FBgameObj = fb.gameObject; s.NoFBgameObj = noFb.gameObject;
        s.FBText = Ui.Label("FacebookName", fb.transform);
        fb.onClick.AddListener(s.FBButton);
        noFb.onClick.AddListener(s.NoFBButton);
        s.cacheText = Ui.Label("CacheSize", t);
        Ui.Btn("ClearCacheButton", t, "Clear cache").onClick.AddListener(s.cacheButton);
        s.musicStateText = Ui.Label("MusicState", t);
        s.soundStateText = Ui.Label("SoundState", t);
        Button mOn = Ui.Btn("MusicButton", t), mOff = Ui.Btn("MusicButton", t), sOn = Ui.Btn("SoundButton", t), sOff = Ui.Btn("SoundButton", t);
        foreach (Button b in new[] { mOn, mOff }) b.onClick.AddListener(s.musicButton);
        foreach (Button b in new[] { sOn, sOff }) b.onClick.AddListener(s.soundButton);
        s.musicOpenButton = mOn.gameObject; s.musicCloseButton = mOff.gameObject; s.soundOpenButton = sOn.gameObject; s.soundCloseButton = sOff.gameObject;
        s.musicOpenObj = Ui.Node("MusicOnIcon", t); s.musicCloseObj = Ui.Node("MusicOffIcon", t);
        s.soundOpenObj = Ui.Node("SoundOnIcon", t); s.soundCloseObj = Ui.Node("SoundOffIcon", t);
        Ui.Btn("ContactUsButton", t, "Contact us").onClick.AddListener(s.ToFAQ);
        Ui.Btn("SettingsCloseButton", t).onClick.AddListener(s.ClosePopup);
    }

    static void Help(Transform p)
    {
        var help = Ui.Add<HelpMgr>("Help", p, false);
        Transform t = help.transform;
        // The FAQ content is assigned as the list's ScrollRect content, and the same rect is later
        // handed to the type row and to HelpMgr.
        GameObject list = Ui.Node("FaqList", t);
        RectTransform content = Ui.Node("FaqContent", list.transform).GetComponent<RectTransform>();
        list.AddComponent<ScrollRect>().content = content;

        // The FAQ templates nest three deep: a type row holds a FaqTitleMgr, and that holds one
        // question template. Each manager's m_grid0 points at the template one level down.
        var row = Ui.Add<HelpFirstMenuCtr>("FaqType", content);
        var titles = Ui.Add<FaqTitleMgr>("FaqQuestions", row.transform);
        var question = Ui.Add<HelpSecondMenuCtr>("FaqQuestion", titles.transform);
        question.Set("m_QuestionText", Ui.Label("QuestionTitle", question.transform)).Set("m_QuestionBtn", Ui.Btn("QuestionButton", question.transform));
        titles.Set("m_grid0", question);
        Button typeBtn = Ui.Btn("FaqTypeButton", row.transform);
        // The type row gets the list as its viewport and the shared content rect, so it can relate
        // the two.
        row.Set("m_FirstMenuBtn", typeBtn).Set("m_FirstMenuText", Ui.Label("FaqTypeName", typeBtn.transform))
            .Set("m_Arrow", Ui.Node("Arrow", row.transform).GetComponent<RectTransform>()).Set("m_SecondMenuParent", titles.GetComponent<RectTransform>())
            .Set("m_FaqTitleMgr", titles).Set("m_ViewPortRT", list.GetComponent<RectTransform>()).Set("m_ContentRT", content)
            .Set("m_Shadow", Ui.Node("Shadow", row.transform));
        help.Set("m_FaqTypeMgr", list.AddComponent<FaqTypeMgr>().Set("m_grid0", row))
            .Set("m_BackBtn", Ui.Btn("HelpBackButton", t)).Set("m_ContactUsBtn", Ui.Btn("HelpContactUsButton", t, "Contact us"))
            .Set("m_TopBtn", Ui.Btn("HelpTopButton", t)).Set("m_ContentRT", content);

        // The question and contact-us popups start inactive. Their buttons and texts are set by
        // field name, with no listeners added here.
        var q = Ui.Add<QuestionMgr>("Question", p, false);
        q.Set("m_BackBtn", Ui.Btn("QuestionBackButton", q.transform)).Set("m_QuestionText", Ui.Label("QuestionText", q.transform))
            .Set("m_SolutionText", Ui.Label("AnswerText", q.transform));
        var contact = Ui.Add<ContactUsMgr>("ContactUs", p, false);
        contact.Set("m_CloseBtn", Ui.Btn("ContactUsCloseButton", contact.transform)).Set("m_WebsiteBtn", Ui.Btn("WebsiteButton", contact.transform, "Visit our website"));
    }
}
