// Mail, daily check-in, month card and gift popup, through the MainGameUI scene against the server stand-in.
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

public class MailTests
{
    /// <summary>
    /// Milliseconds in a day: 24 × 3,600,000 = 86,400,000.
    /// </summary>
    const long Day = 86400000;

    /// <summary>
    /// The offset is set before LoginAs, so the log-in's systemTime already lies days away from
    /// SeedTime: days = -1 gives the day before, and 1 the day after.
    /// </summary>
    static GameRun Start(long userId, string pass, long days = 0)
    {
        var run = new GameRun();
        run.Server.ClockOffsetMs = days * Day;
        run.LoginAs(userId, pass);
        return run;
    }

    static void OpenMailBox(GameRun run)
    {
        // With &&, MailButton is tapped only if the ProfileTab tap succeeded, and the assert fails
        // if either tap does not.
        Assert.True(run.Tap("ProfileTab") && run.Tap("MailButton"));
        Assert.True(run.Until(() => run.Screen().Contains("MailItem")));
    }

    // a tap waits, as a person does, until input is on again (it is off while a request is out)

    static bool Shown(string name) { return GameObject.Find(name) is GameObject g && g.activeInHierarchy; }

    /// <summary>
    /// Player 100001 closes the start gift popup and reads the unread reward mail 2, which must
    /// raise money, stamina, item 2011 and diamonds on both sides and clear the red dot. The player
    /// then deletes that mail and opens the read compensation mail 1.
    /// </summary>
    [Fact]
    public void ReadingARewardMailAddsItsRewardAndAReadMailCanBeDeleted()
    {
        using var run = Start(100001, "alice-pass");
        Assert.True(run.Tap("CloseGift"));
        Assert.True(Shown("ProfileRedDot"));
        OpenMailBox(run);
        Assert.True(run.Tap("MailItem")); // the unread welcome gift comes first
        Assert.True(run.Until(() => run.Screen().Contains("RewardTitle: \"Welcome Gift\"") && run.Screen().Contains("Diamonds: \"250\"")));
        Assert.Equal((10000, 15, 1), (PlayerData.Instance.Money, PlayerData.Instance.Stamina, PlayerData.Instance.GetInventory(2011).itemCount));
        var alice = run.Server.State.Player(100001);
        // Mail 2's state becomes 2 once read, as the next test also expects of every read mail.
        Assert.Equal((250, 2), (alice.diamond, run.Server.State.mails.First(m => m.mailId == 2).state));
        Assert.False(Shown("ProfileRedDot"));

        Assert.True(run.Tap("BackButton") && run.Until(() => run.Screen().Contains("MailItem")));
        // The welcome gift's row is found by its text, to check that it no longer looks unread.
        var read = Object.FindObjectsOfType<MailCtr>().First(c => c.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "Welcome Gift"));
        Assert.False(read.transform.Find("MailItem/UnreadIcon").gameObject.activeSelf);
        Assert.False(read.transform.Find("MailItem/WhiteBackground").gameObject.activeSelf); // the unread background
        Assert.True(run.ClickIn("Welcome Gift", "DeleteMail"));
        // Six mails remain across all players once this one is gone, and mail 1 is the only one
        // left for 100001.
        Assert.True(run.Until(() => !run.Screen().Contains("Welcome Gift") && run.Server.State.mails.Count == 6));
        Assert.Equal(new long[] { 1 }, run.Server.State.mails.Where(m => m.userId == 100001).Select(m => m.mailId));

