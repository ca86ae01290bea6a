// Stands in for the game server's face handlers (designserver/<face>): each reads its request bean and answers its response bean.
using System.Text.Json;

namespace GameServerStub;

public sealed class LoginReq { public string pass, token, fbid, deviceId; public int type; }
public sealed class GuideReq { public int tag; public string msg; }

public sealed partial class GameServer
{
    public const int Ok = 9527, WrongPass = 2002, FbidTaken = 2003;

    void AddFaces()
    {
        Faces["login_none"] = c => LoginBack(NewPlayer(c.Req<LoginReq>()), c);
        Faces["login_account"] = c =>
        {
            var r = c.Req<LoginReq>();
            if (r.type == 1002) return LoginBack(State.PlayerByFbid(r.fbid) ?? NewPlayer(r), c);
            return c.Player != null && c.Player.pass == r.pass ? LoginBack(c.Player, c) : new { state = WrongPass };
        };
        Faces["login_bind"] = c =>
        {
            var r = c.Req<LoginReq>();
            if (c.Player == null || c.Player.pass != r.pass || string.IsNullOrWhiteSpace(r.fbid)) return new { state = WrongPass };
            var other = State.PlayerByFbid(r.fbid);
            if (other != null && other != c.Player) return new { state = FbidTaken };
            c.Player.fbid = r.fbid;
            return LoginBack(c.Player, c);
        };
        Faces["guide_save"] = c =>
        {
            var r = c.Req<GuideReq>();
            if (r.tag == 0 && r.msg?.Length >= 10) c.Player.guide = r.msg; // other tags only report a step ("9527")
            return new { state = Ok };
        };
    }

    Player NewPlayer(LoginReq r)
    {
        var p = JsonSerializer.Deserialize<Player>(JsonSerializer.Serialize(State.newPlayer, Json), Json);
        p.userId = State.players.Count == 0 ? 100001 : State.players.Max(x => x.userId) + 1;
        p.name = "Guest" + p.userId;
        p.pass = Convert.ToHexString(Guid.NewGuid().ToByteArray())[..12].ToLowerInvariant();
        p.deviceId = r.deviceId;
        if (r.type == 1002 && !string.IsNullOrWhiteSpace(r.fbid)) p.fbid = r.fbid;
        State.players.Add(p);
        return p;
    }

    object LoginBack(Player p, Call c)
    {
        c.Player = p;
        p.session = Guid.NewGuid().ToString("N");
        return new { state = Ok, p.session, userData = UserData(p) };
    }

    /// <summary>UserDataBean of a player; arrays are never null.</summary>
    public object UserData(Player p) => new
    {
        p.userId, p.name, p.pass, p.type, p.exp, p.power, p.cash, p.diamond, p.stars,
        designs = State.designs.Count(d => d.userId == p.userId),
        p.items, p.guide, p.missId,
        friends = p.friends.Select(State.Player).Where(f => f != null).Select(PlayerBean).ToArray(),
        fbFriends = FbFriends(p).Select(PlayerBean).ToArray(),
        p.signs, p.rechs, p.cardBuy, p.cardGet, p.cardHold, p.path,
    };

    /// <summary>A player's Facebook friends: for a player signed in with Facebook, every other player who is.</summary>
    public IEnumerable<Player> FbFriends(Player p) => string.IsNullOrWhiteSpace(p.fbid) ? [] : State.players.Where(f => f != p && !string.IsNullOrWhiteSpace(f.fbid));

    /// <summary>PlayerBean of a player.</summary>
    public object PlayerBean(Player p) => new { p.userId, p.exp, p.cash, p.diamond, stars = (float)p.stars, works = State.designs.Count(d => d.userId == p.userId), p.fbid, p.name, p.path };
}
