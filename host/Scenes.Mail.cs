// The MainGameUI scene's mail part: the mail box with its mail panels (results, rewards, notices), the daily check-in
// popup with the map's sign-in red dot, and the gift popup.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Everything here goes under PanelRoot or PopupRoot, and the last step needs Page[2] already
    /// filled by the map set-up.
    /// </summary>
    static partial void JoinMail(MainScene m)
    {
        MailsMgr box = m.Panel<MailsMgr>("MailBox");
        RectTransform list = Ui.Node("MailList", box.transform).GetComponent<RectTransform>();
        // A single mail row becomes m_grid0 of the box. It sits in MailList, which also serves as
        // m_MailsParent and m_ContentTransform.
        MailCtr row = Ui.Add<MailCtr>("Mail", list);
        Button open = Ui.Wire(Ui.Btn("MailItem", row.transform), row, "ShowMailInfo");
        Transform o = open.transform;
        // Placeholders runs before these Set calls, so MailCtr's Sprite and Texture fields are
        // filled first and the named parts follow. The open button is also stored as m_MailBtn,
        // and the delete button calls RemoveMail.
        Placeholders(row).Set("m_TitleText", Ui.Label("MailTitle", o)).Set("m_InfoText", Ui.Label("MailText", o))
            .Set("m_UnreadIcon", Ui.Add<Image>("UnreadIcon", o)).Set("m_ReadIcon", Ui.Add<Image>("ReadIcon", o))
            .Set("m_ReadBackground", Ui.Node("ReadBackground", o)).Set("m_WhiteBackground", Ui.Node("WhiteBackground", o))
            .Set("m_MailBtn", open).Set("m_Star", Ui.Node("VoteStar", o)).Set("m_Vote", Ui.Label("Vote", o))
            .Set("m_RemoveBtn", Ui.Wire(Ui.Btn("DeleteMail", row.transform, "Delete"), row, "RemoveMail"));
        // RemoveCtr gets the RectTransform of the same open button that is m_MailBtn.
        row.gameObject.AddComponent<RemoveCtr>().Set("BtnRT", open.GetComponent<RectTransform>());
        // The "No mail" label is passed as its GameObject, not as a Text.
        box.Set("m_grid0", row).Set("m_MailsParent", list).Set("m_NotMailsFound", Ui.Label("NoMail", box.transform, "No mail").gameObject)
            .Set("m_ContentTransform", list.transform).Set("m_TitleBtn", Ui.Btn("MailBoxTitle", box.transform, "Mail"));

        ResultsMailMgr result = m.Panel<ResultsMailMgr>("ResultMail");
        Transform r = result.transform;
        StarsCtr stars = Ui.Add<StarsCtr>("ResultStars", r);
        var fills = new List<FilledImage>();
        var shines = new List<FilledImage>();
        // Five pairs named Star0 to Star4. shines[i] is always the one just added, so fills and
        // shines stay paired by index, and each shine carries its own Animation.
        for (int i = 0; i < 5; i++)
        {
            fills.Add(Ui.Add<FilledImage>("Star" + i, stars.transform));
            shines.Add(Ui.Add<FilledImage>("StarShine" + i, stars.transform));
            shines[i].gameObject.AddComponent<Animation>();
        }
        stars.Set("m_Vote", Ui.Label("AverageStars", stars.transform)).Set("m_FilledImageList", fills).Set("m_FilledAnimationList", shines);
        MailPrizesMgr prizes = Ui.Add<MailPrizesMgr>("VotePrizes", r);
        // PrizeView is the viewport, with a HorizontalLayoutGroup, and PrizeList under it is the
        // scroll content. That content is also m_PrizesParent.
        ScrollRect scroll = prizes.gameObject.AddComponent<ScrollRect>();
        scroll.viewport = Ui.Node("PrizeView", prizes.transform).GetComponent<RectTransform>();
        scroll.viewport.gameObject.AddComponent<HorizontalLayoutGroup>();
        scroll.content = Ui.Node("PrizeList", scroll.viewport).GetComponent<RectTransform>();
        // Other and Furniture each build a new prefab and return the component on it, so the prize
        // manager receives one prefab component for each prize kind.
        prizes.Set("m_PrizesParent", scroll.content).Set("m_ScrollRect", scroll).Set("m_OtherPrizeCtr", Other<MailOtherPrizeCtr>("m_NameText"))
            .Set("m_FurniturePrizeCtr", Furniture<MailFurniturePrizeCtr>("m_PrizeLv"));
        TopDesignsMgr tops = Ui.Add<TopDesignsMgr>("TopDesigns", r);
        Transform top = Ui.Btn("TopDesign", tops.transform).transform;
        // A single top-design button carries TopDesignCtr and becomes the list's m_grid0.
        tops.Set("m_grid0", top.gameObject.AddComponent<TopDesignCtr>().Set("m_Icon", Ui.Add<RawImage>("TopDesignPicture", top)).Set("m_Loading", Ui.Node("Loading", top)));
        result.Set("m_DesignBeanName", Ui.Label("ResultMission", r)).Set("m_Icon", Ui.Add<RawImage>("DesignPicture", r)).Set("m_Loading", Ui.Node("Loading", r))
            .Set("m_StarsCtr", stars).Set("m_PrizesMgr", prizes).Set("m_PlayerStars", Ui.Label("PlayerStars", r)).Set("m_TopDesingsMgr", tops)
            .Set("m_ShareBtn", Ui.Btn("ShareResult", r, "Share"));

        RewardMailMgr reward = m.Panel<RewardMailMgr>("RewardMail");
        GameObject rewards = Ui.Node("Rewards", reward.transform);
        // m_Reward is the Rewards group and m_RewardParent is the RewardList inside it. Furniture
        // and other rewards each get their own newly built prefab.
        reward.Set("m_TitleText", Ui.Label("RewardTitle", reward.transform)).Set("m_InfoText", Ui.Label("RewardText", reward.transform)).Set("m_Reward", rewards)
            .Set("m_RewardParent", Ui.Node("RewardList", rewards.transform).GetComponent<RectTransform>())
            .Set("m_FurnitureRewardGridCtr", Furniture<FurnitureRewardGridCtr>("m_Number")).Set("m_OtherRewardGridCtr", Other<OtherRewardGridCtr>("m_RewardName"));

        InformMailMgr notice = m.Panel<InformMailMgr>("NoticeMail");
        Transform n = notice.transform;
        NewFunctionCtr news = Ui.Add<NewFunctionCtr>("NewFunction", n);
        news.Set("m_Picture", Ui.Add<RawImage>("NewFunctionPicture", news.transform)).Set("m_Loading", Ui.Node("Loading", news.transform));
        // The compensation block is built like the reward panel and uses the same component types.
        // Furniture and Other still build fresh prefabs on each call.
        CompensateMgr gift = Ui.Add<CompensateMgr>("Compensation", n);
        GameObject gifts = Ui.Node("CompensationRewards", gift.transform);
        gift.Set("m_Compensate", gifts).Set("m_CompensateParent", Ui.Node("CompensationList", gifts.transform).GetComponent<RectTransform>())
            .Set("m_FurnitureCompensateGridCtr", Furniture<FurnitureRewardGridCtr>("m_Number")).Set("m_OtherCompensateGridCtr", Other<OtherRewardGridCtr>("m_RewardName"));
        notice.Set("m_TitleText", Ui.Label("NoticeTitle", n)).Set("m_InfoText", Ui.Label("NoticeText", n)).Set("m_NewFunction", news).Set("m_Compensate", gift);

        CheckinsSystem checkIn = m.Popup<CheckinsSystem>("CheckIn");
        RectTransform days = Ui.Node("Days", checkIn.transform).GetComponent<RectTransform>();
        // Set returns the check-in component, so the one Days rect becomes both ContentRt and
        // desParent.
        checkIn.Set("ContentRt", days).desParent = days;
        // CheckInDay is a property, so a new day prefab is built each time it is read.
        checkIn.personPerfabe = CheckInDay;
        Ui.Btn("CloseCheckIn", checkIn.transform, "Close").onClick.AddListener(checkIn.ClosePopup);

        GiftPopupMgr giftPopup = m.Popup<GiftPopupMgr>("GiftPopup");
        Ui.Btn("GiftBuyButton", giftPopup.transform, "Buy").onClick.AddListener(giftPopup.ShowPayPopup);
        Ui.Btn("CloseGift", giftPopup.transform, "Close").onClick.AddListener(giftPopup.HidePopup);

        // the map's sign-in button carries the check-in red dot (the map page is joined before this part)
        Transform signIn = m.Page[2].transform.Find("SignInButton");
        // Transform.Find looks only at direct children. It matches because Map makes SignInButton
        // directly under the map page. The red dot is created under that button.
        signIn.gameObject.AddComponent<CheckinsButtonForMap>().redPoint = Ui.Node("SignInRedDot", signIn, false);
    }

    /// <summary>Missing art: every sprite and texture field of a script gets a blank placeholder named after the field.</summary>
    static T Placeholders<T>(T c) where T : Component
    {
        // The walk goes from the concrete type up to, but not including, MonoBehaviour.
        // DeclaredOnly keeps each class's own fields, so private fields of base classes are
        // reached too. Only fields typed exactly Sprite or Texture match, so a Texture2D field is
        // left alone. Each match gets Resources.Load under that field's name, which gives null
        // when nothing is stored there.
        for (System.Type type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(Sprite)) f.SetValue(c, Resources.Load<Sprite>(f.Name));
                else if (f.FieldType == typeof(Texture)) f.SetValue(c, Resources.Load<Texture>(f.Name));
        // Returns c itself so callers can chain Set on it.
        return c;
    }

    // A reward of diamonds, cash or keys (MailOtherPrizeCtr, OtherRewardGridCtr): name is the field of its name text.
    static T Other<T>(string name) where T : MonoBehaviour
    {
        // The prefab is named after T, such as "OtherRewardGridCtr", and what is returned is the T
        // component on that prefab.
        return Ui.Prefab(typeof(T).Name, go =>
        {
            Transform t = go.transform;
            T c = Placeholders(t.gameObject.AddComponent<T>()).Set(name, Ui.Label("RewardName", t)).Set("m_Number", Ui.Label("RewardCount", t))
                .Set("m_Picture", Ui.Add<Image>("RewardPicture", t)).Set("m_Icon", Ui.Add<Image>("RewardIcon", t));
            // Only MailOtherPrizeCtr gets the extra PrizeStars label as m_PrizeLv;
            // OtherRewardGridCtr does not.
            if (c is MailOtherPrizeCtr) c.Set("m_PrizeLv", Ui.Label("PrizeStars", t));
        }).GetComponent<T>();
    }

    // A furniture reward (MailFurniturePrizeCtr, FurnitureRewardGridCtr): first is the field of its stars or count text.
    static T Furniture<T>(string first) where T : MonoBehaviour
    {
        return Ui.Prefab(typeof(T).Name, go =>
        {
            Transform t = go.transform;
            Button b = Ui.Btn("RewardFurniture", t);
            // first picks the label. "m_Number" gives RewardCount, and anything else gives
            // PrizeStars. So Furniture<FurnitureRewardGridCtr>("m_Number") gets a RewardCount
            // label, while Furniture<MailFurniturePrizeCtr>("m_PrizeLv") gets a PrizeStars one.
            // The whole-cell button calls the component's BtnOnClick.
            Ui.Wire(b, Placeholders(t.gameObject.AddComponent<T>()).Set(first, Ui.Label(first == "m_Number" ? "RewardCount" : "PrizeStars", t))
                .Set("m_Icon", Ui.Add<RawImage>("FurniturePicture", t)).Set("m_Loading", Ui.Node("Loading", t)).Set("m_Brand", Ui.Label("Brand", t))
                .Set("m_NameText", Ui.Label("FurnitureName", t)).Set("m_MoneyIcon", Ui.Add<Image>("PriceIcon", t)).Set("m_Money", Ui.Label("Price", t)), "BtnOnClick");
        }).GetComponent<T>();
    }

    // One day of the check-in list (CheckinsRect).
    static GameObject CheckInDay
    {
        get
        {
            return Ui.Prefab("CheckInDay", go =>
            {
                Transform t = go.transform;
                // Placeholders runs before the direct field assignments below, which then set the
                // named parts.
                CheckinsRect d = Placeholders(t.gameObject.AddComponent<CheckinsRect>());
                // Four reward groups. Diamonds, cash and keys each have a count and a name label,
                // while the furniture group has a name, a price label and a picture.
                Transform dia = Ui.Node("DiamondReward", t).transform, cash = Ui.Node("CashReward", t).transform, keys = Ui.Node("KeyReward", t).transform;
                Transform item = Ui.Node("FurnitureReward", t).transform;
                d.diamondsObj = dia.gameObject; d.diamondsValue = Ui.Label("DiamondCount", dia); d.diamondsName = Ui.Label("DiamondName", dia);
                d.cashObj = cash.gameObject; d.cashValue = Ui.Label("CashCount", cash); d.cashName = Ui.Label("CashName", cash);
                d.keysObj = keys.gameObject; d.keysValue = Ui.Label("KeyCount", keys); d.keysName = Ui.Label("KeyName", keys);
                d.itemObj = item.gameObject; d.itemsName = Ui.Label("FurnitureName", item); d.itemValue = Ui.Label("FurniturePrice", item);
                d.itempicture = Ui.Add<RawImage>("FurniturePicture", item);
                // Claimed, Missed, the Claim button and Not yet are separate objects on every day.
                // The Claim button calls the day's SignInButton method.
                d.received = Ui.Label("Claimed", t, "Claimed").gameObject;
                d.missed = Ui.Label("Missed", t, "Missed").gameObject;
                d.signIn = Ui.Wire(Ui.Btn("ClaimCheckIn", t, "Claim"), d, "SignInButton").gameObject;
                d.notYetSignIn = Ui.Label("NotYet", t, "Not yet").gameObject;
                d.dateText = Ui.Label("Date", t);
                d.countDownGroup = Ui.Node("Countdown", t);
            });
        }
    }
}
