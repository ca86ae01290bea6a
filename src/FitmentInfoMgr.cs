/*
 * Fills and runs a popup showing one furniture item's details. Awake binds the close, brand,
 * website and prompt buttons once. SetFitmentInfo is the entry point: it reads FurnitureMeta, sets
 * the new, hot and prize badges, brand, name and price, enables or greys the brand controls, and
 * requests the icon texture. UpdateCount shows the owned quantity, and UpdateSenderCount invokes
 * the callback supplied to SetFitmentInfo. OnDisable cancels the icon request still registered for
 * the image.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class FitmentInfoMgr : MonoBehaviour
{
    [SerializeField]
    Button CloseBtn;    //关闭按钮
    [SerializeField]
    RawImage FitmentIcon;
    [SerializeField]
    GameObject Loading;

    [SerializeField]    //new图标
    GameObject NewIcon;
    [SerializeField]    //hot图标
    GameObject HotIcon;
    [SerializeField]    //获奖图标
    GameObject PrizeIcon;

    [SerializeField]
    GameObject Count;
    [SerializeField]
    GameObject LongCount;

    [SerializeField]
    GameObject BrandText;    //品牌名字
    [SerializeField]
    Text NameText;  //名字

    [SerializeField]
    GameObject MoneyIcon; //货币图标
    [SerializeField]
    GameObject PurchaseMoneyIcon; //已购买内框货币图标
    [SerializeField]
    GameObject DiamondIcon; //钻石图标
    [SerializeField]
    GameObject PurchaseDiamondIcon; //已购买内框钻石图标
    [SerializeField]
    Text MoneyText; //货币数量
    [SerializeField]
    Text PurchaseMoneyText; //已购买框数量

    [SerializeField]
    Button BrandBtn;   //品牌介绍按钮
    [SerializeField]
    Button WebsiteBtn;   //打开厂商网站按钮

    [SerializeField]
    GameObject ShadowImage;     //透明图片
    [SerializeField]
    Button ShadowBtn;           //点击获取更多按钮

    [SerializeField]
    Text BuyInGameText;     //可在游戏免费购买文字  
    [SerializeField]
    Image BuyInGameTopImage;    //高光上部分
    [SerializeField]
    Image BuyInGameBottomImage; //高光下部分

    public int m_FurnitureId;//家具id
    string m_brandLink = null;//品牌链接
    GameObject m_sender;
    /// <summary>
    /// Window, in days, used for both the new badge and the hot badge.
    /// </summary>
    int m_DayValue = 7;   //几天内标识图标

    Action m_CallBack;
    bool m_isOwned;

    void Awake()
    {
        // Clearing before adding keeps each handler registered only once on these buttons.
        this.CloseBtn.onClick.RemoveAllListeners();
        this.CloseBtn.onClick.AddListener(GotoBack);

        this.BrandBtn.onClick.RemoveAllListeners();
        this.BrandBtn.onClick.AddListener(GotoFurnitureBrandInfo);

        this.WebsiteBtn.onClick.RemoveAllListeners();
        this.WebsiteBtn.onClick.AddListener(GotoWebsite);

        this.ShadowBtn.onClick.RemoveAllListeners();
        this.ShadowBtn.onClick.AddListener(ShowPrompt);
    }

    public void SetFitmentInfo(int furnitureId, Action CallBack = null, bool isOwned = true)
    {

        m_CallBack = CallBack;
        m_isOwned = isOwned;
        // The child BuyButtonCtr is reset before new item data is filled in.
        ResetBuyButton();

        m_FurnitureId = furnitureId;
        var meta = FurnitureMeta.Get(m_FurnitureId);

        //显示icon
        FitmentIcon.texture = null;
        // The spinner stays visible until the texture callback at the end hides it.
        Loading.SetActive(true);
        if (RemoteTextureManager.Instance != null)
        {
            // Any task still registered for the icon object is cancelled before a new one is added
            // below.
            RemoteTextureManager.Instance.CancelTask(FitmentIcon.gameObject);
        }
        // Must follow the assignments of m_isOwned and m_FurnitureId, which UpdateCount reads.
        this.UpdateCount();

        NewIcon.SetActive(false);
        HotIcon.SetActive(false);
        PrizeIcon.SetActive(false);
        var nowVersionTime = NetworkClient.Instance.SystemTime;
        //获取表里日期
        var split = meta.ActivateDate.Split('-');
        // Parsed as UTC midnight; non-numeric parts make int.Parse throw. Server time 7 days after
        // activation gives TotalDays 7 and shows NEW, 7 days 1 hour does not; a negative
        // difference also passes the check.
        var activateDate = new DateTime(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), 0, 0, 0, DateTimeKind.Utc);
        //获取服务器当前时间和表里时间差
        var sinceActivate = nowVersionTime.Subtract(activateDate);
        //如果时间差在带入的时间之内
        if (sinceActivate.TotalDays <= m_DayValue)
        {
            NewIcon.SetActive(true);
        }

        //获取HOT时间
        foreach (var item in meta.HotDate)
        {
            var hotSplit = item.Split('-');
            var hotDate = new DateTime(int.Parse(hotSplit[0]), int.Parse(hotSplit[1]), int.Parse(hotSplit[2]), 0, 0, 0, DateTimeKind.Utc);
            var sinceHot = nowVersionTime.Subtract(hotDate);
            // A hot date counts only if it is strictly in the past and at most 7 days old; the
            // first match stops the loop.
            if (sinceHot.TotalDays <= m_DayValue && sinceHot.TotalDays > 0)
            {
                HotIcon.SetActive(true);
                break;
            }
        }

        //显示名字
        PrizeIcon.SetActive(meta.IsPrice == 1);
        var brandMeta = FurnitureClassMeta.Get(meta.FurnitureBrandId);
        if (brandMeta != null)
        {
            BrandText.SetActive(true);
            BrandText.GetComponentInChildren<Text>().text = brandMeta != null ? TextContentMeta.GetText(brandMeta.ClassNameId) : null;
        }
        else
        {
            BrandText.SetActive(false);
            BrandText.GetComponentInChildren<Text>().text = string.Empty;
        }
        NameText.text = FurnitureNameMeta.GetName(meta.FurnitureNameId);
        // All four currency icons are hidden, then exactly one pair is shown.
        MoneyIcon.SetActive(false);
        PurchaseMoneyIcon.SetActive(false);
        DiamondIcon.SetActive(false);
        PurchaseDiamondIcon.SetActive(false);
        // A positive dollar price wins; otherwise the diamond price is shown, even when it is
        // zero.
        if (meta.PriceDollar1 > 0)
        {
            MoneyIcon.SetActive(true);
            PurchaseMoneyIcon.SetActive(true);
            // "N0" adds group separators and no decimals, e.g. 12500 becomes "12,500" under a
            // comma-grouping culture.
            MoneyText.text = meta.PriceDollar1.ToString("N0");
        }
        else
        {
            DiamondIcon.SetActive(true);
            PurchaseDiamondIcon.SetActive(true);
            MoneyText.text = meta.PriceDiamond1.ToString("N0");
        }
        PurchaseMoneyText.text = MoneyText.text;

        //获取品牌链接
        var brandLinkMeta = FurnitureBrandMeta.Get(meta.FurnitureBrandId);
        // Without a brand entry the link becomes empty, which turns on ShadowImage below.
        if (brandLinkMeta != null) { m_brandLink = brandLinkMeta.BrandLink; }
        else { m_brandLink = string.Empty; }

        //判断是否有品牌
        ShadowImage.SetActive(string.IsNullOrEmpty(m_brandLink));
        // The "get more" overlay appears for items whose IsActivate is 0.
        ShadowBtn.gameObject.SetActive(meta.IsActivate == 0);

        //判断brandBtn，websiteBtn等按钮颜色状况
        if (ShadowImage.activeSelf || ShadowBtn.gameObject.activeSelf)
        {
            // Brand and website buttons are grey when either overlay is shown and blue otherwise;
            // the buy-in-game hint below follows ShadowBtn alone.
            BrandBtn.image.color = new Color32(181, 181, 181, 255);
            WebsiteBtn.image.color = new Color32(181, 181, 181, 255);
        }
        else
        {
            BrandBtn.image.color = new Color32(91, 137, 171, 255);
            WebsiteBtn.image.color = new Color32(91, 137, 171, 255);
        }

        //判断提示图片及文字颜色状况
        if (ShadowBtn.gameObject.activeSelf)
        {
            //提示文字颜色
            BuyInGameText.color = new Color32(181, 181, 181, 255);
            //提示图片颜色
            BuyInGameTopImage.color = new Color32(181, 181, 181, 255);
            BuyInGameBottomImage.color = new Color32(181, 181, 181, 255);
        }
        else
        {
            //提示文字颜色
            BuyInGameText.color = new Color32(91, 137, 171, 255);
            //提示图片颜色
            BuyInGameTopImage.color = new Color32(91, 137, 171, 255);
            BuyInGameBottomImage.color = new Color32(91, 137, 171, 255);
        }

        // The callback fills the icon and hides the spinner when the texture arrives.
        RemoteTextureManager.Instance.AddFuniturePictureTask(m_FurnitureId, true, this.FitmentIcon.gameObject,
       (tex) =>
       {
           this.FitmentIcon.texture = tex;
           this.Loading.SetActive(false);
       });

    }

    /// <summary>
    /// 调用设置时传入的回调
    /// </summary>
    public void UpdateSenderCount()
    {
        if (m_CallBack != null)
        {
            m_CallBack();
        }
    }

    /// <summary>
    /// 更改数量
    /// </summary>
    public void UpdateCount()
    {
        var meta = FurnitureMeta.Get(m_FurnitureId);

        Count.SetActive(false);
        LongCount.SetActive(false);

        // Quantity comes from the player's inventory entry for this item.
        int count = PlayerData.Instance.GetInventory(meta.FurnitureId).itemCount;
        //数量显示
        if (count / 10 == 0 && count > 0)
        {
            // Counts 1–9 use the short badge.
            Count.SetActive(true);
            Count.GetComponentInChildren<Text>().text = count.ToString();
        }
        else if (count > 0)
        {
            // Counts of 10 or more use the long badge, capped as text, e.g. 42 shows "42" and 1234
            // shows "999+"; zero shows no badge.
            LongCount.SetActive(true);
            if (count > 999)
            {
                LongCount.GetComponentInChildren<Text>().text = "999+";
            }
            else
            {
                LongCount.GetComponentInChildren<Text>().text = count.ToString();
            }
        }

        // For items shown as not owned, both badges stay hidden whatever the inventory count.
        if (!m_isOwned)
        {
            Count.SetActive(false);
            LongCount.SetActive(false);
        }

    }

    void GotoBack()
    {
        MusicManager.Instance.PlayClose();

        // The popup closes itself through the MainUI ancestor.
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }

    /// <summary>
    /// 去往家具厂商网站
    /// </summary>
    void GotoWebsite()
    {
        MusicManager.Instance.PlayPress();

        Application.OpenURL(m_brandLink);
    }

    /// <summary>
    /// 获取无效品牌介绍按钮 显示提示
    /// </summary>
    private void ShowPrompt()
    {
        LightHintMgr.Instance.ShowPopup(4015);
    }

    //显厂商介绍
    private void GotoFurnitureBrandInfo()
    {
        MusicManager.Instance.PlayPress();

        // The popup is hidden before the brand panel opens, and the brand id is read again from
        // the item's meta.
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        var brandMgr = gameObject.GetComponentInParent<MainUI>().ShowPanel<FurnitureBrandMgr>();
        var fitmentBrandId = FurnitureMeta.Get(m_FurnitureId).FurnitureBrandId;
        brandMgr.SetBrandIntroduction(fitmentBrandId);

    }

    private void ResetBuyButton()
    {
        gameObject.GetComponentInChildren<BuyButtonCtr>().ResetBuyBtn();
    }

    void OnDisable()
    {
        // Cancels any icon task still registered for the image when the panel is disabled.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(FitmentIcon.gameObject);
        }
    }
}
