// Log-in, the server protocol, Facebook sign-in, remote pictures and the main screen's frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Facebook.Unity;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a GameRun, which owns a GameServer reached as run.Server, and disposes it with
/// using. A later GameRun given an earlier run's Data folder starts the game again on that device,
/// while a GameRun given none starts on a device of its own.
/// </summary>
public class LoginTests
{
    /// <summary>
    /// Gives the first object of that name, or null. A caller that reads activeSelf or transform of
    /// a missing object therefore fails with a NullReferenceException rather than an assertion.
    /// </summary>
    static GameObject Find(string name) { return Engine.AllObjects().FirstOrDefault(o => o.name == name); }
    /// <summary>
    /// Waits for the Login scene and its version text. If Until gives false, because the condition
    /// never held within its limit, the test fails here.
    /// </summary>
    static void AtLogin(GameRun run) { Assert.True(run.Until(() => run.Scene == "Login" && run.Screen().Contains("Version:"))); }
    /// <summary>
    /// The scene name alone is not enough: this also waits until the top bar shows a Keys value, so
    /// the caller's next asserts read a filled main screen.
    /// </summary>
    static void AtMain(GameRun run) { Assert.True(run.Until(() => run.Scene == "MainGameUI" && run.Screen().Contains("Keys: \""))); }
    /// <summary>
    /// Taps through the guest prompt. The tests expect this to send login_none on a device with no
    /// stored account, and login_account on one that holds a UserId and Password.
    /// </summary>
    static void Guest(GameRun run)
    {
        AtLogin(run);
        Assert.True(run.Tap("AccountLoginBtn"));
        Assert.Contains("Play as a guest?", run.Screen());
        Assert.True(run.Tap("RightBtn"));
    }
    // The next start of the game on the same device, against a server that kept its players.
    static GameRun Restart(string data, List<Player> players) { return new GameRun(r => r.Server.State.players.AddRange(players.Where(p => r.Server.State.Player(p.userId) == null)), data); }
    // A request as the main screen's callers send one: the answer goes through IsRequestSucceed.
    static void Send() { NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", "{\"tag\":1,\"msg\":\"9527\"}", b => NetworkClient.Instance.IsRequestSucceed(b)); }
    /// <summary>
    /// Replaces any earlier Tamper hook, and calls of other faces pass untouched. The hook runs
    /// under the State lock after backStr, redPoint, mailCount and systemTime are filled, so change
    /// can adjust any of them last.
    /// </summary>
    static void Answer(GameRun run, string face, Action<ProtoBack> change) { run.Server.Tamper = c => { if (c.Bean.faceName == face) change(c.Back); }; }

    /// <summary>
    /// A first start registers a guest through login_none and stores its id and password. A second
    /// start on the same device and server logs in with them through login_account, and no second
    /// account is made.
    /// </summary>
    [Fact]
    public void GuestRegistersThenLogsInWithTheStoredPasswordNextStart()
    {
        string data; List<Player> players;
        using (var run = new GameRun())
        {
            AtLogin(run);
            Assert.Contains("FacebookLoginBtn", run.Screen());
            Assert.DoesNotContain("FacebookBindBtn", run.Screen());
            Guest(run);
            AtMain(run);
            // NewPlayer appends to State.players, so Last() is the account login_none just made.
            Player p = run.Server.State.players.Last();
            Assert.Equal(p.userId.ToString(), PlayerPrefs.GetString("UserId"));
            Assert.Equal(p.pass, PlayerPrefs.GetString("Password"));
            // The starting money comes from the server's newPlayer template, which NewPlayer
            // copies through a JSON round trip.
            Assert.Contains("Money: \"1,000\"", run.Screen());
            Assert.True(run.Until(() => Find("HouseView").activeSelf && Find("HouseView").transform.localScale.x == 1)); // the tutorial room
            // A request line holds the method, path and status, then the userId and state from
            // Protocol, as in "POST /designserver/login_none 200 100004 9527". StartsWith leaves
            // the state unchecked.
            Assert.Contains(run.Requests, r => r.StartsWith("POST /designserver/login_none 200 " + p.userId));
            (data, players) = (run.Data, run.Server.State.players);
        }
        // Restart only adds the players the new server lacks, so the seeded accounts are not
        // listed twice.
        using (var run = Restart(data, players))
        {
            AtLogin(run);
            // With an account stored, the login screen offers to bind Facebook in place of a
            // Facebook log-in.
            Assert.Contains("FacebookBindBtn", run.Screen());
            Assert.DoesNotContain("FacebookLoginBtn", run.Screen());
            Guest(run);
            AtMain(run);
            Assert.Equal(players.Last().userId, PlayerData.Instance.UserId);
            Assert.Contains(run.Requests, r => r.StartsWith("POST /designserver/login_account 200 " + players.Last().userId));
            Assert.DoesNotContain(run.Requests, r => r.Contains("login_none"));
        }
    }

