/*
 * Holds the signed-in player's profile as one lazily created shared instance: experience,
 * currencies, stamina, stars, sign-ins, inventory, cleared levels, friend lists, likes and
 * purchases. Init copies a server UserDataBean into these fields and mirrors the guide progress
 * string into PlayerPrefs, and ReceiveRewardBackdata later applies reward gains and costs. The
 * scalar setters raise their change event only when the value differs, so listeners subscribed
 * before Init are told about the loaded values. CleanData detaches all ten event lists but leaves
 * the stored data in place.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// XLua's Hotfix attribute lets this class's methods be replaced from Lua at runtime.
/// </summary>
[Hotfix]
public class PlayerData
{
    public delegate void ChangedEventHandler ();
    /// <summary>
    /// Created on the first read of Instance; the constructor is public, so other instances can
    /// exist that do not share this state.
    /// </summary>
    static PlayerData s_instance;
    long m_userId;
    public string UserName;
    int m_exp;
    /// <summary>
    /// Level as it was just before the latest Exp change, so comparing OldLv with Level inside an
    /// OnExpChange handler shows whether a level was gained.
    /// </summary>
    int m_oldLv;
    // 玩家经验发生变化
    public event ChangedEventHandler OnExpChange;
    int m_money;
    // 玩家金币发生变化
    public event ChangedEventHandler OnMoneyChange;
    int m_diamond;
    // 玩家钻石发生变化
    public event ChangedEventHandler OnDiamondChange;
    int m_stamina;
    // 玩家体力发生变化
    public event ChangedEventHandler OnStaminaChange;
    float m_star;
    // 玩家星星数量发生变化
    public event ChangedEventHandler OnStarChange;
    /// <summary>
    /// The Signs setter compares this by reference, not by contents.
    /// </summary>
    int[] m_signs;
    // 玩家签到发生变化
    public event ChangedEventHandler OnSignChange;
    public int CardBuy;
    public int CardGet;
    public int CardHold;
    public string Path;
    public bool publicCircle;
    /// <summary>
    /// Keyed by itemId; Init skips items whose itemId is 0.
    /// </summary>
    Dictionary<int, StockBean> m_Inventory;
    // 装修库存
    List<DesignBean> m_Works;
    // 发生装修设计数据变化
    public event ChangedEventHandler OnWorksChange;
    List<int> m_MissId;
    // 玩家关卡进度发生变化
    public event ChangedEventHandler OnMissIdChange;
    List<PlayerBean> m_Friends;
    // 发生好友数据变化
    public event ChangedEventHandler OnFriendsChange;
    List<PlayerBean> m_FbFriends;
    // 发生facebook好友变化
    public event ChangedEventHandler OnFbFriendsChange;
    List<long> m_LikeList;
    List<int> m_GoodsIdList;
    /// <summary>
    /// Characters of the guide progress string; Init resets it to the default pattern, then
    /// replaces it with the server string when one is present.
    /// </summary>
    public char[] stepString;
    /// <summary>
    /// PlayerPrefs keys; entry i receives the value of character i of the guide string.
    /// </summary>
    public List<string> stepName = new List<string> { "step1", "step2", "step3", "step4", "step5", "step6", "step7", "step8", "step9", "step10" };
    public PlayerData ()
    {
        m_Inventory = new Dictionary<int, StockBean> ();
        m_Works = new List<DesignBean> ();
        m_MissId = new List<int> ();
        m_Friends = new List<PlayerBean> ();
        m_FbFriends = new List<PlayerBean> ();
        m_LikeList = new List<long>();
        m_GoodsIdList = new List<int>();
    }

    // -----------单例
    public static PlayerData Instance
    {
        get
        {
            if(s_instance == null)
            {
                s_instance = new PlayerData ();
            }
            return s_instance;
        }
    }

    public long UserId
    {
        get
        {
            return m_userId;
        }
        private set
        {
            m_userId = value;
        }
    }
    public int Exp
    {
        get
        {
            return m_exp;
        }
        set
        {
            // Assigning the current value does nothing, so OldLv and listeners stay untouched.
            if(value != m_exp)
            {
                // Read before m_exp changes, so Level is still computed from the old experience;
                // for example, going from 90 to 120 stores the level for 90.
                OldLv = Level;

                m_exp = value;
                if(null != OnExpChange)
                {
                    OnExpChange ();
                }
            }
        }
    }
    public int OldLv
    {
        get
        {
            return m_oldLv;
        }
        private set
        {
            m_oldLv = value;
        }
    }

    public int Level
    {
        get
        {
            // Walks LevelPrizeMeta entries as GetAll yields them, which must be in ascending
            // order, keeping the last entry whose Exp threshold is at or below the current Exp. It
            // stops at the first higher threshold or at a level above the limit. Starting from
            // level 1 means Exp below every threshold gives 1. With thresholds 0, 100 and 250 and
            // Exp 180, cur becomes level 2 and the loop breaks at 250.
            int levelLimit = UtilsConfigMeta.Get (1).LevelLimit;
            LevelPrizeMeta cur = new LevelPrizeMeta{Levels=1,Exp=0};
            LevelPrizeMeta next =LevelPrizeMeta.Get(levelLimit-1);
            foreach (var i in LevelPrizeMeta.GetAll()) 
            {
                if (i.Levels > levelLimit)
                    break;
                if (Exp >= i.Exp)
                    cur = i;
                else 
                {
                    next = i;
                    break;
                }
            }
            return cur.Levels;
        }
    }

    public int Money
    {
        get
        {
            return m_money;
        }
        set
        {
            if(value != m_money)
            {
                m_money = value;
                if(null != OnMoneyChange)
                {
                    OnMoneyChange ();
                }
            }
        }
    }
    public int Diamond
    {
        get
        {
            return m_diamond;
        }
        set
        {
            if(value != m_diamond)
            {
                m_diamond = value;
                if(null != OnDiamondChange)
                {
                    OnDiamondChange ();
                }
            }
        }
    }
    public int Stamina
    {
        get
        {
            return m_stamina;
        }
        set
        {
            if(value != m_stamina)
            {
                m_stamina = value;
                if(null != OnStaminaChange)
                {
                    OnStaminaChange ();
                }
            }
        }
    }
    public float Star
    {
        get
        {
            return m_star;
        }
        set
        {
            if(value != m_star)
            {
                m_star = value;
                if(null != OnStarChange)
                {
                    OnStarChange ();
                }
            }
        }
    }
    public int[] Signs
    {
        get
        {
            return m_signs;
        }
        set
        {
            // Reference check: editing the same array in place and reassigning it raises no event,
            // while a new array with identical contents does.
            if(value != m_signs)
            {
                m_signs = value;
                if(null != OnSignChange)
                {
                    OnSignChange ();
                }
            }
        }
    }

    // 获取某物品的库存
    public StockBean GetInventory (int furnitureId)
    {
        // A missing id returns a fresh empty StockBean that is not added to the dictionary, so
        // changes to it are not kept.
        return m_Inventory.ContainsKey (furnitureId) ? m_Inventory [furnitureId] : new StockBean ();
    }
    // 获取库存列表
    public IEnumerable<StockBean> GetStockAll ()
    {
        // A live view of the dictionary; changing the inventory while enumerating it makes the
        // enumerator throw.
        return m_Inventory.Values;
    }

    // 获取当前家具布局列表
    IEnumerable<DesignBean> GetWorksAll ()
    {
        return m_Works;
    }
    // 添加装修记录
    public void AddWorks (DesignBean NewWorks)
    {
        // No duplicate check; each call appends and notifies.
        m_Works.Add (NewWorks);
        if(null != OnWorksChange)
        {
            OnWorksChange ();
        }
    }

    // 获取玩家通关关卡ID
    public IEnumerable<int> GetMissIdAll ()
    {
        return m_MissId;
    }
    // 添加玩家通关关卡ID
    public void AddMissId (int NewMissId)
    {
        m_MissId.Add (NewMissId);
        if(null != OnMissIdChange)
        {
            OnMissIdChange ();
        }
    }

    // 获取全部好友
    public IEnumerable<PlayerBean> GetFriendsAll ()
    {
        return m_Friends;
    }
    // 添加好友数据
    public void AddFriends (PlayerBean NewFriends)
    {
        m_Friends.Add (NewFriends);
        if(null != OnFriendsChange)
        {
            OnFriendsChange ();
        }
    }

    //删除好友
    public void RemoveFriends(PlayerBean OldFriends)
    {
        // Matches by userId and removes every matching entry. No OnFriendsChange is raised.
        m_Friends.RemoveAll((PlayerBean Cell) =>
            {
                return Cell.userId == OldFriends.userId;
            });
    }

    // 获取全部facebook好友
    public IEnumerable<PlayerBean> GetFbFriendsAll ()
    {
        return m_FbFriends;
    }
    // 添加facebook好友数据
    public void AddFbFriends (PlayerBean NewFriends)
    {
        m_FbFriends.Add (NewFriends);
        if (null != OnFbFriendsChange) 
        {
            OnFbFriendsChange ();
        }
    }

    //删除facebook好友
    public void RemoveFbFriends(PlayerBean OldFriends)
    {
        // Matches by userId, like RemoveFriends, and raises no OnFbFriendsChange.
        m_FbFriends.RemoveAll((PlayerBean Cell) =>
            {
                return Cell.userId == OldFriends.userId;
            });
    }

    // 判断当前玩家id是否是好友
    public bool IsFriends (long UserId)
    {
        // True if the id appears in either the regular or the facebook friend list.
        return m_Friends.Exists ((PlayerBean Item) =>
            {
                return Item.userId == UserId;
            }) || m_FbFriends.Exists ((PlayerBean Item) =>
            {
                return Item.userId == UserId;
            });
    }

    // 获取当前玩家赠送点赞列表
    public IEnumerable<long> GetLikeListAll()
    {
        return m_LikeList;
    }
    // 添加用户赠送点赞列表
    public void AddLikeList(long NewLike)
    {
        m_LikeList.Add(NewLike);
    }
    //删除用户赠送点赞列表
    public void RemoveLikeList(long OldLike)
    {
        // Removes every occurrence of the id, not only the first.
        m_LikeList.RemoveAll((cell) =>
        {
            return cell == OldLike;
        });
    }

    //判断是否购买该商品
    public bool IsBuyGoods(int GoodsId)
    {
        // Linear scan of purchased goods ids.
        return m_GoodsIdList.Exists((Item) =>
            {
                return Item == GoodsId;
            });
    }
    //添加已经购买过的商品
    public void AddGoodsIdList(int NewGoodsId)
    {
        m_GoodsIdList.Add(NewGoodsId);
    }

    /// <summary>
    /// Expects a complete UserDataBean: items, missId, friends, fbFriends and rechs are enumerated
    /// directly.
    /// </summary>
    public void Init (UserDataBean userdata) 
    {
        UserName = userdata.name;
        UserId = userdata.userId;
        Exp = userdata.exp;
        Stamina = userdata.power;
        Money = userdata.cash;
        Diamond = userdata.diamond;
        Star = userdata.stars;
        Signs = userdata.signs;
        CardBuy = userdata.cardBuy;
        CardGet = userdata.cardGet;
        CardHold = userdata.cardHold;
        Path = userdata.path;

        OldLv = Level;
        // Replaces the whole inventory; a later item with the same id overwrites an earlier one.
        m_Inventory.Clear ();
        foreach (var i in userdata.items) 
        {
            if (i.itemId != 0)
                m_Inventory [i.itemId] = i;
        }

        // Works are cleared and not refilled from the loaded data.
        m_Works.Clear ();

        m_MissId.Clear ();
        foreach (var i in userdata.missId) 
        {
            m_MissId.Add (i);
        }

        m_Friends.Clear ();
        foreach (var i in userdata.friends) 
        {
            m_Friends.Add(i);
        }

        m_FbFriends.Clear ();
        foreach (var i in userdata.fbFriends) 
        {
            m_FbFriends.Add(i);
        }

        m_GoodsIdList.Clear();
        foreach (var i in userdata.rechs)
        {
            m_GoodsIdList.Add(i);
        }

        //循环重置
        stepString = "0000000000:0000000".ToCharArray();
        //从玩家数据中赋值
        stepString = !string.IsNullOrEmpty(userdata.guide) ? userdata.guide.ToCharArray() : stepString;
        // Each of the first ten characters is parsed as one digit; a non-digit parses as 0 because
        // TryParse sets the output to 0 on failure. The digit 9 is stored as 2.5. For example,
        // guide "3090000000:0000000" gives step1 = 3, step2 = 0 and step3 = 2.5. Characters after
        // the tenth are not read.
        if (!string.IsNullOrEmpty(userdata.guide))
        {
            for (var i = 0; i < stepName.Count; i++) 
            {
                var value = 0;
                var digit = userdata.guide[i];
                int.TryParse(digit.ToString(), out value);
                if (value == 9)
                {
                    PlayerPrefs.SetFloat(Instance.stepName[i], 2.5f);
                }else
                {
                    PlayerPrefs.SetFloat(Instance.stepName[i], value);
                }
            }
        }else
        {
            // Without a guide string, every step key is reset to 0.
            foreach (var stepitem in stepName)
            {
                PlayerPrefs.SetFloat(stepitem, 0f);
            }
        }
    }

    //  索取奖励后修改本地数据
    public void ReceiveRewardBackdata (RewardBean add, RewardBean del)
    {
        // A null add or del counts as zero. For example, Diamond 50 with add.diamond 20 and
        // del.diamond 5 becomes 65. Results are not clamped, and each setter raises its own event
        // only if the total changed.
        Diamond = Diamond + (add != null ? add.diamond : 0) - (del != null ? del.diamond : 0);
        Money = Money + (add != null ? add.cash : 0) - (del != null ? del.cash : 0);
        Stamina = Stamina + (add != null ? add.power : 0) - (del != null ? del.power : 0);
        // Exp is applied last, so OldLv is refreshed after the currency events have fired.
        Exp = Exp + (add != null ? add.exp : 0) - (del != null ? del.exp : 0);

        if (add != null && add.stocks != null) {
            for (int i = 0; i < add.stocks.Length; i++) {
                // An existing entry gains the count and takes the reward's time; a new id stores
                // the reward's StockBean object itself.
                if (m_Inventory.ContainsKey (add.stocks [i].itemId)) {
                    m_Inventory [add.stocks [i].itemId].itemCount += add.stocks [i].itemCount;
                    m_Inventory [add.stocks [i].itemId].time = add.stocks [i].time;
                } else {
                    m_Inventory [add.stocks [i].itemId] = add.stocks [i];
                }
            }
        }
        if (del != null && del.stocks != null) {
            for (int i = 0; i < del.stocks.Length; i++) {
                if (m_Inventory.ContainsKey (del.stocks [i].itemId)) {
                    // A count larger than the cost is reduced; otherwise the entry is removed. For
                    // example, 5 minus 2 leaves 3, while 3 minus 3 or 3 minus 5 removes it.
                    // Unknown ids are ignored, and no inventory event exists to raise.
                    if (m_Inventory [del.stocks [i].itemId].itemCount > del.stocks [i].itemCount) {
                        m_Inventory [del.stocks [i].itemId].itemCount -= del.stocks [i].itemCount;
                    } else {
                        m_Inventory.Remove (del.stocks [i].itemId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only subscriptions are dropped; fields, lists and the shared instance keep their values.
    /// </summary>
    public void CleanData ()
    {
        OnExpChange = null;
        OnMoneyChange = null;
        OnDiamondChange = null;
        OnStaminaChange = null;
        OnStarChange = null;
        OnSignChange = null;
        OnWorksChange = null;
        OnMissIdChange = null;
        OnFriendsChange = null;
        OnFbFriendsChange = null;
    }
}
