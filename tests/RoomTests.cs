// The room editor and finishing a mission, through the scenes: Alice (tutorial done) enters mission 1001's room as the mission
// info's button does ("Place a sofa and something white."; slots 101 sofa and 102 table required, 201 lamp/plant and 202 rug optional).
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests
{
    /// <summary>
    /// Unlike the seed in the missions tests, `before` gets the whole GameRun, so a test can change
    /// the clock or the served files. The run then logs in and enters mission 1001's room.
    /// </summary>
    static GameRun Alice(System.Action<GameRun> before = null)
    {
        var run = new GameRun();
        before?.Invoke(run);
        run.LoginAs(100001, "alice-pass");
        run.EnterRoom(1001);
        return run;
    }
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    [Fact]
    public void EnteringARoomShowsItsSlotsAndRendersOnDemand()
    {
        using var run = Alice();
        string s = run.Screen();
        // All four slots (101, 102, 201, 202) show a bubble that can be tapped.
        Assert.Equal(4, Count(s, "Bubble(Clone) [click]"));
        Assert.Contains("MissionInfo: \"Place a sofa and something white.\"", s);
        Assert.Contains("ProgressText: \"0/2\"", s);
        // The map tab is not shown while the room is open.
        Assert.DoesNotContain("MapTab", s);
        // The room's asset was fetched and answered with status 200.
        Assert.Contains(run.Requests, r => r.StartsWith("GET /res/house/r01-0001 200"));
        Camera cam = run.House.m_camera;
        // The camera stays disabled, yet it has rendered at least once. Its target texture is the
        // same object the house view image shows, so the room is drawn only when asked.
        Assert.False(cam.enabled);
        Assert.True(cam.RenderCount > 0);
        Assert.Same(cam.targetTexture, run.House.m_HouseViewImage.texture);
    }

    [Fact]
    public void AFailedRoomLoadGivesInputBackAndLeavesTheRoomClosed()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass");
        // Removing the served room file makes the room download fail.
        File.Delete(Path.Combine(run.Www, "res/house/r01-0001"));
        run.Main.EnterMission(1001);
        // Waits for the game to log its room-download message.
        Assert.True(run.Until(() => run.Logged("房间下载失败")));
        Assert.False(run.House.gameObject.activeSelf);
        // Tapping the map tab only succeeds if input was given back after the failure.
        Assert.True(run.Tap("MapTab"));
    }

    [Fact]
    public void ASlotListsOwnedAndShopPiecesByTagAndATileBuysWhatIsPlaced()
    {
        using var run = Alice();
        // Tapping slot 101's bubble opens its list of pieces.
        Assert.True(run.TapBubble(101));
        string s = run.Screen();
        Assert.Contains("TagName: \"Sofa\"", s);
        Assert.Contains("Name: \"Grey Sofa\"", s);
        Assert.Contains("Name: \"Brown Sofa\"", s);
        Assert.DoesNotContain("Velvet", s); // a prize piece is never sold
        Assert.True(run.Tap("TagList"));
        Assert.True(run.Tap("BrandTags"));
        // Picks the brand tag whose id is 101. Only the grey sofa passes this filter.
        Assert.True(run.Tap<TagRightButton>("TagChoice(Clone)", b => b.m_Id == 101));
        s = run.Screen();
        Assert.Contains("Grey Sofa", s);
        Assert.DoesNotContain("Brown Sofa", s);
        Assert.True(run.Tap("ClearTags"));
        // Places the shop piece 2006 in slot 101 without buying it, so its tile shows "To buy".
        run.Place(101, "Shop", 2006);
        Assert.Contains("PurchaseLabelText: \"To buy\"", run.Screen());
        // Taps the buy button on the tile whose id is 2006.
        Assert.True(run.Tap<Button>("BuyTileButton", b => b.GetComponentInParent<FurnitureGrid>().m_id == 2006));
        // After the purchase the piece is owned once on both the client and the server, 110
        // diamonds are left, and the "To buy" label is gone.
        Assert.True(run.Until(() => PlayerData.Instance.GetInventory(2006).itemCount == 1));
        Assert.Equal(110, PlayerData.Instance.Diamond);
        Assert.Contains(run.Server.State.Player(100001).items, i => i.itemId == 2006);
        Assert.DoesNotContain("To buy", run.Screen());
    }

    [Fact]
    public void APlacedPieceLoadsOnceAndTappingItAgainRemovesIt()
    {
        using var run = Alice();
        run.Place(101, "Owned", 2001);
        string s = run.Screen();
        // The filled slot's bubble is hidden, which leaves three.
        Assert.Equal(3, Count(s, "Bubble(Clone) [click]"));
        Assert.Contains("ProgressText: \"1/2\"", s);
        // Once the one owned grey sofa is placed, its tile's count reads 0.
        Assert.Contains("Count: \"0\"", s);
        // The downloaded piece is stored under FurnitureCache.
        Assert.True(File.Exists(Path.Combine(run.Data, "FurnitureCache/sofa_grey")));
        Assert.True(run.TapTile("Owned", 2001));
        // The result is not asserted; this only waits for the bubble to come back.
        run.Until(() => run.Bubble(101).activeSelf, 2);
        Assert.Contains("ProgressText: \"0/2\"", run.Screen());
        run.Place(101, "Owned", 2001);
        // The second placement takes the piece from the cache, so only one download request is
        // made.
        Assert.Single(run.Requests, r => r.Contains("/res/furniture/sofa_grey"));
    }

    [Fact]
    public void AFailedDownloadLetsThePieceQueuedBehindItLoad()
    {
        using var run = Alice();
        // The sofa's file is removed so that its download fails.
        File.Delete(Path.Combine(run.Www, "res/furniture/sofa_grey"));
        // the sofa's download starts; the table, picked on the next slot before it ends, waits behind it
        Assert.True(run.TapWhenInputOn(() => GameRun.TapFirst<HouseViewBubble>("Bubble(Clone)", b => b.m_index == 101) && GameRun.TapFirst<FurnitureGrid>("OwnedTile", g => g.m_id == 2001)
            && GameRun.TapFirst<HouseViewBubble>("Bubble(Clone)", b => b.m_index == 102) && GameRun.TapFirst<FurnitureGrid>("OwnedTile", g => g.m_id == 2002)));
        // The table still loads and fills slot 102 after the sofa's download failed.
        Assert.True(run.Until(() => !run.Bubble(102).activeSelf));
        // Slot 101 stays empty because the sofa never arrived.
        Assert.True(run.Bubble(101).activeSelf);
        Assert.Single(run.Requests, r => r.Contains("/res/furniture/table_oak"));
    }

    [Fact]
    public void APieceWiderThanItsSlotIsNeitherSoldNorPlacedThere()
    {
        using var run = Alice();
        // Narrows slot 101 to a width of 1.5.
        Object.FindObjectsOfType<FurnitureSlot>().First(f => f.m_index == 101).m_width = 1.5f;
        Assert.True(run.TapBubble(101));
        // The brown sofa is too wide for the narrowed slot and is not offered.
        Assert.DoesNotContain("Brown Sofa", run.Screen());
        Assert.True(run.TapTile("Owned", 2001));
        // The wait is allowed to time out: the bubble never hides, and no piece becomes current.
        run.Until(() => !run.Bubble(101).activeSelf, 2);
        Assert.True(run.Bubble(101).activeSelf);
        Assert.Equal(0, run.House.CurrentFurnitureId);
    }

    [Fact]
    public void ConditionsCountMatchingPiecesAndTheDetailJumpsToAConditionsSlot()
    {
        using var run = Alice();
        run.Place(101, "Owned", 2001);
        run.Place(102, "Owned", 2002); // an oak table is not white
        Assert.Contains("ProgressText: \"1/2\"", run.Screen());
        // The finish button appears only when every condition is met.
        Assert.DoesNotContain("FinishButton", run.Screen());
        Assert.True(run.Tap("MissionProgress"));
        string s = run.Screen();
        Assert.Contains("StateText: \"Conditions not met\"", s);
        Assert.Contains("DetailButtonText: \"Keep Designing\"", s);
        // The first condition's detail selects slot 102 and opens its list filtered by the "White"
        // tag.
        Assert.True(run.Tap("DetailCondition1"));
        Assert.Equal(102, run.House.CurrentSlot);
        Assert.Contains("TagName: \"White\"", run.Screen());
        // The white table from the shop meets the second condition.
        run.Place(102, "Shop", 2007);
        Assert.Contains("ProgressText: \"2/2\"", run.Screen());
        Assert.True(run.Tap("FinishButton"));
        s = run.Screen();
        // The white table was placed from the shop without buying it, so finishing is held back.
        Assert.Contains("StateText: \"Required items not bought\"", s);
        Assert.Contains("DetailButtonText: \"Finish\"", s);
    }

    [Fact]
    public void TheTimerShowsInTheLastMinutesAndEndsTheMissionAtZero()
    {
        // mission 1001 ends 2026-12-03 00:00, 38 hours after the server's start
        using var run = Alice(r => r.Server.ClockOffsetMs = (38 * 3600 - 25) * 1000L);
        Assert.Matches("CountDownText: \"00:[0-2][0-9]\"", run.Screen());
        // The end notice with its button must appear within the given wait.
        Assert.True(run.Until(() => run.Screen().Contains("EnterBtn"), 45));
        Assert.True(run.Tap("EnterBtn"));
        // Its button closes the room.
        Assert.True(run.Until(() => !run.House.gameObject.activeSelf));
    }

    [Fact]
    public void LeavingSavesTheDesignAndEnteringAgainRestoresIt()
    {
        using var run = Alice();
        run.Place(101, "Owned", 2001);
        Assert.True(run.Tap("BackButton"));
        // The save key joins the mission id and the user id as text: 1001 followed by 100001 gives
        // "1001100001".
        Assert.Contains("\"m_missionAndUserId\":\"1001100001\",\"m_slot\":[{\"m_index\":101,\"m_furnitureId\":2001}]", File.ReadAllText(Path.Combine(run.Data, "DesignStateSave")));
        run.EnterRoom(1001);
        // Entering again puts the saved sofa back, which hides slot 101's bubble.
        Assert.True(run.Until(() => !run.Bubble(101).activeSelf));
        Assert.Contains("ProgressText: \"1/2\"", run.Screen());
    }

    [Fact]
    public void OnAReturningDeviceTheSavedDesignComesBackFromTheFurnitureCacheAndLaterPicksLoad()
    {
        string data;
        // The first run's data folder is kept and reused below.
        using (var run = new GameRun()) // a fresh device: the pieces download into FurnitureCache/
        {
            data = run.Data;
            run.LoginAs(100001, "alice-pass");
            run.EnterRoom(1002); // "Two modern pieces and a rug."
            run.Place(101, "Owned", 2001); // modern
            run.Place(102, "Owned", 2002);
            Assert.True(run.Tap("BackButton"));
        }
        // A second run on the same data folder acts as the same device coming back.
        using (var run = new GameRun(data: data))
        {
            run.LoginAs(100001, "alice-pass");
            run.EnterRoom(1002);
            Assert.True(run.Until(() => !run.Bubble(101).activeSelf && !run.Bubble(102).activeSelf));
            // No furniture is downloaded because both saved pieces come from the cache.
            Assert.DoesNotContain(run.Requests, r => r.Contains("/res/furniture/"));
            // This counter reads (1/2) from the restored pieces alone.
            Assert.Contains("Count: \"(1/2)\"", run.Screen());
            run.Place(202, "Shop", 2005); // a modern rug
            Assert.Contains("ProgressText: \"2/2\"", run.Screen());
            Assert.True(run.TapTile("Shop", 2005)); // tapped again: removed
            Assert.True(run.Until(() => run.Bubble(202).activeSelf));
            Assert.Contains("ProgressText: \"0/2\"", run.Screen());
        }
    }

    [Fact]
    public void FinishingBuysTheMissingPiecesSubmitsTheDesignAndPaysTheReward()
    {
        using var run = Alice();
        run.Place(101, "Owned", 2001);
        run.Place(102, "Owned", 2002);
        run.Place(201, "Shop", 2003); // white lamp, 20 diamonds
        run.Place(202, "Shop", 2005); // rug, 150 cash
        Assert.True(run.Tap("FinishButton"));
        // The two optional shop pieces are still unbought.
        Assert.Contains("StateText: \"Optional items not bought\"", run.Screen());
        Assert.True(run.Tap("DetailButton"));
        string s = run.Screen();
        Assert.Contains("NoneRequired", s);
        // The rug's 150 cash and the lamp's 20 diamonds are the only amounts to pay, since no
        // required piece needs buying.
        Assert.Contains("AllCashTotal: \"150\"", s);
        Assert.Contains("AllDiamondsTotal: \"20\"", s);
        // Buys only the lamp, whose tile id is 2003.
        Assert.True(run.Tap<Button>("BuyItemButton", b => b.GetComponentInParent<UnPurchasedItemsGrid>().m_id == 2003));
        // Paying 20 diamonds for the lamp leaves 130.
        Assert.True(run.Until(() => PlayerData.Instance.Diamond == 130));
        // Buy All then buys the rest and submits the design.
        Assert.True(run.Tap("BuyAllButton"));
        Assert.True(run.Until(() => PlayerData.Instance.GetMissIdAll().Contains(1001)));
        // The player now holds 7850 cash.
        Assert.Equal(7850, PlayerData.Instance.Money);
        Assert.Contains(run.Requests, r => r.StartsWith("POST /upload/design 200 design/100001"));
        var design = run.Server.State.designs.Last();
        Assert.Equal((100001, 1001), (design.userId, design.missionId));
        // 800 for the required pieces plus 170 for the optional ones gives a worth of 970.
        Assert.Equal(970, design.worth);
        // 100 × (60 + 8 + 1.7) = 6970. The range allows for a loss of one in floating-point
        // rounding.
        Assert.InRange(design.star, 6969, 6970); // 100 * (60 + 0.01 * 800 required + 0.01 * 170 optional)
        Assert.Equal(new[] { 2001, 2002, 2003, 2005 }, design.items.Select(i => i.itemId).OrderBy(i => i));
        Assert.Contains("Worth: \"+970\"", run.Screen());
        // Declining the offer with the left button goes on to the publish step.
        Assert.True(run.Tap("ShareButton")); // no Facebook sign-in: offers to bind one
        Assert.True(run.Until(() => run.Screen().Contains("RightBtn")));
        Assert.True(run.Tap("LeftBtn"));
        Assert.True(run.Tap("PublishButton"));
        // Publishing adds 200 cash (7850 → 8050) and raises diamonds to 135. The server records
        // the same values, along with 10 keys.
        Assert.True(run.Until(() => PlayerData.Instance.Money == 8050));
        Assert.Equal(135, PlayerData.Instance.Diamond);
        var alice = run.Server.State.Player(100001);
        Assert.Equal((8050, 135, 10), (alice.cash, alice.diamond, alice.power));
    }

    [Fact]
    public void AFailedPictureUploadIsOfferedAgainAndThePictureIsNamedWithTheDateAndThe24HourTime()
    {
        // 22:00 on 2026-12-01 at the server; Alice owns a white table, so nothing needs buying
        using var run = Alice(r =>
        {
            // A 12-hour offset moves the server from 10:00 to 22:00.
            r.Server.ClockOffsetMs = 12 * 3600 * 1000L;
            // The player already owns the white table, so no piece needs buying.
            r.Server.State.Player(100001).items.Add(new GameServerStub.Stock { itemId = 2007, itemCount = 1 });
        });
        run.Place(101, "Owned", 2001);
        run.Place(102, "Owned", 2007);
        // `Missing` makes the design upload fail until it is removed again.
        run.Server.Missing.Add("/upload/design");
        Assert.True(run.Tap("FinishButton"));
        Assert.True(run.Tap("DetailButton"));
        Assert.True(run.Until(() => run.Screen().Contains("The design picture could not be uploaded.")));
        run.Server.Missing.Remove("/upload/design");
        Assert.True(run.Tap("EnterBtn")); // retry
        Assert.True(run.Until(() => PlayerData.Instance.GetMissIdAll().Contains(1001)));
        Assert.Contains("PublishButton", run.Screen());
        // The picture name is the user id followed by month, day and hour: the hour is 22, not 10,
        // so it is written in the 24-hour form.
        Assert.Contains(run.Requests, r => r.StartsWith("POST /upload/design 200 design/100001120122_"));
        Assert.StartsWith("100001120122_", run.Server.State.designs.Last().path);
    }

    [Fact]
    public void BuyAllNeedsTheMoneyForEverything()
    {
        // 100 cash is less than the rug's 150.
        using var run = Alice(r => r.Server.State.Player(100001).cash = 100);
        run.Place(101, "Owned", 2001);
        run.Place(102, "Owned", 2002);
        run.Place(202, "Shop", 2005); // 150 cash
        Assert.True(run.Tap("FinishButton"));
        Assert.True(run.Tap("DetailButton"));
        Assert.True(run.Tap("BuyAllButton"));
        // A dialog appears, and no `buy_some` request is sent.
        Assert.Contains("RightBtn", run.Screen());
        Assert.DoesNotContain(run.Requests, r => r.Contains("buy_some"));
    }

    [Fact]
    public void ANewPlayerFurnishesTheTutorialRoomAtTheFirstStartGetsItsRewardAndGuide2LeadsToTodaysDailyMission()
    {
        using var run = new GameRun();
        // Waits for the login scene to show its version text, then taps account login.
        Assert.True(run.Until(() => run.Scene == "Login" && run.Screen().Contains("Version:") && run.Click("AccountLoginBtn")));
        Assert.True(run.Until(() => run.Click("RightBtn"))); // a guest: the room of mission 10000 opens by itself
        Assert.True(run.Until(() => run.Click("Guide1Step1")) && run.Until(() => run.Click("Guide1Step2")));
        Assert.True(run.Until(() => run.Screen().Contains("MissionName: \"Welcome Home\"") && run.Click("CloseDetail")));
        // The tutorial room opens without downloading a room asset.
        Assert.DoesNotContain(run.Requests, r => r.Contains("/res/house/"));
        run.Place(101, "Owned", 2001);
        run.Place(102, "Owned", 2002);
        Assert.True(run.Until(() => run.Click("FinishButton")) && run.Until(() => run.Click("DetailButton")));
        Assert.True(run.Until(() => run.Screen().Contains("Guide2Step1"))); // guide 2 once the design is in
        Assert.True(run.Until(() => run.Click("PublishButton")));
        Assert.True(run.Until(() => run.Screen().Contains("RewardCash")));
        // The reward leaves 1500 cash and 60 diamonds on both the client and the server, with 12
        // keys on the server.
        Assert.Equal((1500, 60), (PlayerData.Instance.Money, PlayerData.Instance.Diamond));
        var guest = run.Server.State.players.Last();
        Assert.Equal((1500, 60, 12), (guest.cash, guest.diamond, guest.power));
        // The guest's finished missions include the tutorial mission 10000.
        Assert.Contains(guest.missId, m => m == 10000);
        Assert.True(run.Tap("DailyMissionButton")); // the finger on today's daily mission opens its info
        Assert.True(run.Until(() => run.Screen().Contains("Site: \"Paris, France\"") && run.Screen().Contains("Guide2Step2")));
        Assert.True(run.Tap("Guide2Step2")); // the last step's closing enters its room
        // The room that opens belongs to mission 1001 and has fully scaled up with its bubbles
        // shown.
        Assert.True(run.Until(() => run.House.missionId == 1001 && run.House.transform.localScale == Vector3.one && run.Screen().Contains("Bubble(Clone)")));
        // Guide 2 stores 2.5 in the "step2" preference.
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("step2"));
    }
}