    /// <summary>
    /// Three devices in turn. A Facebook log-in makes an account whose fbid is the Facebook user
    /// id; a guest on another device binds Facebook; that guest device then starts and comes
    /// straight to the main screen as the guest.
    /// </summary>
    [Fact]
    public void FacebookLogsInBindsAGuestAndLogsInByItselfNextStart()
    {
        using (var run = new GameRun())
        {
            AtLogin(run);
            Assert.True(run.Tap("FacebookLoginBtn"));
            AtMain(run);
            Assert.Equal(1, PlayerPrefs.GetInt("FbId"));
            Assert.Equal(AccessToken.CurrentAccessToken.UserId, run.Server.State.players.Last().fbid);
            Assert.Equal(AccessToken.CurrentAccessToken.UserId, FBTools.Instance.LoginFbId);
        }
        string data; List<Player> players;
        // A GameRun with no data folder is a new device, so this guest is an account apart from
        // the Facebook one above.
        using (var run = new GameRun())
        {
            Guest(run);
            AtMain(run);
            (data, players) = (run.Data, run.Server.State.players);
        }
        long guest = players.Last().userId;
        // players came from the second run's server, which never saw the first run's Facebook
        // account. login_bind therefore finds the fbid free and does not answer FbidTaken.
        using (var run = Restart(data, players))
        {
            AtLogin(run);
            Assert.True(run.Tap("FacebookBindBtn"));
            AtMain(run);
            // Once bound, the device drops its stored UserId and Password and keeps only FbId.
            Assert.False(PlayerPrefs.HasKey("Password") || PlayerPrefs.HasKey("UserId"));
            Assert.Equal(1, PlayerPrefs.GetInt("FbId"));
            Assert.Equal(AccessToken.CurrentAccessToken.UserId, run.Server.State.Player(guest).fbid);
            players = run.Server.State.players;
        }
        players.Single(p => p.userId == guest).guide = "9999999999:0000000"; // past the tutorial: the banner shows
        // There is no tap here: the test expects this start to log in by itself as the guest, the
        // account whose fbid now matches.
        using (var run = Restart(data, players))
        {
            AtMain(run);
            Assert.Equal(guest, PlayerData.Instance.UserId);
            Assert.Contains(run.Requests, r => r.StartsWith("POST /designserver/login_account 200 " + guest));
            Assert.True(run.Until(() => run.Screen().Contains("Welcome!") && run.Screen().Contains("Guest" + guest)));
            // The server has no file for this picture, so Static answers it with BlankPng. The
            // test only checks that the photo was asked for under the Facebook id.
            Assert.True(run.Until(() => run.Requests.Any(r => r.Contains("/res/fbphoto/" + FBTools.Instance.LoginFbId + ".png"))));
        }
    }

    /// <summary>
    /// Answer adds 10 to login_account's redPoint. RedPoint already gives 1 for player 100001's
    /// unread mail, so the client reads 11: mail and circle are on and the system circle is off.
    /// The thousands digit is 0 because there are no orders, and the test expects that to mean gift
    /// red.
    /// </summary>
    [Fact]
    public void AnswerSetsRedDotsMailCountAndTheServerClockWhichRunsOn()
    {
        using (var run = new GameRun(r => Answer(r, "login_account", b => b.redPoint += 10)))
        {
            run.LoginAs(100001, "alice-pass");
            NetworkClient net = NetworkClient.Instance;
            Assert.True(net.IsMailRed && net.IsFriendsCircle && net.IsGiftRed);
            Assert.False(net.IsSystemFriendsCircle);
            Assert.Equal(1, net.MailCount);
            Assert.True(Find("CircleRedDot").activeSelf && Find("ProfileRedDot").activeSelf);
            // Now adds the stopwatch time since the server started, so the client's Timestamp must
            // lie between two seconds behind and one second ahead of it.
            Assert.InRange(net.Timestamp - run.Server.Now, -2000, 1000);
            long t = net.Timestamp;
            // A condition that never holds makes Until wait out its 2.3 limit. After that, the
            // client's Timestamp must have moved on by 2 to 3 seconds.
            run.Until(() => false, 2.3f);
            Assert.InRange(net.Timestamp - t, 2000, 3000);
            // With ClockOffsetMs at 0, Now stays within seconds of SeedTime, so SystemTime falls
            // on SeedTime's day.
            Assert.Equal(new DateTime(2026, 12, 1), net.SystemTime.Date);
        }
    }

