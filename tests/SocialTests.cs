/*
 * These tests drive the friends, circle feed and profile screens as player 100001, checking both
 * the screen text and the server's Player and Content records. Start runs the seed callback on the
 * server state before login, so seeded players, follows and posts already exist when the client
 * first asks for them. Press taps named buttons one after another and fails with the button's
 * name. PressIn keeps retrying until it can click the named button inside the row holding the
 * given text. Server objects taken before an action are read afterwards to see the server's change
 * directly.
 */
using System.Linq;
using GameServerStub;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// Passing null skips seeding, and the run logs in with the stock seed.
    /// </summary>
    static GameRun Start(System.Action<ServerState> seed = null)
    {
        var run = new GameRun();
        seed?.Invoke(run.Server.State);
        run.LoginAs(100001, "alice-pass");
        return run;
    }
    static Player Alice(GameRun run) => run.Server.State.Player(100001);
    // taps as a person does, once the screen takes taps again (input is off while a request is out)
    static void Press(GameRun run, params string[] names) { foreach (string n in names) Assert.True(run.Tap(n), n); }
    /// <summary>
    /// The click sits inside Until, so it waits for the row to load instead of failing at once.
    /// </summary>
    static void PressIn(GameRun run, string text, string name) { Assert.True(run.Until(() => run.ClickIn(text, name)), name); }

    [Fact]
    public void FriendsPageFollowsAndUnfollows()
    {
        // 5000 exp is past the last level, so the level shown is capped at 10.
        using var run = Start(s => s.Player(100002).exp = 5000); // past the last level's exp
        Press(run, "FriendsTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Bruno\"")));
        Assert.Contains("Level: \"10\"", run.Screen());
        Press(run, "PlayersTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Chiara\"")));
        PressIn(run, "Chiara", "FollowButton");
        // Following adds player 100003 to the server's friend list, and the row gains the followed
        // mark.
        Assert.True(run.Until(() => Alice(run).friends.Contains(100003)));
        Assert.Contains("FollowedMark", run.Screen());
        Press(run, "FollowingTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Chiara\"")));
        // unfollow asks twice
        PressIn(run, "Bruno", "UnfollowButton");
        Press(run, "ConfirmButton", "RightBtn");
        Assert.True(run.Until(() => !run.Screen().Contains("PlayerName: \"Bruno\"")));
        // friends holds longs, so the id is written as 100002L for the match.
        Assert.DoesNotContain(100002L, Alice(run).friends);
        Press(run, "PlayersTab");
        // The unfollowed player shows up again on the players tab, under the history title.
        Assert.True(run.Until(() => run.Screen().Contains("HistoryTitle") && run.Screen().Contains("PlayerName: \"Bruno\"")));
    }

    [Fact]
    public void APlayerMetAgainKeepsThePlayersMetBefore()
    {
        // ten players Alice met lately, and ten more to recommend: twenty rows
        using var run = Start(s =>
        {
            // Twenty players get ids 200000 to 200019, and only the first ten are named "Met".
            for (int i = 0; i < 20; i++) s.players.Add(new Player { userId = 200000 + i, name = (i < 10 ? "Met " : "New ") + i, exp = 100 });
            // Player 100001's history starts with those ten ids.
            s.Player(100001).history.AddRange(Enumerable.Range(200000, 10).Select(i => (long)i));
        });
        Press(run, "FriendsTab", "PlayersTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Met 9\"")));
        PressIn(run, "Met 0", "FollowButton");
        Assert.True(run.Until(() => Alice(run).friends.Contains(200000)));
        Press(run, "FollowingTab");
        PressIn(run, "Met 0", "UnfollowButton"); // met again: back to the top of the players met
        Press(run, "ConfirmButton", "RightBtn");
        Assert.True(run.Until(() => !Alice(run).friends.Contains(200000)));
        PressIn(run, "Bruno", "UnfollowButton");
        Press(run, "ConfirmButton", "RightBtn");
        Assert.True(run.Until(() => !Alice(run).friends.Contains(100002)));
        Press(run, "PlayersTab");
        // The two unfollows meet 200000 and 100002 again. 100002 is listed, and "Met 9", the last
        // of the first ten, still shows.
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Bruno\"")));
        Assert.Contains("PlayerName: \"Met 9\"", run.Screen());
    }

    [Fact]
    public void FollowIsRefusedAtTheFriendLimit()
    {
        using var run = Start(s =>
        {
            // The 49 added follows plus the seed's follow of 100002 make 50, so the next follow is
            // refused.
            for (int i = 0; i < 49; i++) { s.players.Add(new Player { userId = 200000 + i, name = "P" + i }); s.Player(100001).friends.Add(200000 + i); }
        });
        Press(run, "FriendsTab", "PlayersTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Chiara\"")));
        PressIn(run, "Chiara", "FollowButton");
        Assert.True(run.Until(() => run.Screen().Contains("You follow as many players as you can.")));
        run.Until(() => false, 0.5f);
        // The refused follow leaves the count at 50 and adds no followed mark.
        Assert.Equal(50, Alice(run).friends.Count);
        Assert.DoesNotContain("FollowedMark", run.Screen());
    }

    [Fact]
    public void CircleShowsFriendsPostsTakesLikesAndComments()
    {
        using var run = Start();
        Press(run, "CircleTab");
        Assert.True(run.Until(() => run.Screen().Contains("Reading corner")));
        string s = run.Screen();
        Assert.Contains("My first room", s);
        Assert.DoesNotContain("Chiara's study", s); // only friends' and own posts
        Assert.Contains("UnlikeButton", s); // the system post Alice liked
        // The server's Content for post 4 is held so its likes and reply count can be read after
        // each action.
        Content post = run.Server.State.contents.First(x => x.contentId == 4);
        PressIn(run, "Reading corner", "LikeButton");
        // A like raises the count from 0 to 1, and the unlike brings it back to 0.
        Assert.True(run.Until(() => post.likes == 1));
        PressIn(run, "Reading corner", "UnlikeButton");
        Assert.True(run.Until(() => post.likes == 0));

        PressIn(run, "Winter Lodge", "LikesList");
        Assert.True(run.Until(() => run.Screen().Contains("LikesPanelTitle: \"Likes\"") && run.Screen().Contains("PlayerName: \"Bruno\"")));
        Press(run, "BackButton");

        PressIn(run, "Reading corner", "CommentButton");
        Assert.True(run.Until(() => run.Screen().Contains("CommentInput")));
        // 201 characters are typed. The input keeps 200 and shows the limit message.
        run.Type("CommentInput", new string('a', 201));
        Assert.True(run.Until(() => run.Screen().Contains("Comments can have at most 200 characters.")));
        Assert.Contains("[input: \"" + new string('a', 200) + "\"]", run.Screen());
        run.Type("CommentInput", "Nice shelves");
        Press(run, "SendButton");
        Assert.True(run.Until(() => run.Screen().Contains("CommentText: \"Nice shelves\"")));
        // Sending a comment raises the post's reply count on the server to 1, and deleting it
        // brings the count back to 0.
        Assert.Equal(1, post.replys);
        // an own comment is deleted after two confirms
        PressIn(run, "Nice shelves", "DeleteCommentButton");
        Press(run, "ConfirmButton", "RightBtn");
        Assert.True(run.Until(() => !run.Screen().Contains("Nice shelves")));
        Assert.Equal(0, post.replys);
    }

    [Fact]
    public void FeedShowsFriendsPostsAfterStrangersPostedMore()
    {
        using var run = Start(s =>
        {
            for (int i = 0; i < 10; i++) // Chiara, whom Alice does not follow, posts ten rooms after the friends' posts
                s.contents.Add(new Content { contentId = 10 + i, valueId = 4, attachId = 1004, userId = 100003, type = 1, time = GameServer.SeedTime - i * 60000, text = "Chiara's room " + i, path = "d4" });
        });
        Press(run, "CircleTab");
        Assert.True(run.Until(() => run.Screen().Contains("Reading corner") && run.Screen().Contains("My first room")));
        // Ten newer posts by the unfollowed player 100003 do not push the friends' posts off the
        // feed, and none of them appear.
        Assert.DoesNotContain("Chiara's room", run.Screen());
    }

    [Fact]
    public void FeedMergesASingleSystemPostAboveThePlayersPosts()
    {
        // Removing content 2 leaves a single system post, which is expected above the player posts
        // in time order.
        using var run = Start(s => s.contents.RemoveAll(x => x.contentId == 2));
        Press(run, "CircleTab");
        Assert.True(run.Until(() => run.Screen().Contains("My first room")));
        string s = run.Screen();
        Assert.True(s.IndexOf("Winter Lodge") < s.IndexOf("Reading corner") && s.IndexOf("Reading corner") < s.IndexOf("My first room"));
        Assert.DoesNotContain("Chiara's study", s);
    }

    [Fact]
    public void FeedPulledPastItsEndLoadsTheOlderPostsEachWithItsLikes()
    {
        // twelve newer posts of Alice's own, with three likes each: the first page holds ten of them, the seed's older posts come with "more"
        using var run = Start(s =>
        {
            // The times rise with id, so Corner 17 is the newest. Of the twelve posts, the first
            // page shows ten, Corner 17 down to Corner 8.
            for (int id = 6; id <= 17; id++)
                s.contents.Add(new Content { contentId = id, valueId = 1, attachId = 1007, userId = 100001, type = 1, time = 1796040000000 + id * 60000, text = "Corner " + id, path = "d1", likes = 3 });
        });
        Press(run, "CircleTab");
        Assert.True(run.Until(() => run.Screen().Contains("\"Corner 17\"")));
        Assert.DoesNotContain("My first room", run.Screen());
        PressIn(run, "Corner 17", "LikeButton"); // its card shows Corner 7 after the pull, which Alice does not like
        // The server's count goes from the seeded 3 to 4.
        Assert.True(run.Until(() => run.Server.State.contents.First(x => x.contentId == 17).likes == 4));
        // The drag is retried inside Until until the list can be dragged past its end, which asks
        // for older posts.
        Assert.True(run.Until(() => Program.Drag("NewsList", 0, 600)));
        Assert.True(run.Until(() => run.Screen().Contains("My first room") && run.Screen().Contains("NoMoreText")));
        // Corner 7 arrives with the pull and shows its own three likes, not the 4 of the post
        // whose card it may reuse.
        Assert.Equal("3", UnityEngine.Object.FindObjectsOfType<PersonLabel>().First(l => l.contentText.text == "Corner 7").likesText.text);
    }

    [Fact]
    public void FeedPulledPastItsEndMergesTheSystemPostLeftByItsTime()
    {
        // a third system post, the newest, takes the top with Sunny Studio's; Winter Lodge's waits for the older posts
        using var run = Start(s =>
        {
            for (int id = 6; id <= 17; id++)
                s.contents.Add(new Content { contentId = id, valueId = 1, attachId = 1007, userId = 100001, type = 1, time = 1796040000000 + id * 60000, text = "Corner " + id, path = "d1" });
            // Content 30 is a type 2 post by 100002, dated a minute before the seed time.
            s.contents.Add(new Content { contentId = 30, valueId = 3, attachId = 1004, userId = 100002, type = 2, time = GameServer.SeedTime - 60000, text = "Family room", path = "d3" });
        });
        Press(run, "CircleTab");
        Assert.True(run.Until(() => run.Screen().Contains("\"Corner 17\"")));
        // The older system post is held back from the first page.
        Assert.DoesNotContain("Winter Lodge", run.Screen());
        Assert.True(run.Until(() => Program.Drag("NewsList", 0, 600)));
        Assert.True(run.Until(() => run.Screen().Contains("My first room") && run.Screen().Contains("NoMoreText")));
        string s = run.Screen();
        // After the pull, the held-back system post is merged into the feed by its time, between
        // the newer and the older player posts.
        Assert.True(s.IndexOf("Reading corner") < s.IndexOf("Winter Lodge") && s.IndexOf("Winter Lodge") < s.IndexOf("My first room"), s);
    }

    [Fact]
    public void OwnProfileRenamesShowsWorksInventoryPhotoMailAndSettings()
    {
        using var run = Start();
        Press(run, "ProfileTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Alice\"") && run.Screen().Contains("My first room")));
        Press(run, "RenameButton");
        run.Type("NameInput", "Alicia");
        Press(run, "RenameOkButton");
        // The rename reaches the server record and the profile name.
        Assert.True(run.Until(() => Alice(run).name == "Alicia" && run.Screen().Contains("PlayerName: \"Alicia\"")));
        Press(run, "ListViewToggle");
        Assert.True(run.Until(() => run.Screen().Contains("WorkButton")));
        Press(run, "InventoryToggle");
        // Splitting on the button name gives three pieces, meaning two furniture buttons in the
        // inventory.
        Assert.True(run.Until(() => run.Screen().Split("FurnitureButton").Length == 3));
        Press(run, "PhotoButton");
        // The photo upload sets the player's path to the user id and stores the file under
        // photo/100001.jpg.
        Assert.True(run.Until(() => Alice(run).path == "100001"));
        Assert.True(run.Server.Uploads.ContainsKey("photo/100001.jpg"));
        Press(run, "SettingButton");
        Assert.True(run.Until(() => run.Screen().Contains("ClearCacheButton")));
        Press(run, "SettingsCloseButton", "MailButton");
        Assert.True(run.Until(() => run.Screen().Contains("MailBoxTitle")));
    }

    [Fact]
    public void OtherProfileFollowsUnfollowsAndOpensADesign()
    {
        using var run = Start();
        Press(run, "FriendsTab");
        Assert.True(run.Until(() => run.Screen().Contains("PlayerName: \"Bruno\"")));
        PressIn(run, "Bruno", "ProfileButton");
        Assert.True(run.Until(() => run.Screen().Contains("ReportButton") && run.Screen().Contains("Reading corner")));
        // cancel on the second confirm keeps the follow
        Press(run, "UnfollowButton", "ConfirmButton", "LeftBtn");
        // After half a second the follow is still there, because the cancel on the second confirm
        // sent nothing.
        run.Until(() => false, 0.5f);
        Assert.Contains(100002L, Alice(run).friends);
        Press(run, "UnfollowButton", "ConfirmButton", "RightBtn");
        // The confirmed unfollow removes 100002 on the server and swaps the button back to follow.
        Assert.True(run.Until(() => !Alice(run).friends.Contains(100002) && run.Screen().Contains("FollowButton")));
        Press(run, "FollowButton");
        Assert.True(run.Until(() => Alice(run).friends.Contains(100002) && run.Screen().Contains("UnfollowButton")));
        PressIn(run, "Reading corner", "PostPicture");
        // Opening a post shows the design with its creator's name and furniture buttons.
        Assert.True(run.Until(() => run.Screen().Contains("CreatorName: \"Bruno\"") && run.Screen().Contains("FurnitureButton")));
        Press(run, "BackButton", "InventoryToggle");
        Assert.True(run.Until(() => run.Screen().Contains("FurnitureButton")));
    }
}
