// Stands in for the game server's mail box (mail_edit) and daily rewards (notice_sign: check-in and month card), with the
// rewards, and the level prizes of the exp they bring, read from the same tables the game ships (Meta/*.txt beside the server).
using System.Text.Json;

namespace GameServerStub;

public sealed class MailReq { public int type, mailId; }
public sealed class MailReward { public int power, exp, cash, diamond, star; public List<Stock> stocks = new(); }

public sealed partial class GameServer
{
    /// <summary>A table's rows, split on tabs (column 0 is the row number).</summary>
    public static string[][] MetaTable(string name) =>
        File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Meta", name + ".txt")).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();

    partial void AddMailFaces()
    {
        Faces["mail_edit"] = c =>
        {
            var r = c.Req<MailReq>();
            var mail = State.mails.FirstOrDefault(m => m.userId == c.Player.userId && m.mailId == r.mailId);
            MailReward reward = null;
            if (r.type == 2 && mail?.state == 0) // read: its reward is granted once
            {
                mail.state = 2;
                if (!string.IsNullOrEmpty(mail.reward)) Grant(c.Player, reward = JsonSerializer.Deserialize<MailReward>(mail.reward, Json));
            }
            if (r.type == 3 && mail != null) State.mails.Remove(mail);
            var mails = State.mails.Where(m => m.userId == c.Player.userId).ToList();
            return new
            {
                mails = mails.Select(m => new { m.type, m.state, m.mailId, m.userId, m.designId, m.time, reward = m.reward ?? "", text = m.text ?? "", path = m.path ?? "" }),
                reward,
                designs = State.designs.Where(d => mails.Any(m => m.type == 1 && m.designId == d.designId)).Select(d => JsonSerializer.Serialize(d, Json)),
            };
        };
        Faces["notice_sign"] = c =>
        {
            var p = c.Player;
            var now = DateTimeOffset.FromUnixTimeMilliseconds(Now).UtcDateTime;
            int today = (int)(Now / 86400000);
            var reward = new MailReward();
            if (c.Req<MailReq>().type == 2) // the month card's daily diamonds, while the card runs
            {
                if (today < p.cardBuy || today >= p.cardBuy + p.cardHold || p.cardGet == today) return new { };
                reward.diamond = int.Parse(MetaTable("UtilsConfig")[0][29]); // MonthPrice
                p.cardGet = today;
            }
            else // today's check-in: even months from NoticeSignDouble, odd months from NoticeSign
            {
                if (p.signs[now.Day - 1] == 1) return new { };
                var row = MetaTable(now.Month % 2 == 0 ? "NoticeSignDouble" : "NoticeSign").First(f => int.Parse(f[1]) == now.Day).Select(int.Parse).ToArray();
                (reward.diamond, reward.cash, reward.power) = (row[2], row[3], row[4]);
                reward.stocks = row[5..].TakeWhile(id => id != 0).Select(id => new Stock { itemId = id, itemCount = 1, time = Now }).ToList();
                p.signs[now.Day - 1] = 1;
            }
            Grant(p, reward);
            return new { reward };
        };
    }

    void Grant(Player p, MailReward r)
    {
        int before = p.exp;
        (p.power, p.exp, p.cash, p.diamond, p.stars) = (p.power + r.power, p.exp + r.exp, p.cash + r.cash, p.diamond + r.diamond, p.stars + r.star);
        foreach (var s in r.stocks)
        {
            var held = p.items.FirstOrDefault(i => i.itemId == s.itemId);
            if (held == null) p.items.Add(new Stock { itemId = s.itemId, itemCount = s.itemCount, time = s.time });
            else held.itemCount += s.itemCount;
        }
        // each level the exp reached brings its LevelPrize row, as the game's level-up popups credit it on the device:
        // diamonds, cash, keys and five of each furniture, for levels up to UtilsConfig's LevelLimit
        int limit = int.Parse(MetaTable("UtilsConfig")[0][4]);
        foreach (var f in MetaTable("LevelPrize").Where(f => int.Parse(f[2]) <= limit && before < int.Parse(f[3]) && int.Parse(f[3]) <= p.exp))
            Grant(p, new MailReward
            {
                diamond = int.Parse(f[4]), cash = int.Parse(f[5]), power = int.Parse(f[6]),
                stocks = f[7].Split(',').Select(id => new Stock { itemId = int.Parse(id), itemCount = 5, time = Now }).ToList(),
            });
    }
}