    /// <summary>
    /// fetch queues a works picture and waits for its callback. The first run fetches d1 twice with
    /// one request and leaves it in the data folder, and a run on the same data gets it with no
    /// request at all.
    /// </summary>
    [Fact]
    public void PictureIsFetchedOnceThenServedFromMemoryAndDiskCacheAndCancelledByOwner()
    {
        Func<GameRun, string, GameObject, Texture2D> fetch = (run, name, owner) =>
        {
            Texture2D got = null;
            RemoteTextureManager.Instance.AddWorksPictureTask(name, false, owner, t => got = t);
            Assert.True(run.Until(() => got != null));
            return got;
        };
        string data;
        using (var run = new GameRun())
        {
            run.LoginAs(100001, "alice-pass");
            // No upload or file exists for d1, so the server answers /res/works/d1.jpg with
            // BlankPng, and the test expects a texture 1 wide.
            Assert.Equal(1, fetch(run, "d1", null).width);
            Assert.NotNull(fetch(run, "d1", null));
            // The second fetch of d1 made no new request, so it was answered from memory.
            Assert.Single(run.Requests, r => r.Contains("/res/works/d1.jpg"));
            Assert.True(File.Exists(Path.Combine(run.Data, "WorksPictureCache/d1.jpg")));
            bool cancelled = false;
            GameObject a = new GameObject("a"), b = new GameObject("b");
            // d2's task belongs to a, and CancelTask(a) comes before it can finish. Fetching d3
            // for b then gives d2 time to have answered, yet its callback must still not have run.
            RemoteTextureManager.Instance.AddWorksPictureTask("d2", false, a, t => cancelled = true);
            RemoteTextureManager.Instance.CancelTask(a);
            fetch(run, "d3", b);
            Assert.False(cancelled);
            data = run.Data;
        }
        using (var run = new GameRun(null, data))
        {
            run.LoginAs(100001, "alice-pass");
            Assert.NotNull(fetch(run, "d1", null));
            Assert.DoesNotContain(run.Requests, r => r.Contains("/res/works/d1.jpg"));
        }
    }

    /// <summary>
    /// Missing makes Static answer 404 for this cover even if www holds the file. The test expects
    /// the end of the download to move CoverNumber on, but to leave no file in the login picture
    /// cache.
    /// </summary>
    [Fact]
    public void ALoginCoverThatFailsToDownloadIsNotCached()
    {
        using (var run = new GameRun(r => r.Server.Missing.Add("/res/loginui/cover_02.jpg")))
        {
            AtLogin(run);
            Assert.True(run.Until(() => PlayerPrefs.GetInt("CoverNumber", 1) == 2)); // the next cover's download has ended
            Assert.Contains(run.Requests, r => r.StartsWith("GET /res/loginui/cover_02.jpg 404"));
            Assert.False(File.Exists(Path.Combine(run.Data, ResourceURL.Instance.LoginUiPicCache + "cover_02.jpg")));
        }
    }

