/*
 * Fills one day cell of the sign-in panel and handles claiming it. IdleData picks the reward table
 * by the parity of the server month, passes the rewards to SetData to store and show, and turns on
 * one status object by comparing the cell's day with the server day and PlayerData.Signs.
 * SignInButton sends a "notice_sign" request, and SignInBack applies the server's reward, flips
 * the cell to received, hides the map red point and records today as signed. IdleData must run
 * before SignInButton, because it sets the stored time and the reward fields that the callback
 * reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 签到系统界面按钮属性
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CheckinsRect : MonoBehaviour
{
    /// <summary>
    /// 钻石背景
    /// </summary>
    public GameObject diamondsObj;
    /// <summary>
    /// 钻石奖励数量
    /// </summary>
    public Text diamondsValue;
    /// <summary>
    /// 现金背景
    /// </summary>
    public GameObject cashObj;
    /// <summary>
    /// 现金奖励数量
    /// </summary>
    public Text cashValue;
    /// <summary>
    /// 钥匙背景
    /// </summary>
    public GameObject keysObj;
    /// <summary>
    /// 钥匙奖励数量
    /// </summary>
    public Text keysValue;
    /// <summary>
    /// 家具背景
    /// </summary>
    public GameObject itemObj;
    /// <summary>
    /// 家具名称
    /// </summary>
    public Text itemsName;
    /// <summary>
    /// 家具价格
    /// </summary>
    public Text itemValue;
    /// <summary>
    /// 家具图片
    /// </summary>
    public RawImage itempicture;
    /// <summary>
    /// 多件家具捆绑销售的图片
    /// </summary>
    public Texture groupImg;
    /// <summary>
    /// 已领状态
    /// </summary>
    public GameObject received;
    /// <summary>
    /// 错过状态
    /// </summary>
    public GameObject missed;
    /// <summary>
    /// 可签到状态
    /// </summary>
    public GameObject signIn;
    /// <summary>
    /// 不可签到状态
    /// </summary>
    public GameObject notYetSignIn;
    /// <summary>
    /// 显示具体日期
    /// </summary>
    public Text dateText;
    /// <summary>
    /// 倒计时组件
    /// </summary>
    public GameObject countDownGroup;
    /// <summary>
    /// 获得的钻石
    /// </summary>
    private int getDiamonds;
    /// <summary>
    /// 获得的现金
    /// </summary>
    private int getCash;
    /// <summary>
    /// 获得的钥匙
    /// </summary>
    private int getKeys;
    /// <summary>
    /// 获得的家具列表(列表不能直接序列化)
    /// </summary>
    private int[] getFurnitureList;
    /// <summary>
    /// 创建此像素的时间
    /// </summary>
    private DateTime creatThisDataTime;
    /// <summary>
    /// 显示钻石文本
    /// </summary>
    public Text diamondsName;
    /// <summary>
    /// 显示现金文本
    /// </summary>
    public Text cashName;
    /// <summary>
    /// 显示钥匙文本
    /// </summary>
    public Text keysName;

    /// <summary>
    /// Stops the picture load that SetData registers against itempicture's GameObject, so a
    /// disabled cell has no pending texture task.
    /// </summary>
    private void OnDisable()
    {
        // The manager singleton may already be gone, for example during teardown, so it is checked
        // before use.
        if(RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(itempicture.gameObject);
        }
    }
    /// <summary>
    /// 加载星期几的签到系统
    /// </summary>
    /// <param name="day">具体星期几</param>
    /// <param name="getTime">具体日期</param>
    public void IdleData(int day, DateTime getTime)
    {
        // Kept so SignInButton can tell whether the server day has changed since this cell was
        // filled.
        creatThisDataTime = getTime;
        // Even months read NoticeSignDoubleMeta and odd months read NoticeSignMeta. For example,
        // month 4 uses the double table and month 3 the plain one, both keyed by the same day
        // number.
        if (NetworkClient.Instance.SystemTime.Month % 2 == 0)
        {
            NoticeSignDoubleMeta signMeta = NoticeSignDoubleMeta.Get(day);
            SetData(signMeta.RewardDiamond, signMeta.RewardCash, signMeta.RewardPower, signMeta.RewardFurniture);
        }
        else
        {
            NoticeSignMeta signMeta = NoticeSignMeta.Get(day);
            SetData(signMeta.RewardDiamond, signMeta.RewardCash, signMeta.RewardPower, signMeta.RewardFurniture);
        }
        // A future day is shown as not yet available, whatever Signs holds for it.
        if (day > NetworkClient.Instance.SystemTime.Day)
        {
            received.SetActive(false);
            missed.SetActive(false);
            signIn.SetActive(false);
            notYetSignIn.SetActive(true);
        }
        else if (day == NetworkClient.Instance.SystemTime.Day)
        {
            // Signs is indexed from zero, so day 1 reads Signs[0]. Only the value 1 counts as
            // claimed; any other value makes today's cell claimable.
            if (PlayerData.Instance.Signs[day - 1] != 1)
            {
                received.SetActive(false);
                signIn.SetActive(true);
            } else
            {
                received.SetActive(true);
                signIn.SetActive(false);
            }
            missed.SetActive(false);
            notYetSignIn.SetActive(false);
        }
        else
        {
            // A past day shows received if its slot is 1 and missed otherwise.
            if (PlayerData.Instance.Signs[day - 1] == 1)
            {
                received.SetActive(true);
                missed.SetActive(false);
                signIn.SetActive(false);
                notYetSignIn.SetActive(false);
            } else
            {
                received.SetActive(false);
                missed.SetActive(true);
                signIn.SetActive(false);
                notYetSignIn.SetActive(false);
            }
        }

        // The countdown appears only on tomorrow's cell. If the server day is 14, only day 15
        // shows it.
        countDownGroup.SetActive(day == NetworkClient.Instance.SystemTime.Day + 1);
        // Each label is a text template whose "{0}" placeholder is replaced by the day number.
        dateText.text = TextContentMeta.GetText(6143).Replace("{0}",day.ToString());
        diamondsName.text = TextContentMeta.GetText(6070).Replace("{0}", day.ToString());
        cashName.text = TextContentMeta.GetText(6071).Replace("{0}", day.ToString());
        keysName.text = TextContentMeta.GetText(6072).Replace("{0}", day.ToString());
    }
    /// <summary>
    /// 设置奖励的数量
    /// </summary>
    /// <param name="rewardDiamond">钻石数量</param>
    /// <param name="rewardCash">现金数量</param>
    /// <param name="rewardPower">钥匙数量</param>
    /// <param name="rewardFurniture">家具列表</param>
    private void SetData(int rewardDiamond, int rewardCash, int rewardPower, int[] rewardFurniture)
    {
        // The reward amounts are kept in fields because SignInBack later reads the keys, cash,
        // diamonds and furniture list from them.
        getDiamonds = rewardDiamond;
        getCash = rewardCash;
        getKeys = rewardPower;
        getFurnitureList = rewardFurniture;

        // A reward icon is hidden when its amount is 0, but its text is still written.
        diamondsObj.SetActive(rewardDiamond != 0 ? true : false);
        diamondsValue.text = rewardDiamond.ToString();
        cashObj.SetActive(rewardCash != 0 ? true : false);
        cashValue.text = rewardCash.ToString();
        keysObj.SetActive(rewardPower != 0 ? true : false);
        keysValue.text = rewardPower.ToString();
        // A 0 in the first slot means no furniture reward. A 0 in the second slot means a single
        // piece; otherwise the cell shows a bundle.
        if (rewardFurniture[0] == 0)
        {
            itemObj.SetActive(false);
        }else if(rewardFurniture[1] == 0)
        {
            itemObj.SetActive(true);
            itemsName.text = FurnitureNameMeta.Get(rewardFurniture[0]).FurnitureName;
            // The shown value is the diamond price plus the dollar price of that one piece.
            itemValue.text = (FurnitureMeta.Get(rewardFurniture[0]).PriceDiamond1 + FurnitureMeta.Get(rewardFurniture[0]).PriceDollar1).ToString();
            // The texture arrives through the callback, so the picture stays unchanged until the
            // load completes.
            RemoteTextureManager.Instance.AddFuniturePictureTask(rewardFurniture[0], false, itempicture.gameObject, delegate (Texture2D img)
            {
                itempicture.texture = img;
            });
        }
        else
        {
            itemObj.SetActive(true);
            itemsName.text = TextContentMeta.Get(6145).TextContent;
            float total = 0;
            // The bundle total adds both prices of each id up to the first 0. For ids [a, b, 0,
            // …], only a and b are summed.
            for (int i = 0; i < rewardFurniture.Length; i++)
            {
                if (rewardFurniture[i] == 0)
                {
                    break;
                }
                float perTotal = FurnitureMeta.Get(rewardFurniture[i]).PriceDiamond1 +
                    FurnitureMeta.Get(rewardFurniture[i]).PriceDollar1;
                total = total + perTotal;
            }
            itemValue.text = total.ToString();
            // A bundle shows the shared groupImg instead of loading a per-item picture.
            itempicture.texture = groupImg;
        }
    }
    /// <summary>
    /// 签到按钮响应，对签到进行领取
    /// </summary>
    public void SignInButton()
    {
        MusicManager.Instance.PlayPress();
        // Hint 4008 appears, and nothing is sent, when the cell was filled on a different server
        // day, for example when the panel was opened before midnight.
        if(creatThisDataTime.Day != NetworkClient.Instance.SystemTime.Day)
        {
            LightHintMgr.Instance.ShowPopup(4008);
            return;
        }
        // The request carries only type 1; the server picks the reward, and SignInBack runs when
        // it replies.
        SignInfoReceive receiveData = new SignInfoReceive()
        {
            type = 1,
        };
        string DataJson = JsonUtility.ToJson(receiveData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "notice_sign", DataJson, SignInBack);
    }
    /// <summary>
    /// 签到界面的按钮控制
    /// </summary>
    /// <param name="ReceivetData">返回的签到数据</param>
    private void SignInBack(BackBean ReceivetData)
    {
        // A failed request leaves the cell and Signs unchanged, so the player can press again.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        int furnitureCount = 0;
        // The furniture ids are counted up to the first 0, the same stopping rule SetData uses for
        // bundle prices.
        foreach (int i in getFurnitureList)
        {
            if (i == 0)
                break;
            furnitureCount++;
        }
        var stocks = new StockBean[furnitureCount];
        for (int i = 0; i < furnitureCount; ++i)
        {
            stocks[i] = new StockBean() { itemId = getFurnitureList[i], itemCount = 1 };
        }

        SignInfoBack backData = JsonUtility.FromJson<SignInfoBack>(ReceivetData.backStr);
        RewardBean data = new RewardBean()
        {
            power = getKeys,
            exp = 0,
            cash = getCash,
            diamond = getDiamonds,
            star = 0,
            stocks = stocks
        };
        // The granted reward comes from the server reply's reward field, not from the locally
        // stored amounts.
        PlayerData.Instance.ReceiveRewardBackdata(backData.reward, null);
        signIn.SetActive(false);
        received.SetActive(true);
        // Clears the map button's red point straight away; its OnEnable would otherwise recompute
        // it from Signs.
        CheckinsButtonForMap.Instance.redPoint.SetActive(false);
        // Writes 1 into today's slot, so a later IdleData or map OnEnable treats today as claimed.
        PlayerData.Instance.Signs[NetworkClient.Instance.SystemTime.Day - 1] = 1;
    }
}
