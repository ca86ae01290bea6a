// Stands in for the game server's mission faces: vote_works (pairs to vote on, votes and the vote power), rank_list and game_info types 1, 2 and 5.
// The stand-in holds no mission tables: every mission's designs may be paired for voting and featured.
using System.Text.Json;

namespace GameServerStub;

public sealed class GameInfoReq { public int type; public long valueId; public long[] ids = []; }
public sealed class RankReq { public bool needMonth; }
public sealed class VoteReq { public bool isGetList; public int getCount, missionId; public long doneWorkId, disWorkId; }

public sealed partial class GameServer
{
    /// <summary>As UtilsConfig row 1: every VotePowerTimes votes give VotePowerNums keys, up to PowerLimit.</summary>
    public const int VotePowerTimes = 5, VotePowerNums = 1, PowerLimit = 20;
    /// <summary>game_info types other than 1, 2 and 5 (the social faces set it).</summary>
    public Func<Call, object> GameInfoSocial;

    partial void AddMissionFaces()
    {
        Faces["game_info"] = c =>
        {
            var r = c.Req<GameInfoReq>();
            if (r.type == 1) return new { players = r.ids.Select(State.Player).Where(p => p != null).Select(PlayerBean).ToArray() };
            if (r.type == 2) return new { designs = State.designs.Where(d => r.ids.Contains(d.designId)).ToArray() };
            if (r.type != 5) return GameInfoSocial?.Invoke(c);
            // top designs of the missions asked (all missions when none), each with its author at the same index (none where
            // the author's account is gone)
            var top = State.designs.Where(d => r.ids.Length == 0 || r.ids.Contains(d.missionId)).OrderByDescending(d => d.star).ThenByDescending(d => d.worth).ToArray();
            return new { designs = top, players = top.Select(d => State.Player(d.userId) is Player p ? PlayerBean(p) : null).ToArray() };
        };
        Faces["vote_works"] = c =>
        {
            var r = c.Req<VoteReq>();
            var mine = State.votes.Where(v => v.userId == c.Player.userId).ToList();
            if (r.isGetList)
            {
                var seen = mine.SelectMany(v => Ids(v.disWorksId)).ToHashSet();
                var pairs = State.designs.Where(d => d.userId != c.Player.userId).GroupBy(d => d.missionId)
                    .SelectMany(g => g.SelectMany(a => g.Where(b => b.designId > a.designId).Select(b => (a, b))))
                    .Where(p => !seen.Contains(Pair(p.a.designId, p.b.designId))).Take(Math.Max(1, r.getCount / 2));
                return new { votes = pairs.Select(p => new { p.a.missionId, disWorksId = JsonSerializer.Serialize(p.a, Json), doneWorksId = JsonSerializer.Serialize(p.b, Json) }).ToArray(), times = Times(mine), power = 0 };
            }
            Design done = State.designs.FirstOrDefault(d => d.designId == r.doneWorkId), dis = State.designs.FirstOrDefault(d => d.designId == r.disWorkId);
            var row = mine.FirstOrDefault(v => v.missionId == r.missionId);
            if (done == null || dis == null || done.missionId != r.missionId || dis.missionId != r.missionId || done.userId == c.Player.userId || dis.userId == c.Player.userId
                || row != null && Ids(row.disWorksId).Contains(Pair(done.designId, dis.designId))) return new { done = false };
            if (row == null) State.votes.Add(row = new Vote { userId = c.Player.userId, missionId = r.missionId, disWorksId = "[]", doneWorksId = "[]" });
            row.disWorksId = JsonSerializer.Serialize(Ids(row.disWorksId).Append(Pair(done.designId, dis.designId)));
            row.doneWorksId = JsonSerializer.Serialize(Ids(row.doneWorksId).Append(done.designId.ToString()));
            int times = Times(mine.Append(row).Distinct()), power = times % VotePowerTimes == 0 ? VotePowerNums : 0;
            c.Player.power = Math.Max(c.Player.power, Math.Min(c.Player.power + power, PowerLimit));
            return new { done = true, user1 = PlayerBean(State.Player(done.userId)), user2 = PlayerBean(State.Player(dis.userId)), times, power };
        };
        Faces["rank_list"] = c =>
        {
            var r = c.Req<RankReq>();
            // month: the stars the player's designs got in the calendar month before the server's
            var last = DateTimeOffset.FromUnixTimeMilliseconds(Now).UtcDateTime.AddMonths(-1);
            var month = State.players.Select(x => (x, s: State.designs.Where(d => d.userId == x.userId && DateTimeOffset.FromUnixTimeMilliseconds(d.time).UtcDateTime is var t && t.Year == last.Year && t.Month == last.Month).Sum(d => d.star)))
                .Where(m => r.needMonth && m.s > 0).OrderByDescending(m => m.s).ToArray();
            return new
            {
                exps = State.players.OrderByDescending(x => x.exp).Select(PlayerBean).ToArray(),
                stars = State.players.OrderByDescending(x => x.stars).Select(PlayerBean).ToArray(),
                friends = c.Player.friends.Select(State.Player).Where(f => f != null).Select(PlayerBean).ToArray(),
                month = month.Select(m => PlayerBean(m.x)).ToArray(),
                mStars = month.Select(m => m.s).ToArray(),
            };
        };
    }

    static string Pair(long a, long b) => Math.Min(a, b) + "|" + Math.Max(a, b);
    static string[] Ids(string json) => string.IsNullOrEmpty(json) ? [] : JsonSerializer.Deserialize<string[]>(json);
    static int Times(IEnumerable<Vote> votes) => votes.Sum(v => Ids(v.doneWorksId).Length);
}