    /// <summary>
    /// Player 100001's top bar must show the answer's values, and each tab must leave only its own
    /// mark and page active. A panel over the map must close with BackButton, and a blocked page
    /// switch must show the hint.
    /// </summary>
    [Fact]
    public void TopBarShowsTheAnswerTabsSwitchPagesBackPopsAndALockShowsTheHint()
    {
        using (var run = new GameRun())
        {
            run.LoginAs(100001, "alice-pass");
            string screen = run.Screen();
            foreach (string s in new[] { "Stars: \"24.00\"", "Money: \"8,000\"", "Diamonds: \"150\"", "Keys: \"10/20\"" }) Assert.Contains(s, screen);
            MainUI ui = Find("Canvas").GetComponent<MainUI>();
            string[] tabs = { "StoreTab", "FriendsTab", "MapTab", "CircleTab", "ProfileTab" };
            for (int i = 0; i < tabs.Length; i++)
            {
                // Until retries the click until it succeeds. It runs before the loop moves on, so
                // the lambda sees the current i.
                Assert.True(run.Until(() => run.Click(tabs[i])));
                for (int j = 0; j < tabs.Length; j++)
                {
                    Assert.Equal(i == j, ui.m_PageSelectMark[j].activeSelf);
                    // Some tabs have no page object, and for those only the mark is checked.
                    if (ui.m_MainPage[j] != null) Assert.Equal(i == j, ui.m_MainPage[j].activeSelf);
                }
            }
            // a panel over the map page, then back
            Assert.True(run.Until(() => run.Click("MapTab")));
            Assert.DoesNotContain("BackButton", run.Screen());
            Assert.True(run.Until(() => run.Click("HistoryButton")));
            // Index 2 is the map page, the third tab; HistoryButton's panel keeps it hidden until
            // BackButton.
            Assert.False(ui.m_MainPage[2].activeSelf);
            Assert.True(run.Until(() => run.Click("BackButton")));
            Assert.True(ui.m_MainPage[2].activeSelf);
            Assert.False(Find("MissionHistory").activeSelf);
            Assert.DoesNotContain("BackButton", run.Screen());
            MainUI.CanGotoOtherPage = false; // as guide 3 does while it runs
            Assert.True(run.Until(() => run.Click("StoreTab")));
            Assert.Contains("Please finish the tutorial first.", run.Screen());
            // The blocked switch leaves the map tab marked.
            Assert.True(ui.m_PageSelectMark[2].activeSelf);
        }
    }

    [Fact]
    public void NoAnswerOffersARetryThatSendsTheRequestAgain()
    {
        int calls = 0;
        // calls counts every protocol call, so only the run's first call throws. Tamper runs after
        // the handler, so that first login_none has already made a player; Handle turns the throw
        // into a 500 answer, and the retry sends login_none again.
        using (var run = new GameRun(r => r.Server.Tamper = c => { if (calls++ == 0) throw new Exception("no answer"); }))
        {
            Guest(run);
            Assert.True(run.Until(() => run.Screen().Contains("Network error")));
            Assert.True(run.Tap("EnterBtn"));
            AtMain(run);
            Assert.Equal(2, run.Requests.Count(r => r.Contains("login_none")));
        }
    }

    [Fact]
    public void UnsuccessfulAnswerGoesBackToLoginWithTheSessionReset()
    {
        using (var run = new GameRun())
        {
            run.LoginAs(100001, "alice-pass");
            // Only guide_save's answer is marked unsuccessful, and Send sends that face once the
            // player is logged in.
            Answer(run, "guide_save", b => b.successful = false);
            Send();
            Assert.True(run.Until(() => run.Screen().Contains("The server is not available right now.")));
            Assert.True(run.Tap("EnterBtn"));
            AtLogin(run);
            Assert.Equal(" ", NetworkClient.Instance.Session);
            Assert.Equal(0, NetworkClient.Instance.SessionTag);
        }
    }

    [Fact]
    public void KickedFacebookPlayerIsLoggedOutBackToLogin()
    {
        using (var run = new GameRun())
        {
            AtLogin(run);
            Assert.True(run.Tap("FacebookLoginBtn"));
            AtMain(run);
            // A different stored session makes guide_save fail the session check. Because a
            // session is still set, Protocol answers state 2001 rather than a failure, and the
            // test expects the Facebook log-in to be undone.
            run.Server.State.players.Last().session = "signed in on another device";
            Send();
            Assert.True(run.Until(() => run.Screen().Contains("signed in on another device")));
            Assert.True(run.Tap("EnterBtn"));
            AtLogin(run);
            Assert.False(PlayerPrefs.HasKey("FbId"));
            Assert.False(FB.IsLoggedIn);
            Assert.Contains("FacebookLoginBtn", run.Screen());
        }
    }

