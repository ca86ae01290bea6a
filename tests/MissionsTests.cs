// Mission map, mission info, history and top designs, voting, ranking, through the scenes: Alice (tutorial done) on the
// server's 2026-12-01 10:00. Today's design missions: 1002 London (challenge), 1005 Berlin (series 1003-1004-1005),
// 1001 Paris (daily); in voting: 1004 Family Room II and 1006 Sunny Studio (designs 5 Bruno and 6 Chiara, not yet voted).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionsTests
{
    /// <summary>
    /// Builds a fresh GameRun and runs `seed` on the server state before logging in as player
    /// 100001, so the seeded data is already there when the game's first requests after login are
    /// answered.
    /// </summary>
    static GameRun Alice(Action<ServerState> seed = null)
    {
        var run = new GameRun();
        seed?.Invoke(run.Server.State);
        run.LoginAs(100001, "alice-pass");
        return run;
    }
    /// <summary>
    /// Polls through `run.Until` until the screen dump contains `text`. On failure the message
    /// carries the whole dump, so a mismatch shows what was on screen instead.
    /// </summary>
    static void See(GameRun run, string text) { Assert.True(run.Until(() => run.Screen().Contains(text)), text + " not in\n" + run.Screen()); }
    /// <summary>
    /// Counts the places in the current screen dump where `part` occurs without overlapping.
    /// `Regex.Escape` makes quotes, dots and brackets in `part` match literally.
    /// </summary>
    static int Count(GameRun run, string part) { return Regex.Matches(run.Screen(), Regex.Escape(part)).Count; }
    /// <summary>
    /// Passes `true` to `GetComponentsInChildren`, so a list whose object is hidden, such as an
    /// empty friends board, is still found. `First` throws if no list has that name.
    /// </summary>
    static RankingListChildControl RankList(GameRun run, string name) { return run.Main.GetComponentsInChildren<RankingListChildControl>(true).First(l => l.name == name); }
    // Each row's player and place (medals for 1 to 3).
    static string Places(GameRun run, string list)
    {
        // Reads the rows under `desParent` in their order. A medal flag is checked first, and
        // `rankingOther`'s text is used only when no medal is on. The call passes no `true`, so
        // inactive rows are skipped, and a list with no active rows gives "".
        return string.Join(", ", RankList(run, list).desParent.GetComponentsInChildren<RankingData>().Select(r => r.userName.text + " "
            + (r.rankingFirst.activeSelf ? "1" : r.rankingSecond.activeSelf ? "2" : r.rankingThird.activeSelf ? "3" : r.rankingOther.text)));
    }
    // Moves the server's clock to that time (UTC) and lets the game hear it through a request (the vote panel's).
    static void ServerTime(GameRun run, DateTime at)
    {
        // Adds the gap between the target and the server's current `Now`, so the clock lands on
        // the target whatever offset was set before. For example, from 10:00 a target of 10:00 the
        // day before lowers the offset by 86,400,000 ms.
        run.Server.ClockOffsetMs += new DateTimeOffset(at).ToUnixTimeMilliseconds() - run.Server.Now;
        // The game only learns the new time from a reply. Waiting for "VoteCount" makes sure the
        // vote panel's request has been answered before the test goes back to the map.
        Assert.True(run.Tap("VoteButton"));
        See(run, "VoteCount");
        Assert.True(run.Tap("BackButton"));
        See(run, "MissionSite");
        Engine.Step(); // the old labels go at the end of the frame
    }

    [Fact]
    public void TheMapShowsTodaysMissionsAndAMissionsInfoEntersItsRoom()
    {
        using var run = Alice();
        string map = run.Screen();
        // Each of the three open missions must appear as a `MissionSite` label with its city name.
        foreach (string site in new[] { "London", "Berlin", "Paris" }) Assert.Contains("MissionSite: \"" + site + "\"", map);
        Assert.Contains("VoteMissionName: \"Family Room II\"", map);
        Assert.Contains("VoteMissionName: \"Sunny Studio\"", map);
        // The server stands at 10:00, which is 14 hours before midnight. A moment later the
        // countdown reads 13:59:xx, so matching the "13:5" prefix tolerates the seconds that pass.
        See(run, "DayCountdown: \"13:5"); // to the server's next midnight
        Assert.True(run.ClickIn("London", "MissionName"));
        See(run, "MissionName: \"Reading Nook\"");
        string info = run.Screen();
        Assert.Contains("Cost: \"-2\"", info);
        Assert.Contains("Cash: \"+400\"", info);
        Assert.Contains("TimeLeft: \"1 Day\"", info);
        Assert.Contains("PrizeName: \"Velvet Armchair\"", info);
        // The mission info lists eight prize levels.
        Assert.Equal(8, Count(run, "PrizeLevel"));
        Assert.True(run.Tap("DesignButton"));
        // The room counts as fully open once the house has scaled up to one and its slot bubbles
        // have been spawned.
        Assert.True(run.Until(() => run.House.transform.localScale == Vector3.one && run.Screen().Contains("Bubble(Clone)")));
        Assert.True(run.Tap("BackButton"));
        See(run, "DesignButtonText: \"Start Design\"");
        // After returning from the room the info panel still holds exactly eight prize levels, so
        // entering the room and leaving it does not build the levels a second time.
        Assert.Equal(8, Count(run, "PrizeLevel"));
    }

    [Fact]
    public void OnlyMissionsOpenAtTheServersTimeAreOnTheMapAndFinishedOnesAreMarked()
    {
        // Marks 1002 as finished for this player before login.
        using var run = Alice(s => s.Player(100001).missId.Add(1002));
        ServerTime(run, new DateTime(2026, 11, 30, 10, 0, 0, DateTimeKind.Utc)); // 1001 and 1005 open on 12-01
        // A day earlier only one mission is open. Because it is finished, it carries the label
        // "Finished" instead of its city.
        Assert.Equal(1, Count(run, "MissionSite"));
        Assert.Contains("MissionSite: \"Finished\"", run.Screen());
        Assert.True(run.ClickIn("Finished", "MissionName"));
        // A finished mission's button reads "Back", and tapping it leads to the history screen.
        See(run, "DesignButtonText: \"Back\"");
        Assert.True(run.Tap("DesignButton"));
        See(run, "HistoryButton");
    }

    [Fact]
    public void AMissionThatEndedWhileOnTheMapLeadsToTheRankingPage()
    {
        using var run = Alice();
        // Three seconds before the end, all three sites are still on the map.
        ServerTime(run, new DateTime(2026, 12, 2, 23, 59, 57, DateTimeKind.Utc)); // all three end at 12-03 00:00
        Assert.Equal(3, Count(run, "MissionSite"));
        // Waits until the game's own clock says mission 1001 has ended. The map is not rebuilt, so
        // Paris can still be clicked.
        Assert.True(run.Until(() => MissionTool.IsMissionEnd(MissionMeta.Get(1001))));
        Assert.True(run.ClickIn("Paris", "MissionName"));
        See(run, "This mission has ended.");
        Assert.True(run.Tap("EnterBtn"));
        // Tapping the end notice's button switches to main page 3, the page this test name calls
        // the ranking page.
        Assert.True(run.Main.m_MainPage[3].activeSelf);
    }

    [Fact]
    public void ASeriesShowsItsProgressAndWhetherItsPrizeCanStillBeWon()
    {
        // Runs twice: first with 1003 and 1004 unfinished, then with both marked finished on the
        // server.
        foreach (bool earlierDone in new[] { false, true })
            using (var run = Alice(s => { if (earlierDone) s.Player(100001).missId.AddRange(new[] { 1003, 1004 }); }))
            {
                Assert.True(run.Until(() => Program.Click("MissionName", 2))); // Berlin, after London
                See(run, "SeriesProgress: \"3/3\"");
                // The series panel holds one icon per mission of the series, three here.
                Assert.Equal(3, run.Main.GetComponentInChildren<MissionInfoSeriesMgr>().transform.Find("SeriesIcons").childCount);
                // The text depends only on whether the earlier missions of the series are
                // finished.
                Assert.Contains(earlierDone ? "Finish every mission of the series to win:" : "A mission was missed.", run.Screen());
                // The prize value begins with "1," so it is shown with a thousands separator and
                // is at least 1,000.
                Assert.Contains("SeriesPrizeValue: \"1,", run.Screen());
            }
    }

    [Fact]
    public void TheHistoryListsVotingThenPastMissionsAndAPastOneOpensItsTopDesigns()
    {
        using var run = Alice();
        Assert.True(run.Tap("HistoryButton"));
        See(run, "GoVoteButton");
        string[] order = { "Family Room II", "Sunny Studio", "Family Room I", "Winter Lodge", "City Loft" };
        // Captures every `MissionName` on screen in order. `Assert.Equal` compares the whole
        // sequence, so both the order and the count of entries are checked.
        Assert.Equal(order, Regex.Matches(run.Screen(), "MissionName: \"([^\"]+)\"").Select(m => m.Groups[1].Value));
        Assert.Contains("SeriesProgress: \"2/3\"", run.Screen());
        // a covered history left through a tab is built once when opened again
        Assert.True(run.Tap("GoVoteButton") && run.Tap("MapTab") && run.Tap("HistoryButton"));
        // One engine step lets the destroyed entries disappear before they are counted.
        Engine.Step();
        // Five names means reopening did not add a second copy of the list.
        Assert.Equal(5, Count(run, "MissionName: "));
        Assert.True(run.ClickIn("Winter Lodge", "TopDesignsButton"));
        // Waits until both top designs have arrived.
        Assert.True(run.Until(() => Count(run, "TopDesignButton") == 2));
        Assert.True(run.Tap("TopDesignButton")); // the best first: Bruno's 3.80 stars before Alice's 3.50
        See(run, "CreatorName: \"Bruno\"");
        // Opening a design closes the top-designs list.
        Assert.DoesNotContain("TopDesignButton", run.Screen());
    }

    [Fact]
    public void AVoteSendsTheChoiceShowsTheAuthorsAndThePairIsNotOfferedAgain()
    {
        using var run = Alice();
        Assert.True(run.Tap("VoteButton"));
        See(run, "VoteTarget: \"Place something grey.\"");
        // The counter reads 1/5 before any vote has been cast.
        Assert.Contains("VoteCount: \"1/5\"", run.Screen());
        Assert.Equal(1, Count(run, "Vote1Button"));
        Assert.True(run.Tap("Vote1Button"));
        See(run, "Works1AuthorName: \"Bruno\"");
        Assert.Contains("Works2AuthorName: \"Chiara\"", run.Screen());
        Assert.Contains("VoteCount: \"2/5\"", run.Screen());
        // `Single` throws unless exactly one vote row exists for this player and mission 1006.
        Vote row = run.Server.State.votes.Single(v => v.userId == 100001 && v.missionId == 1006);
        // Both fields hold JSON arrays stored as strings. `disWorksId` records the pair shown as
        // "5|6", and `doneWorksId` records the chosen design 5.
        Assert.Equal(("[\"5|6\"]", "[\"5\"]"), (row.disWorksId, row.doneWorksId));
        Assert.True(run.Tap("BackButton") && run.Tap("VoteButton"));
        // the list is asked again (with its retries) until no request is on its way
        int asked = -1;
        // The list is settled once at least five `vote_works` requests have been seen, the count
        // has not changed between two polls, and an EventSystem exists again.
        Assert.True(run.Until(() =>
        {
            int n = run.Requests.Count(r => r.Contains("vote_works"));
            bool settled = n >= 5 && n == asked && UnityEngine.EventSystems.EventSystem.current != null;
            asked = n;
            return settled;
        }));
        // With the only pair already voted on, no vote button is offered.
        Assert.Equal(0, Count(run, "Vote1Button"));
    }

    [Fact]
    public void TheFirstVoteEndsTheVoteStepOfGuide3()
    {
        using var run = Alice(s => s.Player(100001).guide = "9900000000:0000000");
        // With this guide state, moving to other pages is blocked at the start.
        Assert.False(MainUI.CanGotoOtherPage);
        // Tapping an author before voting shows a hint instead of a profile.
        Assert.True(run.Tap("VoteButton") && run.Tap("Works1Author"));
        See(run, "HintText: \"Please finish the tutorial first.\""); // no profile before the first vote
        Assert.DoesNotContain("CreatorName", run.Screen());
        Assert.True(run.Tap("Vote1Button"));
        Assert.True(run.Until(() => MainUI.CanGotoOtherPage));
        // The first vote stores 3 in the "step3" preference.
        Assert.Equal(3f, PlayerPrefs.GetFloat("step3"));
    }

    [Fact]
    public void EveryFifthVoteGivesAKeyUpToTheLimit()
    {
        // Runs twice: with 19 keys the fifth vote adds one, reaching 20; with 20 keys the count
        // stays at 20, the limit.
        foreach (int keys in new[] { 19, 20 })
            using (var run = Alice(s =>
            {
                s.Player(100001).power = keys;
                // This seeded vote row makes the counter read 4/5 when the panel opens.
                s.votes.Add(new Vote { userId = 100001, missionId = 1003, disWorksId = "[]", doneWorksId = "[\"7\",\"8\",\"9\"]" }); // 4 votes so far
            }))
            {
                Assert.True(run.Tap("VoteButton"));
                See(run, "VoteCount: \"4/5\"");
                Assert.True(run.Tap("Vote1Button"));
                // The fifth vote gives the key and resets the counter to 0/5.
                See(run, "VoteCount: \"0/5\"");
                // In both runs the client, the server and the label all show 20.
                Assert.Equal(20, PlayerData.Instance.Stamina);
                Assert.Equal(20, run.Server.State.Player(100001).power);
                Assert.Contains("Keys: \"20/20\"", run.Screen());
            }
    }

    [Fact]
    public void TheRankingSharesPlacesBetweenTiesAndOpensAPlayerAndAFeaturedDesign()
    {
        using var run = Alice(s =>
        {
            // Because this experience is beyond the last level, the first row's level reads 10.
            s.Player(100002).exp = 5000; // past the last level's exp
            s.Player(100003).exp = 1200;
            s.players.Add(new Player { userId = 100004, name = "Dora", pass = "dora-pass", exp = 100 });
        });
        // `Tamper` rewrites only the `rank_list` reply, reversing the `month` and `mStars` arrays,
        // so the shown order must come from the game's own sorting. `DeepClone` is needed because
        // a JsonNode that still has a parent cannot be added to another array.
        run.Server.Tamper = c => // the month's players come fewest stars first
        {
            if (c.Bean.faceName != "rank_list") return;
            var back = System.Text.Json.Nodes.JsonNode.Parse(c.Back.backStr);
            foreach (string list in new[] { "month", "mStars" })
                back[list] = new System.Text.Json.Nodes.JsonArray(back[list].AsArray().Reverse().Select(n => n.DeepClone()).ToArray());
            c.Back.backStr = back.ToJsonString();
        };
        Assert.True(run.Tap("CircleTab") && run.Tap("RankingTab"));
        // Tied players share a place, and the next player skips the places they use up: two
        // players at 2, then 4.
        Assert.True(run.Until(() => Places(run, "ExpRanking") == "Bruno 1, Chiara 2, Alice 2, Dora 4"), Places(run, "ExpRanking"));
        Assert.Equal("10", RankList(run, "ExpRanking").desParent.GetComponentsInChildren<RankingData>()[0].levelText.text);
        Assert.Equal("Bruno 1, Alice 2, Chiara 3, Dora 4", Places(run, "StarsRanking"));
        // The player added in the seed has no design stars this month and is absent from this
        // board.
        Assert.Equal("Bruno 1, Chiara 2, Alice 3", Places(run, "MonthRanking")); // November's design stars
        // Only the one friend appears on the friends board.
        Assert.Equal("Bruno 1", Places(run, "FriendsRanking"));
        See(run, "FeaturedMission: \"Family Room II\""); // the title of the design between the boards (all are here; the last wins)
        Assert.True(run.ClickIn("Dora", "PlayerButton"));
        See(run, "PlayerName: \"Dora\"");
        // The predicate picks the `PlayerButton` inside the row whose name is Alice.
        Assert.True(run.Tap("BackButton") && run.Tap<Button>("PlayerButton", b => b.GetComponentInParent<RankingData>().userName.text == "Alice")); // her own row: her own profile
        See(run, "RenameButton");
        // Her own profile page takes the place of the ranking.
        Assert.DoesNotContain("ExpRanking", run.Screen());
        Assert.True(run.Tap("BackButton") && run.Tap("FeaturedDesignButton")); // the best design: Bruno's 4.10 stars in Sunny Studio
        See(run, "CreatorName: \"Bruno\"");
        Assert.Contains("MissionName: \"Sunny Studio\"", run.Screen());
    }

    [Fact]
    public void TheFriendsRankingHiddenWithoutFriendsShowsAgainWithThem()
    {
        using var run = Alice(s => s.Player(100001).friends.Clear());
        Assert.True(run.Tap("CircleTab") && run.Tap("RankingTab"));
        // The friends board is found even while hidden, because `RankList` includes inactive
        // objects.
        GameObject friends = RankList(run, "FriendsRanking").gameObject;
        // A filled experience board shows the reply has arrived, so the hidden friends board is
        // its result and not a leftover from before.
        Assert.True(run.Until(() => !friends.activeSelf && Places(run, "ExpRanking") != ""));
        run.Server.State.Player(100001).friends.Add(100002);
        // Leaving and coming back fetches the ranking again, now with one friend.
        Assert.True(run.Tap("MapTab") && run.Tap("CircleTab") && run.Tap("RankingTab"));
        Assert.True(run.Until(() => friends.activeSelf && Places(run, "FriendsRanking") == "Bruno 1"));
    }

    [Fact]
    public void AFeaturedDesignWhoseAuthorIsGoneShowsWithTheOthers()
    {
        // Design 7 belongs to user 100009, who has no player record on the server.
        using var run = Alice(s => s.designs.Add(new Design { designId = 7, userId = 100009, missionId = 1006, star = 450, worth = 900, time = 1795860000000, path = "d7" }));
        Assert.True(run.Tap("CircleTab") && run.Tap("RankingTab"));
        See(run, "ExpRanking");
        // Seven featured design buttons means the design without an author is listed together with
        // the others.
        Assert.True(run.Until(() => Count(run, "FeaturedDesignButton") == 7), run.Screen());
    }
}
