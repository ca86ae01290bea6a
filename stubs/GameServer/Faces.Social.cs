// Stands in for the game server's social faces: friends (friend_edit), the friends' circle (content_related), its
// comments, likes and shares (reply_related), the profile edits (show_edit) and game_info types 3 (design ids) and 4 (stocks).
using System.Text.Json;

namespace GameServerStub;

public sealed class FriendReq { public int type; public long userId; }
public sealed class ContentReq { public int type; public bool down, self; public long userId, time; public long[] ids = []; }
public sealed class ReplyReq { public int type; public Reply reply = new(); }
public sealed class ShowReq { public int type; public string info; }

public sealed partial class Player
{
    /// <summary>Players met lately (unfollowed), newest first.</summary>
    public List<long> history = new();
}

public sealed partial class GameServer
{
    object[] Beans(IEnumerable<long> ids) => ids.Select(State.Player).Where(f => f != null).Select(PlayerBean).ToArray();
    bool Liked(Player p, long contentId) => State.replies.Any(r => r.contentId == contentId && r.userId == p.userId && r.type == 1);
    string Str(object o) => JsonSerializer.Serialize(o, Json);

    partial void AddSocialFaces()
    {
        // game_info types 3 (a player's design ids) and 4 (a player's stocks)
        GameInfoSocial = c => c.Req<GameInfoReq>() is var r && r.type == 3 ? (object)new { ids = State.designs.Where(d => d.userId == r.valueId).Select(d => d.designId).ToArray() }
            : r.type == 4 ? new { stocks = State.Player(r.valueId)?.items.ToArray() ?? [] } : null;
        Faces["friend_edit"] = c =>
        {
            var r = c.Req<FriendReq>(); var p = c.Player; var other = State.Player(r.userId);
            switch (r.type)
            {
                case 1: return new { state = 1, friends = Beans(p.friends), fbFriends = FbFriends(p).Select(PlayerBean).ToArray() };
                case 2 when other != null && other != p:
                    if (!p.friends.Contains(other.userId)) p.friends.Add(other.userId);
                    p.history.Remove(other.userId); // followed again: no longer only met
                    return new { state = 1, newFriend = PlayerBean(other) };
                case 3 when p.friends.Remove(r.userId):
                    p.history.Remove(r.userId); p.history.Insert(0, r.userId);
                    return new { state = 1 };
                case 4: return new { state = 1, recoms = State.players.Where(o => o != p).OrderByDescending(o => o.exp).Select(o => o.userId).ToArray() };
                case 5: return new { state = 1, history = Beans(p.history) };
            }
            return new { state = 0 };
        };
        Faces["content_related"] = c =>
        {
            var r = c.Req<ContentReq>(); var p = c.Player;
            var posts = State.contents.Where(x => x.type != 2).OrderByDescending(x => x.time);
            switch (r.type)
            {
                case 1:
                    var got = r.ids.Select(id => State.contents.FirstOrDefault(x => x.contentId == id)).Where(x => x != null).ToList();
                    return new { contents = got.Select(Str).ToArray(), liked = got.Where(x => Liked(p, x.contentId)).Select(x => x.contentId).ToArray() };
                case 2:
                    // the older page is asked with the last id it holds as "time"; the feed holds the posts of the player's
                    // circle (its own, the players it follows, its Facebook friends), the only ones the game keeps
                    var circle = FbFriends(p).Select(f => f.userId).Concat(p.friends).Append(p.userId).ToHashSet();
                    var ids = r.self ? posts.Where(x => x.userId == r.userId)
                        : (r.down ? posts.Where(x => x.time > r.time) : posts.Where(x => x.contentId < r.time)).Where(x => circle.Contains(x.userId));
                    return new { ids = ids.Select(x => x.contentId).Take(r.self ? 1000 : 10).ToArray() };
                case 3:
                    var placards = State.contents.Where(x => x.type == 2).OrderByDescending(x => x.time).ToList();
                    return new
                    {
                        placards = placards.Select(Str).ToArray(),
                        contents = Beans(placards.Select(x => x.userId).Distinct()).Select(Str).ToArray(),
                        liked = placards.Where(x => Liked(p, x.contentId)).Select(x => x.contentId).ToArray(),
                    };
            }
            return new { };
        };
        Faces["reply_related"] = c =>
        {
            var r = c.Req<ReplyReq>(); var p = c.Player; var a = r.reply;
            var post = State.contents.FirstOrDefault(x => x.contentId == a.contentId);
            if (r.type == 1)
                return new { replys = State.replies.Where(x => x.contentId == a.contentId && x.type == a.type && x.replyId > a.replyId).OrderBy(x => x.replyId).Take(20).Select(Str).ToArray() };
            if (post == null) return new { state = 0 };
            if (r.type == 3)
            {
                if (State.replies.RemoveAll(x => x.replyId == a.replyId && x.userId == p.userId && x.type == 2) > 0) post.replys--;
                return new { state = 1 };
            }
            var old = State.replies.FirstOrDefault(x => x.contentId == post.contentId && x.userId == p.userId && x.type == 1);
            if (a.type == 1 && old != null) { State.replies.Remove(old); post.likes--; return new { state = 1 }; } // a like again takes it back
            State.replies.Add(new Reply
            {
                replyId = State.replies.Select(x => x.replyId).DefaultIfEmpty().Max() + 1, contentId = post.contentId, userId = p.userId,
                type = a.type, time = Now, text = a.text, name = p.name, fbid = p.fbid, path = p.path,
            });
            if (a.type == 1) post.likes++; else if (a.type == 2) post.replys++; else post.shares++;
            return new { state = 1 };
        };
        Faces["show_edit"] = c =>
        {
            var r = c.Req<ShowReq>();
            if (string.IsNullOrWhiteSpace(r.info)) return new { state = 0 };
            if (r.type == 1) c.Player.path = r.info; else c.Player.name = r.info;
            return new { state = 1 };
        };
    }
}
