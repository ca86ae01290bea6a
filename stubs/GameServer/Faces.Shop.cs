// Stands in for the game server's shop faces: buy_some (furniture for cash or diamonds, cash or keys for diamonds, priced
// from the Furniture and ShopConvert tables the game ships) and order_check (a store receipt credited once, from ShopRecharge).
using System.Text.Json;

namespace GameServerStub;

public sealed class DealReq { public int shopId, shopType; public List<long> ids; }
public sealed class OrderReq { public string payInfo; public float realCost; public int shopId; }

public sealed partial class GameServer
{
    /// <summary>buy_some refused: goods not in the tables, or not enough cash or diamonds.</summary>
    public const int NoFunds = 2004;
    /// <summary>buy_some shopType 4 (a list of furniture; the room faces set it).</summary>
    public Func<Call, DealReq, object> BuyList;
    /// <summary>How many more order_check calls answer state 3 (the store's verification cannot be reached); tests set it.</summary>
    public int OrderChecksBusy;

    /// <summary>The row of a table the game ships whose id (column 1) is id, or null.</summary>
    static string[] MetaRow(string name, int id) => MetaTable(name).FirstOrDefault(f => f[1] == id.ToString());

    partial void AddShopFaces()
    {
        Faces["buy_some"] = c =>
        {
            var r = c.Req<DealReq>();
            if (r.shopType == 4) return BuyList?.Invoke(c, r);
            int cash = 0, diamond = 0, power = 0, cost = 0, item = 0;
            if (r.shopType == 2 && MetaRow("Furniture", r.shopId) is { } f) (item, cash, diamond) = (r.shopId, (int)float.Parse(f[15]), (int)float.Parse(f[16]));
            else if (r.shopType is 1 or 3 && MetaRow("ShopConvert", r.shopId) is { } g && g[2] == (r.shopType == 3 ? "1" : "2"))
                (cost, cash, power) = (int.Parse(g[4]), r.shopType == 3 ? int.Parse(g[3]) : 0, r.shopType == 1 ? int.Parse(g[3]) : 0);
            else { c.Back.state = NoFunds; return new { }; }
            var p = c.Player;
            // furniture costs its cash and diamond prices; a convert costs diamonds and gives cash or keys
            int delCash = item != 0 ? cash : 0, delDiamond = item != 0 ? diamond : cost;
            if (p.cash < delCash || p.diamond < delDiamond) { c.Back.state = NoFunds; return new { }; }
            p.cash -= delCash; p.diamond -= delDiamond;
            var stocks = new List<Stock>();
            if (item != 0)
            {
                var s = p.items.FirstOrDefault(x => x.itemId == item);
                if (s == null) p.items.Add(s = new Stock { itemId = item });
                s.itemCount++; s.time = Now;
                stocks.Add(new Stock { itemId = item, itemCount = 1, time = Now });
            }
            else { p.cash += cash; p.power += power; }
            return new
            {
                addReward = new { cash = item != 0 ? 0 : cash, power, diamond = 0, exp = 0, star = 0, stocks },
                delReward = new { cash = delCash, diamond = delDiamond, power = 0, exp = 0, star = 0, stocks = new Stock[0] },
            };
        };
        // 1 credited (newCount: diamonds added), 2 receipt refused, 3 try again later, 5 already credited (newCount: the total)
        Faces["order_check"] = c =>
        {
            var r = c.Req<OrderReq>();
            var p = c.Player;
            if (OrderChecksBusy > 0) { OrderChecksBusy--; return new { state = 3, newCount = 0 }; }
            string id = null;
            try { id = JsonDocument.Parse(r.payInfo ?? "").RootElement.GetProperty("TransactionID").GetString(); } catch (Exception) { }
            if (string.IsNullOrWhiteSpace(id) || MetaRow("ShopRecharge", r.shopId) is not { } goods || Math.Abs(float.Parse(goods[2]) - r.realCost) > 0.001f)
                return new { state = 2, newCount = 0 };
            if (State.orders.Any(o => o.payInfo == id)) return new { state = 5, newCount = p.diamond };
            int add = int.Parse(goods[3]) + (p.rechs.Contains(r.shopId) ? 0 : int.Parse(goods[4]));
            p.diamond += add;
            p.rechs.Add(r.shopId);
            State.orders.Add(new Order { orderId = State.orders.Count + 1, userId = p.userId, time = Now, shopId = r.shopId, state = 1, payInfo = id, realCost = r.realCost });
            return new { state = 1, newCount = add };
        };
    }
}