    [Fact]
    public void NeedCloseShowsItsPopupThenQuits()
    {
        // needClose on the guest's login answer must show its popup. EnterBtn then asks the engine
        // to quit, and the scene stays Login.
        using (var run = new GameRun(r => Answer(r, "login_none", b => b.needClose = true)))
        {
            Guest(run);
            Assert.True(run.Until(() => run.Screen().Contains("no longer supported")));
            Assert.True(run.Tap("EnterBtn"));
            Assert.True(Engine.QuitRequested);
            Assert.Equal("Login", run.Scene);
        }
    }

    [Theory]
    [InlineData(2105, "The server is not available right now.")]
    [InlineData(2106, "This version has expired.")]
    [InlineData(2002, null)]
    public void LoginStatesShowTheirPopupOthersOnlyEndLoading(int state, string popup)
    {
        // backStr is replaced by a bean holding only state. 2002 is WrongPass in GameServer and is
        // expected to end loading with no popup, and no state here may store a Password.
        using (var run = new GameRun(r => Answer(r, "login_none", b => b.backStr = "{\"state\":" + state + "}")))
        {
            Guest(run);
            Assert.True(run.Until(() => run.Requests.Any(r => r.Contains("login_none")) && !Find("LoadingOverlay").activeSelf));
            // A wait that never succeeds gives a late popup time to show before the checks.
            run.Until(() => false, 0.2f);
            if (popup != null) Assert.Contains(popup, run.Screen());
            else Assert.DoesNotContain("RightBtn", run.Screen());
            Assert.Equal("Login", run.Scene);
            Assert.False(PlayerPrefs.HasKey("Password"));
        }
    }

    [Theory]
    [InlineData(false, "Facebook login failed.")]
    [InlineData(true, "Facebook is not available")]
    public void AutomaticFacebookLogInThatFailsFallsBackToTheLoginButtons(bool facebookDown, string popup)
    {
        // A first run logs in with Facebook. On the next start the device tries Facebook by
        // itself, and either the session file is gone or FB.NextResult makes Facebook fail. The
        // test expects the popup, loading to end and, after EnterBtn, the login buttons with FbId
        // cleared.
        string data;
        using (var run = new GameRun())
        {
            AtLogin(run);
            Assert.True(run.Tap("FacebookLoginBtn"));
            AtMain(run);
            data = run.Data;
        }
        // the device's Facebook session was lost, or Facebook does not start
        using (var run = new GameRun(r => { if (facebookDown) FB.NextResult = new FakeOutcome(); else File.Delete(Path.Combine(r.Data, "facebook_session.txt")); }, data))
        {
            Assert.True(run.Until(() => run.Screen().Contains(popup), 10));
            Assert.False(Find("LoadingOverlay").activeSelf);
            Assert.True(run.Tap("EnterBtn"));
            Assert.True(run.Until(() => run.Screen().Contains("FacebookLoginBtn")));
            Assert.False(PlayerPrefs.HasKey("FbId"));
        }
    }

    [Fact]
    public void GZipStreamWritesWhatAnyGzipReaderReadsAndReadsRealDeflate()
    {
        // The text "0,1,...,19999," is 108,890 bytes: 10 one-digit numbers take 2 bytes each, 90
        // take 3, 900 take 4, 9,000 take 5 and 10,000 take 6.
        byte[] text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(0, 20000).Select(i => i + ",")));
        var packed = new MemoryStream();
        using (var gz = new Unity.IO.Compression.GZipStream(packed, Unity.IO.Compression.CompressionMode.Compress, true)) gz.Write(text, 0, text.Length);
        var read = new MemoryStream();
        new System.IO.Compression.GZipStream(new MemoryStream(packed.ToArray()), System.IO.Compression.CompressionMode.Decompress).CopyTo(read);
        Assert.Equal(text, read.ToArray());

        var real = new MemoryStream();
        // Disposing System's writer finishes the gzip data before real.ToArray, and leaveOpen true
        // keeps real usable.
        using (var gz = new System.IO.Compression.GZipStream(real, System.IO.Compression.CompressionLevel.Optimal, true)) gz.Write(text, 0, text.Length);
        read = new MemoryStream();
        new Unity.IO.Compression.GZipStream(new MemoryStream(real.ToArray()), Unity.IO.Compression.CompressionMode.Decompress, false).CopyTo(read);
        Assert.Equal(text, read.ToArray());
    }
}
