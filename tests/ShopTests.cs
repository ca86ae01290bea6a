// Shop: the store tabs, the filter, furniture info and buying, and the pay popup, run through the MainGameUI scene as
// Alice (seed: 8,000 cash, 150 diamonds; tables: Furniture, ShopRecharge, ShopConvert) against the server stand-in.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts through Start and reads both the client's PlayerData and the server's Player
/// record, checking that the two agree after a purchase.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// The balances are written into the server's record before login, so the client loads them.
    /// The gift popup that opens after login is closed so taps reach the main screen, and the
    /// caller must dispose the returned run.
    /// </summary>
    static GameRun Start(int cash = 8000, int diamond = 150)
    {
        var run = new GameRun();
        var alice = run.Server.State.Player(100001);
        (alice.cash, alice.diamond) = (cash, diamond);
        run.LoginAs(100001, "alice-pass");
        Assert.True(run.Tap("CloseGift"));
        return run;
    }

    /// <summary>
    /// AllObjects also returns inactive objects, so only active ones are kept. A prefix such as
    /// "DatePanel(" matches every clone of a prefab.
    /// </summary>
    static GameObject[] Shown(string prefix) { return Engine.AllObjects().Where(o => o.name.StartsWith(prefix) && o.activeInHierarchy).ToArray(); }
    /// <summary>
    /// First throws if no child Text has that name, which fails the test at that point.
    /// </summary>
    static string Text(GameObject g, string name) { return g.GetComponentsInChildren<Text>().First(t => t.name == name).text; }
    /// <summary>
    /// Names reads the "Name" label of every shown cell, in the order AllObjects returns them.
    /// </summary>
    static string[] Names(string cell) { return Shown(cell).Select(c => Text(c, "Name")).ToArray(); }
    static bool Active(string name) { return Engine.AllObjects().Any(o => o.name == name && o.activeInHierarchy); }
    /// <summary>
    /// The trailing space after the path keeps one request path from matching a longer one. For
    /// example, "/buy " never matches a "/buy_some " request.
    /// </summary>
    static int Sent(GameRun run, string face) { return run.Requests.Count(r => r.Contains("/" + face + " ")); }
    /// <summary>
    /// Receipt builds the receipt JSON that PayNextPurchaseForTest hands to the next purchase, with
    /// the given transaction id.
    /// </summary>
    static string Receipt(string id) { return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + id + "\"}"; }

    [Fact]
    public void StoreTabs_NewArrivalsByDateWithHotItemsInWholeRows_BrandAndTypeOpenTheirFurniture()
    {
        using var run = Start();
        Assert.True(run.Tap("StoreTab"));
        // newest date first; a group's hot items (activated earlier) follow its own; each group padded to rows of 4
        GameObject[] panels = Shown("DatePanel(");
        // There are four date panels, newest date first.
        Assert.Equal(new[] { "NOV 28,2026", "NOV 25,2026", "NOV 20,2026", "OCT 15,2026" }, panels.Select(p => Text(p, "DateText")));
        // Every panel has exactly four grid cells, because each group is padded out to whole rows
        // of 4.
        Assert.All(panels, p => Assert.Equal(4, p.GetComponentsInChildren<NewArrivalsGridCtr>().Length));
        Assert.Equal(new[] { "Grey Sofa", "Oak Coffee Table", "White Floor Lamp", "Desk Lamp" }, panels[0].GetComponentsInChildren<NewArrivalsGridCtr>().Select(c => Text(c.gameObject, "Name")));
        // The second panel's two non-interactable buttons are its padding cells.
        Assert.Equal(2, panels[1].GetComponentsInChildren<Button>().Count(b => !b.interactable));
        // The fourth cell of the newest group carries the HOT label, because hot items follow the
        // group's own.
        Assert.Contains("HOT", panels[0].GetComponentsInChildren<NewArrivalsGridCtr>()[3].GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.DoesNotContain("Velvet Armchair", run.Screen()); // a prize item is never sold

        Assert.True(run.Tap("BrandsTab"));
        Assert.Equal(3, Shown("BrandButton").Length);
        Assert.True(run.Tap("BrandInfoButton"));
        Assert.Contains("BrandTitle: \"Nordic Home\"", run.Screen());
        Assert.Contains("BrandBrief: \"Clean lines and soft fabrics from the north.\"", run.Screen());
        Assert.True(run.Tap("BrandWebsiteButton"));
        Assert.Contains("https://www.example.com/brand/101", Application.OpenedUrls);
        Assert.True(run.Tap("BrandShopButton"));
        // The brand's shop button lists only that brand's furniture, in the order of the filter
        // cells.
        Assert.Equal(new[] { "Grey Sofa", "White Floor Lamp", "White Table" }, Names("FilterCell"));

        Assert.True(run.Tap("StoreTab"));
        Assert.True(run.Tap("TypesTab"));
        Assert.Equal(new[] { "Sofa", "Table", "Lamp", "Plant", "Rug" }, Shown("TypeName").Select(t => t.GetComponent<Text>().text));
        Assert.True(run.Tap("TypeButton"));
        // The type button opens the filter with just the furniture of that type.
        Assert.Equal(new[] { "Grey Sofa", "Brown Sofa" }, Names("FilterCell"));
        Assert.True(run.Tap("BackButton"));
        Assert.True(run.Tap("NewArrivalsTab"));
        Assert.True(run.Tap("StoreTab"));
        Assert.True(run.Until(() => Shown("DatePanel(").Length == 4)); // built again, not twice
    }

    [Fact]
    public void Filter_EveryChosenColourAndExactlyOneBrand_RemovingTheFirstChipGoesBack()
    {
        using var run = Start();
        Assert.True(run.Tap("StoreTab"));
        Assert.True(run.Tap("BrandsTab"));
        Assert.True(run.Tap("BrandButton"));
        Assert.True(run.Tap("TagBar"));
        // A brand chip is already set, so the brand tag group is hidden.
        Assert.False(Active("BrandTags")); // opened for a brand: no second brand
        Assert.True(run.Tap("ColourTags"));
        // ClickWith clicks the object with that name whose texts include the given text.
        Assert.True(run.ClickWith("TagChoice(Clone)", "White"));
        Assert.Equal(new[] { "White Floor Lamp", "White Table" }, Names("FilterCell"));
        // Colour tags combine: an item must match every chosen colour. Choosing white and grey
        // therefore leaves no cells, and NotFound shows instead.
        Assert.True(run.ClickWith("TagChoice(Clone)", "Grey")); // white and grey: none has both
        Assert.Empty(Names("FilterCell"));
        Assert.True(Active("NotFound"));
        Assert.True(run.ClickWith("RemoveChipButton", "Grey"));
        Assert.Equal(2, Names("FilterCell").Length);
        // Each chosen tag has an active "Chosen" marker. Its parent holds the choice's name.
        Assert.Equal(new[] { "White" }, Shown("Chosen").Select(c => Text(c.transform.parent.gameObject, "TagChoiceName")));
        Assert.False(Active("NotFound"));
        Assert.True(run.Tap("RemoveChipButton")); // the brand chip the screen opened with
        // Removing the chip the screen opened with closes the filter and returns to the brand
        // list.
        Assert.False(Active("FilterPanel"));
        Assert.True(Active("Brands"));

        Assert.True(run.Tap("TypesTab"));
        Assert.True(run.Tap("TypeButton"));
        Assert.True(Active("TagSelector")); // left open
        Assert.False(Active("TypeTags")); // opened for a type: no second type
        Assert.True(run.Tap("BrandTags"));
        Assert.True(run.ClickWith("TagChoice(Clone)", "Nordic Home"));
        Assert.Equal(new[] { "Grey Sofa" }, Names("FilterCell"));
        // Each item has one brand, so two chosen brands match nothing.
        Assert.True(run.ClickWith("TagChoice(Clone)", "Oak and Co")); // two brands match nothing
        Assert.Empty(Names("FilterCell"));
        Assert.True(run.Tap("ClearTagsButton")); // keeps the type chip
        Assert.Equal(new[] { "Grey Sofa", "Brown Sofa" }, Names("FilterCell"));
    }

    [Fact]
    public void FurnitureInfo_BuyWithCash_AppliesTheServersCostAndShowsOwned()
    {
        using var run = Start();
        Assert.True(run.Tap("StoreTab"));
        Assert.True(run.Tap("BrandsTab"));
        Assert.True(run.Tap("BrandButton"));
        Assert.True(run.ClickWith("FilterItemButton", "White Table"));
        string info = run.Screen();
        Assert.Contains("InfoName: \"White Table\"", info);
        Assert.Contains("InfoPrice: \"400\"", info);
        Assert.Contains("InfoBrandName: \"Nordic Home\"", info);
        Assert.True(run.Tap("BuyButton"));
        // The purchase confirm is clicked from inside Until, so it fires once the confirm button
        // is on screen.
        Assert.True(run.Until(() => run.Click("PurchaseButton")));
        Assert.True(run.Until(() => Active("OwnedText")));
        // 8,000 cash minus the table's 400 is 7,600, and the diamonds stay at 150.
        Assert.Equal((7600, 150), (PlayerData.Instance.Money, PlayerData.Instance.Diamond));
        var alice = run.Server.State.Player(100001);
        // The server shows the same balances and one of item 2007.
        Assert.Equal((7600, 150, 1), (alice.cash, alice.diamond, alice.items.Single(s => s.itemId == 2007).itemCount));
        // After the purchase, the buy button returns and the info panel's owned count reads 1.
        Assert.True(run.Until(() => Active("BuyButton") && Text(GameObject.Find("FurnitureInfo"), "CountText") == "1"));
        // The last filter cell is the bought table, and its count updates too.
        Assert.Equal("1", Text(Shown("FilterCell").Last(), "CountText"));
        Assert.Contains("Money: \"7,600\"", run.Screen());
        Assert.True(run.Tap("WebsiteButton"));
        Assert.Contains("https://www.example.com/brand/101", Application.OpenedUrls);
        Assert.True(run.Tap("BrandIntroButton")); // the info closes for the brand's page
        Assert.False(Active("FurnitureInfo"));
        Assert.Contains("BrandTitle: \"Nordic Home\"", run.Screen());
    }

    [Fact]
    public void NotEnoughCashOrDiamonds_OpensThePayPopupAtThatTab_AndNothingIsSent()
    {
        // 100 cash and 5 diamonds are too little for either item tried below.
        using var run = Start(cash: 100, diamond: 5);
        Assert.True(run.Tap("StoreTab"));
        Assert.True(run.ClickWith("ArrivalButton", "Grey Sofa")); // 500 cash
        Assert.True(run.Tap("BuyButton"));
        Assert.True(run.Until(() => run.Click("PurchaseButton")));
        // The sofa costs 500 cash, more than the 100 held, so the client asks before anything is
        // sent.
        Assert.Contains("Not enough cash or diamonds. Go to the shop?", run.Screen());
        Assert.True(run.Tap("RightBtn"));
        // The pay popup opens on the cash tab, not the card tab.
        Assert.True(run.Until(() => Active("CashBar") && !Active("CardBar")));
        Assert.True(run.Tap("ClosePayButton"));
        Assert.True(run.Tap("CloseInfoButton"));

        Assert.True(run.ClickWith("ArrivalButton", "White Floor Lamp")); // 20 diamonds
        Assert.True(run.Tap("BuyButton"));
        Assert.True(run.Until(() => run.Click("PurchaseButton")));
        Assert.True(run.Tap("RightBtn"));
        // The lamp's 20 diamonds exceed the 5 held, so the popup opens on the diamonds tab.
        Assert.True(run.Until(() => Active("DiamondsBar") && !Active("CardBar")));

        Assert.True(run.Tap("ClosePayButton"));
        Assert.True(run.Tap("PayButton"));
        // The plain pay button opens the popup on the card tab.
        Assert.True(run.Until(() => Active("CardBar")));
        // The conversion needs 10 diamonds and only 5 are held. The client offers more diamonds,
        // and Enter switches to the diamonds tab.
        Assert.True(run.Tap("ConvertButton")); // 1,000 cash for 10 diamonds
        Assert.True(run.Tap("RightBtn"));
        Assert.Contains("Not enough diamonds. Get more diamonds?", run.Screen());
        Assert.True(run.Tap("EnterBtn"));
        Assert.True(run.Until(() => Active("DiamondsBar") && !Active("CardBar")));
        // No buy_some request goes out, and both balances keep their starting values.
        Assert.Equal(0, Sent(run, "buy_some"));
        Assert.Equal((100, 5), (PlayerData.Instance.Money, PlayerData.Instance.Diamond));
    }

    [Fact]
    public void PayPopup_DiamondPackIsRefusedUnpaid_CashForDiamondsIsGranted()
    {
        using var run = Start();
        Assert.True(run.Tap("PayButton"));
        Assert.Contains("PackDiamonds: \"66\"", run.Screen()); // 60 and the first-buy bonus
        Assert.True(run.Tap("BuyPackButton"));
        // No receipt was queued, so the store reports a failed purchase.
        Assert.True(run.Until(() => run.Logged("OnPurchaseFailed")));
        // A failed purchase never reaches the server's order check, and the diamonds stay at 150.
        Assert.Equal(0, Sent(run, "order_check"));
        Assert.Equal(150, PlayerData.Instance.Diamond);

        Assert.True(run.Tap("ConvertButton"));
        Assert.True(run.Tap("RightBtn"));
        // 10 diamonds become 1,000 cash: 8,000 plus 1,000 is 9,000, and 150 minus 10 is 140. The
        // server records match.
        Assert.True(run.Until(() => PlayerData.Instance.Money == 9000));
        Assert.Equal(140, PlayerData.Instance.Diamond);
        var alice = run.Server.State.Player(100001);
        Assert.Equal((9000, 140), (alice.cash, alice.diamond));
    }

    [Fact]
    public void OrderCheck_CreditsAReceiptOnce_RefusesAForgedOne_AndKeepsAnUnverifiedOrderForTheNextStart()
    {
        string data;
        using (var run = Start())
        {
            Assert.True(run.Tap("PayButton"));
            UnityPurchasing.PayNextPurchaseForTest(Receipt("t1")); // state 1: 60 and the first-buy 6
            Assert.True(run.Tap("BuyPackButton"));
            // The first pack credits 150 plus 66, which is 216.
            Assert.True(run.Until(() => PlayerData.Instance.Diamond == 216));
            Assert.True(run.Until(() => run.Screen().Contains("PackDiamonds: \"60\""))); // bonus gone
            UnityPurchasing.PayNextPurchaseForTest(Receipt("t1")); // state 5: already credited
            Assert.True(run.Tap("BuyPackButton"));
            UnityPurchasing.PayNextPurchaseForTest("forged"); // state 2
            // The second order check, for the repeated t1 receipt, must be sent before the forged
            // receipt's purchase is tapped. The forged receipt then causes a third check.
            Assert.True(run.Until(() => Sent(run, "order_check") == 2 && run.Click("BuyPackButton")));
            Assert.True(run.Until(() => Sent(run, "order_check") == 3));
            run.Until(() => false, 0.5f);
            // Neither the repeated nor the forged receipt adds diamonds on the client or on the
            // server.
            Assert.Equal(216, PlayerData.Instance.Diamond);
            Assert.Equal(216, run.Server.State.Player(100001).diamond);
            // The order key is stored only for an order the server could not verify. Neither the
            // repeated nor the forged receipt left one.
            Assert.False(PlayerPrefs.HasKey("Order100001"));

            run.Server.OrderChecksBusy = 3; // state 3: asked again twice, 5 s apart, then kept
            UnityPurchasing.PayNextPurchaseForTest(Receipt("t2"));
            Assert.True(run.Tap("BuyPackButton"));
            // The wait allows up to 30 seconds of game time, because the checks are spaced 5
            // seconds apart.
            Assert.True(run.Until(() => PlayerPrefs.HasKey("Order100001"), 30));
            // The unverified order is stored but not yet credited.
            Assert.Equal(216, PlayerData.Instance.Diamond);
            data = run.Data;
        }
        using (var run = new GameRun(data: data)) // the next start verifies it (a fresh server: 150 diamonds)
        {
            run.LoginAs(100001, "alice-pass");
            // Login verifies the stored t2 order. The fresh server starts at 150 and credits 66
            // again, giving 216, after which the key is removed and the server holds the order.
            Assert.True(run.Until(() => PlayerData.Instance.Diamond == 216));
            Assert.False(PlayerPrefs.HasKey("Order100001"));
            Assert.Contains(run.Server.State.orders, o => o.payInfo == "t2");
        }
    }
}
