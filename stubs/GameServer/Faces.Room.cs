// Stands in for the game server's room faces: design_related (type 1 registers a finished design and answers the mission's
// prize and key cost from the Mission and MissionPrize tables; type 2 publishes it to the circle and pays them, once) and
// buy_some type 4 (a list of furniture bought at once, priced from the Furniture table).
namespace GameServerStub;

public sealed class DesignReq { public int type; public string text; public Design design; }

public sealed partial class GameServer
{
    partial void AddRoomFaces()
    {
        BuyList = (c, r) =>
        {
            var rows = (r.ids ?? new()).Select(id => MetaRow("Furniture", (int)id)).ToList();
            int cash = rows.Sum(f => (int)float.Parse(f[15])), diamond = rows.Sum(f => (int)float.Parse(f[16]));
            var p = c.Player;
            if (p.cash < cash || p.diamond < diamond) { c.Back.state = NoFunds; return new { }; }
            p.cash -= cash; p.diamond -= diamond;
            var stocks = r.ids.GroupBy(id => (int)id).Select(g => new Stock { itemId = g.Key, itemCount = g.Count(), time = Now }).ToList();
            foreach (var s in stocks)
            {
                var own = p.items.FirstOrDefault(x => x.itemId == s.itemId);
                if (own == null) p.items.Add(own = new Stock { itemId = s.itemId });
                own.itemCount += s.itemCount; own.time = Now;
            }
            return new { addReward = new { cash = 0, diamond = 0, power = 0, exp = 0, star = 0, stocks }, delReward = new { cash, diamond, power = 0, exp = 0, star = 0, stocks = new Stock[0] } };
        };
        Faces["design_related"] = c =>
        {
            var r = c.Req<DesignReq>();
            var p = c.Player;
            var d = r.type == 1 ? r.design : State.designs.FirstOrDefault(x => x.designId == r.design?.designId && x.userId == p.userId);
            if (d == null || d.missionId == 0 || MetaRow("Mission", d.missionId) is not { } m) return new { state = false };
            var prize = MetaRow("MissionPrize", int.Parse(m[29]));
            var add = new { cash = int.Parse(prize[3]), diamond = int.Parse(prize[2]), power = int.Parse(prize[4]), exp = 0, star = 0, stocks = new Stock[0] };
            var del = new { cash = 0, diamond = 0, power = int.Parse(m[28]), exp = 0, star = 0, stocks = new Stock[0] };
            long contentId = 0;
            if (r.type == 1)
            {
                d.designId = State.designs.Max(x => x.designId) + 1;
                d.userId = p.userId; d.time = Now;
                State.designs.Add(d);
                if (!p.missId.Contains(d.missionId)) p.missId.Add(d.missionId);
            }
            else if (!State.contents.Any(x => x.type == 1 && x.valueId == d.designId))
            {
                contentId = State.contents.Max(x => x.contentId) + 1;
                State.contents.Add(new Content { contentId = contentId, valueId = d.designId, attachId = d.missionId, userId = p.userId, type = 1, time = Now, text = r.text, path = d.path });
                p.cash += add.cash; p.diamond += add.diamond; p.power += add.power - del.power;
            }
            else return new { state = false };
            return new { state = true, d.designId, contetnId = contentId, addReward = add, delReward = del, lvReward = "" };
        };
    }
}
