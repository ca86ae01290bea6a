// Main-screen services: gain banners and level-up, the tutorial guides, settings, help, contact us and report.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact builds its own GameRun and disposes it through using. The music test hands run.Data to
/// a second GameRun to model a restart, so whatever the first run wrote to that folder is read
/// again by the second.
/// </summary>
public class ServicesTests
{
    // A tap once input is on (it is off while a request is out).
    static string Guide(GameRun run) => run.Server.State.Player(100001).guide;

    [Fact]
    public void ANewPlayerIsWalkedThroughGuide1()
    {
        using var run = new GameRun();
        // Until keeps re-running the lambda, and && stops at the first false. The account login
        // button is therefore clicked only once the Login scene has loaded and shows its version
        // text.
        Assert.True(run.Until(() => run.Scene == "Login" && run.Screen().Contains("Version:") && run.Click("AccountLoginBtn")));
        Assert.True(run.Tap("RightBtn")); // play as a guest: nothing stored, so a new player is registered
        Assert.True(run.Until(() => run.Screen().Contains("GuideText: \"Welcome! Let's design your first room.\"")));
        // The tap above registers a new player, and this takes the newest entry in the server's
        // player list as that player. Its generated name is then expected inside the step-two
        // text.
        var guest = run.Server.State.players.Last();
        Assert.True(run.Tap("Guide1Step1"));
        Assert.True(run.Until(() => run.Screen().Contains($"Follow the finger, {guest.name}.")));
        Assert.True(run.Tap("Guide1Step2"));
        // guest is the server's own Player object, so polling its guide field sees the progress
        // once the client has reported it.
        Assert.True(run.Until(() => guest.guide == "9000000000:1100000")); // done, and both steps reported
        // The client also keeps guide progress in PlayerPrefs. 2.5 is the value a finished guide
        // leaves, the same value the conditions test needs in step3 before guide 4 may start.
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("step1"));
        Assert.DoesNotContain("Guide1Step", run.Screen());
        Assert.Contains("MissionName: \"Welcome Home\"", run.Screen()); // its last step opens the room's mission detail
    }

    [Fact]
    public void Guide3LocksNavigationAndTakesItsLastTapOnlyOnTarget()
    {
        using var run = new GameRun();
        run.Server.State.Player(100001).guide = "1100000000:0000000"; // back from the tutorial room
        run.LoginAs(100001, "alice-pass");
        Assert.True(run.Until(() => run.Screen().Contains("Guide3Step1")));
        // The static flag is false for as long as guide 3 runs, and it makes the store tab refuse
        // the tap.
        Assert.False(MainUI.CanGotoOtherPage);
        Assert.True(run.Tap("StoreTab")); // refused, and the tap goes on to the next step
        Assert.True(run.Until(() => run.Screen().Contains("Please finish the tutorial first.") && run.Screen().Contains("Guide3Step2")));
        Assert.Contains("HistoryButton", run.Screen()); // still on the map
        Assert.True(run.Tap("Guide3Step2"));
        // An Until that never succeeds simply lets 0.3 seconds of frames pass. The step must still
        // be showing afterwards, which proves that a tap on the step panel does not end it and
        // only GuideTarget does.
        run.Until(() => false, 0.3f);
        Assert.Contains("Guide3Step2", run.Screen());
        Assert.True(run.Tap("GuideTarget"));
        // The server record changes once the target is tapped, and the local step3 value becomes
        // the finished value 2.5.
        Assert.True(run.Until(() => Guide(run) == "1190000000:0001000"));
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("step3"));
        // AllObjects also returns inactive objects, so the check needs activeInHierarchy to show
        // that the vote view was really opened.
        Assert.True(run.Until(() => Engine.AllObjects().Any(g => g.name == "Vote" && g.activeInHierarchy)));
    }

    [Fact]
    public void GuidesStartOnlyWhenTheirConditionsHoldAndBannersWaitForGuide3()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass"); // level 6, no Facebook
        // Starts sets the given prefs, calls ShowPopup and reports whether a new Guide{n} clone
        // appeared. It compares counts from before and after, so clones left by earlier calls
        // don't count. Prefs are never reset, so each call inherits the values set by the calls
        // before it.
        bool Starts(int n, params (string key, float value)[] prefs)
        {
            foreach (var p in prefs) PlayerPrefs.SetFloat(p.key, p.value);
            int before = Engine.AllObjects().Count(g => g.name == $"Guide{n}(Clone)");
            NoviceBootMgr.Instance.ShowPopup(n);
            return Engine.AllObjects().Count(g => g.name == $"Guide{n}(Clone)") > before;
        }
        Assert.False(Starts(3, ("step2", 0), ("step3", 0)));
        // step3 is still 0 from the call above, so only step2 changed from 0 to 1, and that is
        // enough to start guide 3.
        Assert.True(Starts(3, ("step2", 1)));
        // Guide 4 needs guide 3 finished. step3 = 2 is refused, while 2.5 on the next call (step4
        // still 0) is accepted.
        Assert.False(Starts(4, ("step3", 2), ("step4", 0)));
        Assert.True(Starts(4, ("step3", 2.5f)));
        Assert.True(Starts(5, ("step3", 2), ("step5", 0)));
        Assert.True(Starts(8, ("step8", 0)));
        // Guide 8 starts with no Facebook login and is refused once LoginFbId is set.
        FBTools.Instance.LoginFbId = "fb-100001";
        Assert.False(Starts(8, ("step8", 0)));
        Assert.True(Starts(6, ("step6", 1)));
        Assert.True(NoviceBootMgr.Instance.IsStepFinished(6)); // shown twice counts as done
        Assert.False(Starts(6));

        // step3 = 1 marks guide 3 as unfinished again. A cash reward then produces no GainAdd
        // banner within half a second, because banners wait for guide 3.
        PlayerPrefs.SetFloat("step3", 1);
        PlayerData.Instance.ReceiveRewardBackdata(new RewardBean { cash = 500 }, null);
        run.Until(() => false, 0.5f);
        Assert.DoesNotContain("GainAdd", run.Screen());
    }

    [Fact]
    public void AnExpGainShowsBannersInOrderThenLevelsUpOverEachLevel()
    {
        using var run = new GameRun();
        run.Server.State.Player(100001).guide = "9999999099:0000000"; // guide 8 (link Facebook) not seen yet
        run.LoginAs(100001, "alice-pass"); // 1200 exp: level 6
        PlayerData.Instance.ReceiveRewardBackdata(new RewardBean { cash = 500, exp = 800 }, null);
        // The cash banner comes first and shows the new total: the 8,000 seeded cash plus 500 is
        // 8,500. The exp banner follows only after it.
        Assert.True(run.Until(() => run.Screen().Contains("GainAdd: \"+500\"") && run.Screen().Contains("GainCount: \"8,500\"")));
        Assert.DoesNotContain("ExpAdd", run.Screen());
        Assert.True(run.Until(() => run.Screen().Contains("ExpAdd: \"+800\"")));
        Assert.DoesNotContain("LevelUpTitle", run.Screen());
        // 1200 exp plus 800 is 2000, which crosses two levels. The level-up popup therefore shows
        // level 7 first and level 8 after the tap.
        Assert.True(run.Until(() => run.Screen().Contains("LevelUpTitle: \"Level 7!\"")));
        // 8,500 plus 700 for level 7 is 9,200. The client adds it while the popup is open.
        Assert.True(run.Until(() => PlayerData.Instance.Money == 9200)); // level 7's prize, granted on the client
        Assert.True(run.Tap("LevelUpOkButton"));
        Assert.True(run.Until(() => run.Screen().Contains("LevelUpTitle: \"Level 8!\"")));
        // Closing level 7 grants level 8's prize: 9,200 plus 800 gives 10,000, along with five of
        // item 2008.
        Assert.True(run.Until(() => PlayerData.Instance.Money == 10000 && PlayerData.Instance.GetInventory(2008).itemCount == 5));
        Assert.True(run.Tap("LevelRewardsButton")); // closing the last level also starts guide 8 (link Facebook)
        Assert.True(run.Until(() => run.Screen().Contains("RowLevel: \"Level 10\"") && run.Screen().Contains("Guide8Step1")));
        Assert.DoesNotContain("LevelUpTitle", run.Screen());
        // The settings button belongs to the own profile, so it is absent until the guide step's
        // closing opens that profile.
        Assert.DoesNotContain("SettingButton", run.Screen());
        Assert.True(run.Tap("LevelRewardsCloseButton")); // each tap goes on a step; the first's closing opens the own profile
        Assert.True(run.Until(() => run.Screen().Contains("SettingButton") && run.Screen().Contains("Guide8Step2")));
        Assert.True(run.Tap("Guide8Step2")); // the last opens the settings
        Assert.True(run.Until(() => run.Screen().Contains("LinkFacebookButton")));
    }

    [Fact]
    public void ALevelUpClosedAtOnceStillGrantsItsPrize()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass"); // 1200 exp: level 6
        // 1200 plus 300 is 1500, which reaches level 7 only, so a single popup appears.
        PlayerData.Instance.ReceiveRewardBackdata(new RewardBean { exp = 300 }, null);
        // closed in the frame after it shows, before the half second after which its prize is credited
        Assert.True(run.Until(() => run.Screen().Contains("LevelUpTitle: \"Level 7!\"") && run.Click("LevelUpOkButton")));
        // 8,000 plus level 7's 700 is 8,700, the same cash prize the longer level-up test sees. It
        // is credited even though the popup is already gone.
        Assert.True(run.Until(() => PlayerData.Instance.Money == 8700 && PlayerData.Instance.GetInventory(2012).itemCount == 5));
        Assert.DoesNotContain("LevelUpTitle", run.Screen());
    }

    [Fact]
    public void SettingsBindFacebookThenSignOutBackToLogin()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass");
        // The && chain stops at the first tap that fails, so a missing button fails the assert
        // instead of tapping further.
        Assert.True(run.Tap("ProfileTab") && run.Tap("SettingButton") && run.Tap("LinkFacebookButton") && run.Tap("RightBtn"));
        // Binding stores a Facebook id on the server and removes the saved password from the
        // device.
        Assert.True(run.Until(() => run.Server.State.Player(100001).fbid != "" && !PlayerPrefs.HasKey("Password")));
        Assert.True(run.Tap("SettingButton"));
        Assert.True(run.Until(() => run.Screen().Contains("SignOutButton")));
        Assert.True(run.Tap("SignOutButton") && run.Tap("RightBtn"));
        // Signing out returns to the Login scene, and the stored FbId key is gone.
        Assert.True(run.Until(() => run.Scene == "Login" && run.Screen().Contains("FacebookLoginBtn")));
        Assert.False(PlayerPrefs.HasKey("FbId"));
    }

    [Fact]
    public void MusicSwitchedOffStaysOffAfterARestart()
    {
        string data;
        using (var run = new GameRun())
        {
            run.LoginAs(100001, "alice-pass");
            Assert.True(run.Tap("ProfileTab") && run.Tap("SettingButton"));
            Assert.True(run.Until(() => run.Screen().Contains("UserIdText: \"100001\"") && run.Screen().Contains("MusicState: \"Music On\"")));
            // The first AudioSource on MusicManager is the one the music switch stops and starts.
            Assert.True(MusicManager.Instance.GetComponents<AudioSource>()[0].isPlaying);
            Assert.True(run.Tap("MusicButton"));
            Assert.Contains("MusicState: \"Music Off\"", run.Screen());
            Assert.False(MusicManager.Instance.GetComponents<AudioSource>()[0].isPlaying);
            // data keeps the folder path after this run is disposed, so the next run starts from
            // the same saved files.
            data = run.Data;
        }
        using (var run = new GameRun(data: data))
        {
            run.LoginAs(100001, "alice-pass");
            // The music stays silent from login onward, before the settings screen is ever opened.
            Assert.False(MusicManager.Instance.GetComponents<AudioSource>()[0].isPlaying);
            Assert.True(run.Tap("ProfileTab") && run.Tap("SettingButton"));
            Assert.True(run.Until(() => run.Screen().Contains("MusicState: \"Music Off\"")));
        }
    }

    [Fact]
    public void ClearingTheCacheRemovesOnlyCacheFoldersAndTheTapCodeSetsDebug()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass");
        // Each cache folder gets one file of 1 << 20 bytes (1 MiB). Two of them show as "2.00", so
        // the size is shown in MiB with two decimals.
        foreach (string dir in new[] { "FurniturePictureCache", "FurnitureCache" })
        {
            Directory.CreateDirectory(Path.Combine(run.Data, dir));
            File.WriteAllBytes(Path.Combine(run.Data, dir, "a.png"), new byte[1 << 20]);
        }
        // A file outside the cache folders checks that the clear leaves everything else alone.
        File.WriteAllText(Path.Combine(run.Data, "keep.txt"), "x");
        Assert.True(run.Tap("ProfileTab") && run.Tap("SettingButton"));
        Assert.True(run.Until(() => run.Screen().Contains("CacheSize: \"2.00\"")));
        Assert.True(run.Tap("ClearCacheButton") && run.Tap("RightBtn"));
        // The confirm updates the size at once, so no Until is needed.
        Assert.Contains("CacheSize: \"0.00\"", run.Screen());
        Assert.False(Directory.Exists(Path.Combine(run.Data, "FurnitureCache")) || Directory.Exists(Path.Combine(run.Data, "FurniturePictureCache")));
        Assert.True(File.Exists(Path.Combine(run.Data, "keep.txt")));

        // Five taps of the tap code leave debug off. The sixth tap, on music, completes the code
        // and turns it on.
        foreach (string b in new[] { "MusicButton", "MusicButton", "SoundButton", "SoundButton", "MusicButton" }) Assert.True(run.Tap(b));
        Assert.Equal(0, PlayerPrefs.GetInt("DesignHomeDebug"));
        Assert.True(run.Tap("MusicButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("DesignHomeDebug"));
        Assert.Contains("Debug mode is on", run.Screen());
    }

    [Fact]
    public void HelpAnswersContactUsOpensTheSiteAndReportSendsNothing()
    {
        using var run = new GameRun();
        run.LoginAs(100001, "alice-pass");
        Assert.True(run.Tap("HelpButton"));
        Assert.True(run.Until(() => run.Screen().Contains("FaqTypeName: \"Design\"")));
        Assert.True(run.Tap("FaqTypeButton") && run.Tap("QuestionButton"));
        Assert.Contains("QuestionText: \"How do I keep my progress?\"", run.Screen());
        // The expected text has no closing quote, so only the start of the answer is matched.
        Assert.Contains("AnswerText: \"Link your account to Facebook in Settings.", run.Screen());
        Assert.True(run.Tap("QuestionBackButton") && run.Tap("HelpContactUsButton") && run.Tap("WebsiteButton"));
        // Application.OpenedUrls records every URL the game asked to open.
        Assert.Contains("https://www.example.com/support", Application.OpenedUrls);

        Assert.True(run.Tap("ContactUsCloseButton") && run.Tap("HelpBackButton") && run.Tap("FriendsTab"));
        // ClickIn presses the ProfileButton inside the row that holds the followed player's name,
        // once that row exists.
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Bruno\"") && run.ClickIn("Bruno", "ProfileButton")));
        Assert.True(run.Tap("ReportButton"));
        Assert.True(run.Tap("ReportOption1"));
        // One second passes first so that earlier log output has settled before the lines are
        // counted.
        run.Until(() => false, 1);
        int sent = Debug.Lines.Count;
        Assert.True(run.Tap("ReportSubmitButton"));
        Assert.Contains("Thank you. Your report has been sent.", run.Screen());
        Assert.DoesNotContain("ReportSubmitButton", run.Screen());
        // Only log lines written after the submit are searched. None of them names designserver,
        // yet the thank-you message shows.
        Assert.DoesNotContain(Debug.Lines.Skip(sent), l => l.Contains("designserver"));
    }
}
