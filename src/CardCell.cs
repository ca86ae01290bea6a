/*
 * Renders one month-card shop cell in one of three states (not bought, bought but today's diamonds
 * unclaimed, bought and claimed today) by comparing the elapsed days since the Unix epoch on the
 * server clock with the day numbers CardBuy, CardHold and CardGet in PlayerData. Init picks the
 * state, and each state method sets the panels and texts and rebinds the single button. Buying
 * goes through PurchaserMgr and on success either extends or restarts the card in PlayerData.
 * Claiming sends a "notice_sign" request and records today in CardGet. Both paths call Init again,
 * so the cell redraws from the updated PlayerData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class CardCell : BaseCellInit<ShopRechargeMeta>
{
    //未购买面板
    [SerializeField]
    private GameObject NotPurchasedPanel;
    //未领取面板
    [SerializeField]
    private GameObject NotReceivedPanel;
    //已领取面板
    [SerializeField]
    private GameObject ReceivedPanel;

    //未购买钻石数
    [SerializeField]
    private Text DiamondsCountInNotPurchased;
    //未购买价格
    [SerializeField]
    private Text PriceInNotPurchased;
    //未购买每日钻石数
    [SerializeField]
    private Text EverydayDiamondsInNotPurchased;
    //未购买额外加成
    [SerializeField]
    private Text BonusInNotPurchased;

    //未领取每日钻石数
    [SerializeField]
    private Text EverydayDiamondsInNotReceived;
    //未领取剩余期限
    [SerializeField]
    private Text RemainingDaysInNotReceived;

    //已领取钻石数
    [SerializeField]
    private Text DiamondsCountInReceived;
    //已领取价格
    [SerializeField]
    private Text PriceInReceived;
    //已领取剩余期限
    [SerializeField]
    private Text RemainingDaysInReceived;


    //点击的按钮
    [SerializeField]
    private Button ClickBtn;

    //我的月卡
    private ShopRechargeMeta MyMonthCard;
    //当前日期时间戳
    private double CurrentDays;

    public override void Init(ShopRechargeMeta MonthCard)
    {
        MyMonthCard = MonthCard;
        // CurrentDays is fractional days since the epoch. It is kept for the purchase and claim
        // callbacks, so those use the moment of the last Init, not the moment of the click.
        TimeSpan offset = NetworkClient.Instance.SystemTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        CurrentDays = offset.TotalDays;
        //月卡已购买
        if(CurrentDays >= PlayerData.Instance.CardBuy && CurrentDays < (PlayerData.Instance.CardBuy + PlayerData.Instance.CardHold))
        {
            // The active window is CardBuy <= CurrentDays < CardBuy + CardHold; for example,
            // CardBuy 100 and CardHold 30 cover day 100.0 up to just before day 130. Inside that
            // window, a whole day equal to CardGet means today is already claimed.
            if(Mathf.FloorToInt((float)CurrentDays) != PlayerData.Instance.CardGet)
            {
                NotReceived();
            }
            else
            {
                Received();
            }
        }
        else//月卡未购买
        {
            NotPurchased();
        }
    }

    private void NotPurchased()
    {
        NotPurchasedPanel.SetActive(true);
        NotReceivedPanel.SetActive(false);
        ReceivedPanel.SetActive(false);
        DiamondsCountInNotPurchased.text = MyMonthCard.Diamonds.ToString("N0");
        PriceInNotPurchased.text = PurchaserMgr.Instance.GetLocalizedPrice(MyMonthCard.UnityId);
        EverydayDiamondsInNotPurchased.text = UtilsConfigMeta.Get(1).MonthPrice.ToString("N0");
        BonusInNotPurchased.text = MyMonthCard.AddedRatio;
        // Listeners are cleared first because Init runs again after each purchase or claim, and
        // handlers would otherwise pile up on the same button.
        ClickBtn.onClick.RemoveAllListeners();
        ClickBtn.onClick.AddListener(BuyMonthCard);
    }

    private void NotReceived()
    {
        NotPurchasedPanel.SetActive(false);
        NotReceivedPanel.SetActive(true);
        ReceivedPanel.SetActive(false);
        EverydayDiamondsInNotReceived.text = UtilsConfigMeta.Get(1).MonthPrice.ToString("N0");
        // Days counts the days left after the last claim. With CardBuy 100, CardHold 30 and
        // CardGet 109, Days is 100 + 30 - 109 - 1 = 20.
        int Days = PlayerData.Instance.CardBuy + PlayerData.Instance.CardHold - PlayerData.Instance.CardGet - 1;
        RemainingDaysInNotReceived.text = string.Format(TextContentMeta.GetText(6122), Days);
        // More than 5 days left shows grey text, and 5 or fewer shows a reddish tint.
        RemainingDaysInNotReceived.color = Days > 5 ? new Color(181f/255f,181f/255f,181f/255f,1f) : new Color(1f,115f/255f,115f/255f,1f);
        ClickBtn.onClick.RemoveAllListeners();
        ClickBtn.onClick.AddListener(ReceivedMonthCard);
    }

    private void Received()
    {
        NotPurchasedPanel.SetActive(false);
        NotReceivedPanel.SetActive(false);
        ReceivedPanel.SetActive(true);
        DiamondsCountInReceived.text = MyMonthCard.Diamonds.ToString("N0");
        PriceInReceived.text = PurchaserMgr.Instance.GetLocalizedPrice(MyMonthCard.UnityId);
        int Days = PlayerData.Instance.CardBuy + PlayerData.Instance.CardHold - PlayerData.Instance.CardGet - 1;
        RemainingDaysInReceived.text = string.Format(TextContentMeta.GetText(6122), Days);
        RemainingDaysInReceived.color = Days > 5 ? new Color(181f/255f,181f/255f,181f/255f,1f) : new Color(1f,115f/255f,115f/255f,1f);
        ClickBtn.onClick.RemoveAllListeners();
        // The claimed state binds the button to buying again, so an active card can be bought once
        // more to extend it.
        ClickBtn.onClick.AddListener(BuyMonthCard);
    }

    private void BuyMonthCard()
    {
        MusicManager.Instance.PlayPress();
        PurchaserMgr.Instance.BuyProductID(MyMonthCard.UnityId, BuyMonthCardSucceed);
    }

    /// <summary>
    /// Chooses between extending the card and starting it fresh, using the CurrentDays saved by the
    /// last Init.
    /// </summary>
    private void BuyMonthCardSucceed()
    {
        //月卡状态为生效期间，增加时长
        if (CurrentDays >= PlayerData.Instance.CardBuy && CurrentDays < PlayerData.Instance.CardBuy + PlayerData.Instance.CardHold)
        {
            // During the active window only the length grows by 30 days, and CardBuy and CardGet
            // stay as they are.
            PlayerData.Instance.CardHold += 30;
        }
        else//失效状态
        {
            PlayerData.Instance.CardBuy = Mathf.FloorToInt((float)CurrentDays);
            // A lapsed or new card starts today, with CardGet set to yesterday so Init shows the
            // unclaimed state at once. For CurrentDays 200.4, CardBuy is 200 and CardGet is 199.
            PlayerData.Instance.CardGet = Mathf.FloorToInt((float)CurrentDays) - 1;
            PlayerData.Instance.CardHold = 30;
        }
        Init(MyMonthCard);
    }

    private void ReceivedMonthCard()
    {
        SignInfoReceive SignInfo = new SignInfoReceive
        {
            type = 2
        };
        string TempStr = JsonUtility.ToJson(SignInfo);
        // Type 2 in the body selects this claim, and the request is keyed by the user id.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "notice_sign", TempStr, ReceivedSucceed);
    }

    private void ReceivedSucceed(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            // On a failed request nothing changes, so the cell stays in the unclaimed state.
            return;
        }
        SignInfoBack SignBackInfo = JsonUtility.FromJson<SignInfoBack>(ReceiveData.backStr);
        PlayerData.Instance.ReceiveRewardBackdata(SignBackInfo.reward, null);
        // Marks today as claimed before redrawing, which sends Init to the claimed state.
        PlayerData.Instance.CardGet = Mathf.FloorToInt((float)CurrentDays);
        Init(MyMonthCard);
    }
}