        // a read compensation mail opens its notice with the rewards it gave, and grants nothing again
        Assert.True(run.Tap("MailItem") && run.Until(() => run.Screen().Contains("NoticeTitle: \"Compensation\"")));
        string notice = run.Screen();
        Assert.Contains("RewardCount: \"500\"", notice);
        Assert.DoesNotContain("NewFunction", notice);
        // Diamonds stay at the 250 from the welcome gift: the compensation mail's 500 is shown but
        // not granted again.
        Assert.Equal(250, alice.diamond);
    }

    /// <summary>
    /// Player 100002 has five mails, but mail 4, a result mail, stays out of the list until its
    /// vote has ended. Each listed mail must open its own panel, and with the clock moved three
    /// days on, the list must show five rows.
    /// </summary>
    [Fact]
    public void EachMailTypeOpensItsPanelAndAResultMailWaitsForTheEndOfItsVote()
    {
        using var run = Start(100002, "bruno-pass");
        OpenMailBox(run);
        // mail 4 is the result of design 5, whose mission's vote ends on 3 December
        Assert.Equal(4, Object.FindObjectsOfType<MailCtr>().Length);
        var panels = new[]
        {
            ("New: sharing", "NoticeTitle: \"New: sharing\""), // a notice with a picture path: the new-function picture
            ("First Purchase Bonus", "RewardTitle: \"First Purchase Bonus\""), // type 4
            ("Special Gift", "RewardTitle: \"Special Gift\""), // type 5
            ("Design Results", "PlayerStars: \"3.80\""), // the result of design 2 (mission 1007), with its mission's top designs
        };
        foreach (var (row, panel) in panels)
        {
            // ClickIn taps MailItem inside the row showing that text. The panel text is
            // Assert.True's message, naming the row that failed.
            Assert.True(run.ClickIn(row, "MailItem") && run.Until(() => run.Screen().Contains(panel)), panel);
            Assert.True(run.Tap("BackButton") && run.Until(() => run.Screen().Contains("MailItem")));
        }
        // Every opened mail is now state 2, and mail 4, never listed, is still 0.
        Assert.True(run.Server.State.mails.Where(m => m.userId == 100002).All(m => m.state == (m.mailId == 4 ? 0 : 2)));

        // This offset replaces the earlier 0, putting the server three days past SeedTime.
        // Reopening the mailbox must then list mail 4 as well.
        run.Server.ClockOffsetMs = 3 * Day;
        Assert.True(run.Tap("BackButton") && run.Tap("MailButton"));
        Assert.True(run.Until(() => Object.FindObjectsOfType<MailCtr>().Length == 5));
    }

    /// <summary>
    /// Mail 8, added at setup, gives 800 exp, which takes 100001 from 1200 exp through levels 7 and
    /// 8, each popup crediting its prize. The next start on the same device must show the same
    /// totals.
    /// </summary>
    [Fact]
    public void ALevelUpFromAMailKeepsItsPrizesAtTheNextStart()
    {
        string data; List<Player> players;
        var mail = new Mail { mailId = 8, userId = 100001, type = 3, time = GameServer.SeedTime, reward = "{\"exp\":800}", text = "\"Thanks for playing.\":\"Experience\"", path = "9527" };
        using (var run = new GameRun(r => r.Server.State.mails.Add(mail)))
        {
            run.LoginAs(100001, "alice-pass"); // 1200 exp: level 6
            Assert.True(run.Tap("CloseGift"));
            OpenMailBox(run);
            Assert.True(run.Until(() => run.ClickIn("Experience", "MailItem"))); // 800 exp: levels 7 and 8, each popup credits its prize on the device
            // Money goes from 8,000 to 8,700 at level 7 and to 9,500 at level 8. The second popup
            // comes only after LevelUpOkButton.
            Assert.True(run.Until(() => run.Screen().Contains("LevelUpTitle: \"Level 7!\"") && PlayerData.Instance.Money == 8700));
            Assert.True(run.Tap("LevelUpOkButton"));
            Assert.True(run.Until(() => run.Screen().Contains("LevelUpTitle: \"Level 8!\"") && PlayerData.Instance.Money == 9500));
            Assert.Equal((225, 14, 5, 5), (PlayerData.Instance.Diamond, PlayerData.Instance.Stamina, PlayerData.Instance.GetInventory(2012).itemCount, PlayerData.Instance.GetInventory(2008).itemCount));
            (data, players) = (run.Data, run.Server.State.players);
        }
        // The server's players are replaced by the list the first run ended with, so this log-in
        // answers with whatever the first run's server held for 100001.
        using (var run = new GameRun(r => { r.Server.State.players.Clear(); r.Server.State.players.AddRange(players); }, data)) // the server kept its players
        {
            run.LoginAs(100001, "alice-pass");
            Assert.Contains("Money: \"9,500\"", run.Screen());
            // Exp is 1200 + 800 = 2000; money, diamonds and stamina must be as the second popup
            // left them.
            Assert.Equal((2000, 9500, 225, 14), (PlayerData.Instance.Exp, PlayerData.Instance.Money, PlayerData.Instance.Diamond, PlayerData.Instance.Stamina));
            Assert.Equal((5, 5), (PlayerData.Instance.GetInventory(2012).itemCount, PlayerData.Instance.GetInventory(2008).itemCount));
        }
    }

    /// <summary>
    /// days moves the clock away from SeedTime's day. The check-in must show at start, claim, and
    /// mark signs[day - 1] on server and client; the array is zero-based, so day 2 is index 1 and
    /// day 30 is index 29.
    /// </summary>
    [Theory]
    [InlineData(1, 2, "Keys: \"12/20\"")] // 2 December: an even month, NoticeSignDouble gives 2 keys on day 2
    [InlineData(-1, 30, "Diamonds: \"155\"")] // 30 November: an odd month, NoticeSign gives 5 diamonds on day 30
    public void TodaysCheckInShowsAtStartAndClaimsTheMonthsReward(long days, int day, string gain)
    {
        using var run = Start(100001, "alice-pass", days);
        Assert.True(run.Until(() => run.Screen().Contains("ClaimCheckIn")));
        Assert.True(Shown("SignInRedDot"));
        Assert.True(run.Tap("ClaimCheckIn"));
        Assert.True(run.Until(() => run.Screen().Contains(gain)));
        Assert.DoesNotContain("ClaimCheckIn", run.Screen());
        Assert.False(Shown("SignInRedDot"));
        Assert.Equal((1, 1), (run.Server.State.Player(100001).signs[day - 1], PlayerData.Instance.Signs[day - 1]));
    }

    /// <summary>
    /// The player logs in on day 2, and the server clock then moves to day 3 before the claim. The
    /// list must mark day 2 missed and day 3 received, day 3's 10 diamonds must take 150 to 160,
    /// and the server must set signs[2].
    /// </summary>
    [Fact]
    public void AClaimAfterMidnightCountsForTheNewDayAndTheListIsRebuiltOnce()
    {
        using var run = Start(100001, "alice-pass", 1);
        Assert.True(run.Until(() => run.Screen().Contains("ClaimCheckIn")));
        run.Server.ClockOffsetMs = 2 * Day; // the check-in stays open past midnight: day 2's claim gets day 3's 10 diamonds
        Assert.True(run.Tap("ClaimCheckIn") && run.Until(() => run.Screen().Contains("Diamonds: \"160\"")));
        // Two frames apart, FindObjectsOfType must give the same cells, so the list is not rebuilt
        // every frame.
        Engine.Step();
        var cells = Object.FindObjectsOfType<CheckinsRect>();
        Engine.Step();
        Assert.Equal(cells, Object.FindObjectsOfType<CheckinsRect>());
        CheckinsRect day2 = cells.First(c => c.dateText.text == "Day 2"), day3 = cells.First(c => c.dateText.text == "Day 3");
        Assert.Equal((true, true, 1), (day2.missed.activeSelf, day3.received.activeSelf, run.Server.State.Player(100001).signs[2]));
    }

    [Fact]
    public void AClaimOnLastMonthsListAfterMidnightShowsTheNewDayHintAndSendsNothing()
    {
        using var run = new GameRun();
        // Subtracting Now minus the target from the offset sets Now to the target: SeedTime less
        // 10 hours and 40 seconds. With SeedTime at 10:00, that is 40 seconds before midnight.
        run.Server.ClockOffsetMs -= run.Server.Now - (GameServer.SeedTime - 10 * 3600000L - 40000); // 30 November, 23:59:20
        run.LoginAs(100001, "alice-pass");
        Assert.True(run.Until(() => run.Screen().Contains("ClaimCheckIn")));
        Assert.Equal(30, NetworkClient.Instance.SystemTime.Day); // the list was filled on 30 November
        // Until waits up to 90 for the client's clock to pass midnight.
        Assert.True(run.Until(() => NetworkClient.Instance.SystemTime.Day == 1, 90)); // a new month: the list stays
        // notice_sign requests counted before the claim. The same count after it shows that the
        // claim sent none.
        int signs = run.Requests.Count(r => r.Contains("notice_sign"));
        Assert.True(run.Tap("ClaimCheckIn") && run.Until(() => run.Screen().Contains("A new day has begun.")));
        Assert.True(run.Until(() => UnityEngine.EventSystems.EventSystem.current != null)); // input is on: no request is out
        Assert.Equal(signs, run.Requests.Count(r => r.Contains("notice_sign")));
    }

    [Fact]
    public void ADayAlreadyClaimedShowsClaimedAndNoPopupAtStart()
    {
        // The seeded 100001 has already claimed SeedTime's day. The gift popup shows, but no
        // check-in popup or red dot, and the list shows Claimed.
        using var run = Start(100001, "alice-pass");
        Assert.Contains("CloseGift", run.Screen());
        Assert.False(Shown("CheckIn"));
        Assert.False(Shown("SignInRedDot"));
        Assert.True(run.Tap("CloseGift") && run.Tap("SignInButton"));
        string list = run.Screen();
        Assert.Contains("Claimed: \"Claimed\"", list);
        Assert.DoesNotContain("ClaimCheckIn", list);
    }

    [Fact]
    public void TheMonthCardShowsItsDaysClaimsTodaysDiamondsAndBuyingIsUnpaid()
    {
        // Player 100002's card shows 20 days left. Claiming today's diamonds must leave 19 days
        // and 310 diamonds on both sides and record cardGet on the server, and a second tap goes
        // to a store purchase that must change nothing.
        using var run = Start(100002, "bruno-pass");
        Assert.DoesNotContain("GiftBuyButton", run.Screen()); // Bruno has bought before: no gift red dot
        Assert.True(run.Tap("PayButton") && run.Until(() => run.Screen().Contains("CardDaysLeft: \"20 days left\"")));
        Assert.True(run.Tap("BuyCardButton"));
        Assert.True(run.Until(() => run.Screen().Contains("CardDaysLeft: \"19 days left\"") && run.Screen().Contains("Diamonds: \"310\"")));
        var bruno = run.Server.State.Player(100002);
        Assert.Equal((310, 20788), (bruno.diamond, bruno.cardGet));

        Assert.True(run.Tap("BuyCardButton")); // from the claimed card: buying more through the store, which answers unpaid
        Assert.True(run.Until(() => run.Logged("PaymentDeclined")));
        // CardHold stays 30 and diamonds stay 310: the declined payment grants nothing.
        Assert.Equal((30, 310), (PlayerData.Instance.CardHold, PlayerData.Instance.Diamond));
        Assert.Contains("CardDaysLeft: \"19 days left\"", run.Screen());
    }

    [Fact]
    public void TheGiftPopupShowsAtStartAndOpensThePayPopup()
    {
        // GiftBuyButton on 100001's start gift popup must open the pay popup with its
        // BuyCardButton and hide the gift popup.
        using var run = Start(100001, "alice-pass");
        Assert.True(run.Tap("GiftBuyButton"));
        Assert.True(run.Until(() => run.Screen().Contains("BuyCardButton")));
        Assert.False(Shown("GiftPopup"));
    }
}
