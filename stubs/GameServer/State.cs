// Stands in for the game server's database: the in-memory state, seeded from seed.json (field names as in the game's beans).
namespace GameServerStub;

public sealed partial class ServerState
{
    /// <summary>Template for a newly registered player (userId, name, pass, session are filled in).</summary>
    public Player newPlayer = new();
    public List<Player> players = new();
    public List<Design> designs = new();
    public List<Content> contents = new();
    public List<Reply> replies = new();
    public List<Mail> mails = new();
    public List<Vote> votes = new();
    public List<Order> orders = new();

    public Player Player(long userId) => players.FirstOrDefault(p => p.userId == userId);
    public Player PlayerByFbid(string fbid) => string.IsNullOrWhiteSpace(fbid) ? null : players.FirstOrDefault(p => p.fbid == fbid);
}

public sealed class Stock { public int itemId, itemCount; public long time; }

public sealed partial class Player
{
    public long userId;
    public string name, pass, fbid = "", deviceId, guide = "0000000000:0000000", path = "9527";
    public int type, exp, power, cash, diamond, stars, cardBuy, cardGet, cardHold;
    public List<Stock> items = new();
    public List<int> missId = new(), rechs = new();
    public List<long> friends = new();
    public int[] signs = new int[31];
    /// <summary>Current session; a new log-in replaces it (the older one is then "kicked").</summary>
    public string session;
}

public sealed class Design { public long designId, userId, time; public int missionId, star, userStar, worth; public string path; public List<Stock> items = new(); }
public sealed class Content { public long contentId, valueId, attachId, userId; public int type; public long time; public string text, path; public int likes, replys, shares; }
public sealed class Reply { public long replyId, contentId, userId; public int type; public long time; public string text, name, fbid, path; }
public sealed class Mail { public int type, state; public long mailId, userId, designId, time; public string reward, text, path; }
public sealed class Vote { public long userId; public int missionId; public string disWorksId, doneWorksId; }
public sealed class Order { public long orderId, userId, time; public int shopId, state; public string payInfo; public float realCost; }
