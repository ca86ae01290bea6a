/*
 * Shows one furniture tile and handles its selection and purchase. SetFurniture fills the name,
 * brand, price, badges and count, and starts an icon download that shows the texture when it
 * arrives. OnSelect toggles the HouseView's current furniture and refreshes counts through the
 * owning list. A negative count reveals the purchase tag: UpdateBuyInfo colours its price from the
 * player's funds, and OnClickPurchase either sends a buy request or opens a top-up popup. Until
 * novice step 3 is finished, badges and counts stay hidden and shadow objects are shown.
 * FitScrollViewSize rescales the tile from the size captured in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class FurnitureGrid : MonoBehaviour
{
    public RawImage m_Icon;
    public Text m_NameText;
    public Text m_Brand;
    public Text m_CountText;
    public Text m_CountTextLong;
    public Text m_Price;             // 价格
    public GameObject m_PriceMoney;  // 现金
    public GameObject m_PriceDiamond;    // 钻石
    public GameObject m_Hot;         // 热门标签
    public GameObject m_New;         // 新品标签
    public GameObject m_Prize;       // 奖池
    public GameObject m_Select;      // 选择
    public GameObject m_Loading;     // 加载中
    public GameObject m_Purchase;    // 购买标签
    public Text m_PurchasePrice;     // 购买价格
    public GameObject m_PurchaseMoney;    // 购买--现金
    public GameObject m_PurchaseDiamond;  // 购买--钻石
    public GameObject m_Owned;       // 已拥有标签
    public GameObject m_Large;       // 变大特效
    public Material m_GrayMaterial;  // 灰色材质
    public bool m_IsShopGrid;        // 是否为商店格子    
    public Button m_InfoBtn;
    public GameObject[] m_ShadowArray;

    public HouseView m_view { get; set; }

    public int m_id { get; set; }

    /// <summary>
    /// Selection state is simply whether the m_Select object is active, so there is no separate
    /// field to keep in sync.
    /// </summary>
    public bool m_IsSelected
    {
        get { return m_Select.activeSelf; }
        set { m_Select.SetActive(value); }
    }

    public bool m_CanSelect
    {
        get { return _canSelect; }
        set
        {
            // Work runs only on a real change, because each change walks every child Graphic. A
            // null material returns a Graphic to its default, and passing true includes inactive
            // children, so hidden badges are grayed as well.
            if (_canSelect != value)
            {
                _canSelect = value;
                Material material = value ? null : m_GrayMaterial;
                Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
                for (int i = 0; i < graphics.Length; i++)
                    graphics[i].material = material;
                if (value)
                {
                    m_NameText.color = new Color32(58, 58, 58, 255);
                    m_Brand.color = new Color32(58, 58, 58, 255);
                    m_Icon.color = Color.white;
                }
                else
                {
                    m_NameText.color = new Color32(181, 181, 181, 255);
                    m_Brand.color = new Color32(181, 181, 181, 255);
                    m_Icon.color = new Color(1f,1f,1f,0.5f);
                }
            }
        }
    }

    /// <summary>
    /// The count text is clamped at 0, so -1 shows "0" together with the purchase tag. The short
    /// badge appears only for one-character text when the item is owned or the count is positive.
    /// Longer text uses the long badge instead, so a count of 12 shows "12" in the long badge only.
    /// </summary>
    public int m_Count
    {
        get { return _count; }
        set
        {
            if (_count != value)
            {
                _count = value;
                m_CountText.text = Mathf.Max(value, 0).ToString();
                m_CountText.transform.parent.gameObject.SetActive(m_CountText.text.Length <= 1 && (isOwned || value > 0));
                m_CountTextLong.text = m_CountText.text;
                m_CountTextLong.transform.parent.gameObject.SetActive(m_CountText.text.Length > 1 );
                m_Purchase.SetActive(value < 0);
            }

        }
    }

    private int m_FirstId;
    /// <summary>
    /// Age window in days for the New and Hot badges.
    /// </summary>
    private float m_DayValue = 7;
    private bool isOwned;

    void Awake()
    {
        // The unscaled tile size and icon height are captured once, so every later
        // FitScrollViewSize call scales from these values and never from an already scaled size.
        m_originSize = (transform as RectTransform).rect.size;
        m_originIconHeight = m_Icon.rectTransform.rect.height;

        // Shop tiles hide the count badge, while other tiles hide the shop badges.
        if (m_IsShopGrid)
            m_CountText.transform.parent.gameObject.SetActive(false);
        else
        {
            m_Hot.SetActive(false);
            m_New.SetActive(false);
            m_Prize.SetActive(false);
        }
    }



    public void OnSelect()
    {
        MusicManager.Instance.PlayPress();

        // Turning m_Large off and then on restarts its effect each time an unselectable tile is
        // pressed.
        if (!m_CanSelect)
        {
            m_Large.SetActive(false);
            m_Large.SetActive(true);
            return;
        }

        // Pressing the tile that is already current passes 0, which deselects it.
        if (m_view.CurrentFurnitureId != m_id)
        {
            m_view.SelectFurniture(m_id);
            m_view.m_FurnitureListShop.UpdateSelected(m_id);
        }
        else
        {
            m_view.SelectFurniture(0);
        }
        m_view.m_FurnitureListShop.UpdateFurnitureCount(m_id, m_view.GetFurnitureCount(m_id));
        if (m_Purchase.activeSelf)
        {
            UpdateBuyInfo();
        }

        // During onboarding, the prize and count badges re-enabled by the count refresh above are
        // hidden again.
        if (!NoviceBootMgr.Instance.IsStepFinished(3))
        {
            m_Prize.SetActive(false);
            m_CountText.transform.parent.gameObject.SetActive(false);
            m_CountTextLong.transform.parent.gameObject.SetActive(false);
        }
    }

    public void SetFurniture(FurnitureMeta meta, GameObject owner)
    {
        // Ownership comes from the owner object's name. FurnitureList passes its own GameObject,
        // so a list object named "owned" marks its tiles as owned.
        isOwned = owner.name.Equals("owned");
        if (RemoteTextureManager.Instance != null)
        {
            // Tiles are reused, so any pending icon task for this icon is cancelled before a new
            // one starts. This keeps an older download from replacing the new texture.
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);
        m_Hot.SetActive(false);
        m_New.SetActive(false);
        m_Prize.SetActive(false);
        m_Prize.SetActive(meta.IsPrice == 1);

        DateTime systemTime = NetworkClient.Instance.SystemTime;
        string[] dayList = meta.ActivateDate.Split('-');
        // ActivateDate is read as year-month-day split on '-', at midnight UTC. A date 3 days
        // before the server time gives 3 <= 7 and shows New. A date in the future gives a negative
        // span, which also passes.
        DateTime dayTime = new DateTime(int.Parse(dayList[0]), int.Parse(dayList[1]), int.Parse(dayList[2]), 0, 0, 0, DateTimeKind.Utc);
        TimeSpan daySpan = systemTime.Subtract(dayTime);

        if (daySpan.TotalDays <= m_DayValue)
        {
            m_New.SetActive(true);
        }

        string[] dayHotList = meta.HotDate;
        // Hot is shown if any hot date falls inside the same window, and the loop stops at the
        // first match.
        foreach (string day in dayHotList)
        {
            string[] hotdayList = day.Split('-');
            DateTime hotdayTime = new DateTime(int.Parse(hotdayList[0]), int.Parse(hotdayList[1]), int.Parse(hotdayList[2]), 0, 0, 0, DateTimeKind.Utc);
            TimeSpan hotDaySpan = systemTime.Subtract(hotdayTime);
            if (hotDaySpan.TotalDays <= m_DayValue)
            {
                m_Hot.SetActive(true);
                break;
            }
        }

        m_Owned.SetActive(false);
        m_id = meta.FurnitureId;
        m_FirstId = m_id;
        // A name longer than 19 characters is cut to 16 plus "...", so the result is never longer
        // than 19. The brand below works the same way with 15 and 12.
        m_NameText.text = FurnitureNameMeta.GetName(meta.FurnitureNameId).Length <= 19
                         ? FurnitureNameMeta.GetName(meta.FurnitureNameId)
                         : FurnitureNameMeta.GetName(meta.FurnitureNameId).Substring(0, 16) + "...";

        FurnitureClassMeta furnitureClass = FurnitureClassMeta.Get(meta.FurnitureBrandId);
        if (furnitureClass != null)
        {
            m_Brand.text = TextContentMeta.GetText(furnitureClass.ClassNameId).Length <= 15
                ? TextContentMeta.GetText(furnitureClass.ClassNameId)
                : TextContentMeta.GetText(furnitureClass.ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            m_Brand.text = string.Empty;
        }

        // Assigning the count through the property updates the count badges and the purchase tag.
        m_Count = m_view.GetFurnitureCount(m_id);
        // The cash price is used whenever it is positive, and otherwise the diamond price is
        // shown. "N0" formats with group separators and no decimals.
        if (meta.PriceDollar1 > 0)
        {
            m_Price.text = meta.PriceDollar1.ToString("N0");
            m_PriceMoney.SetActive(true);
            m_PriceDiamond.SetActive(false);
        }
        else
        {
            m_Price.text = meta.PriceDiamond1.ToString("N0");
            m_PriceMoney.SetActive(false);
            m_PriceDiamond.SetActive(true);
        }

        // The purchase tag mirrors the price and currency chosen above, which UpdateBuyInfo and
        // OnClickPurchase later read back through activeSelf.
        m_PurchasePrice.text = m_Price.text;
        m_PurchaseMoney.SetActive(m_PriceMoney.activeSelf);
        m_PurchaseDiamond.SetActive(m_PriceDiamond.activeSelf);

        m_Large.SetActive(false);

        // The task is keyed by the icon object, which is what CancelTask uses. The callback swaps
        // the loading indicator for the icon.
        RemoteTextureManager.Instance.AddFuniturePictureTask(m_id, false, m_Icon.gameObject, delegate (Texture2D tex)
        {
            m_Icon.gameObject.SetActive(true);
            m_Loading.SetActive(false);
            m_Icon.texture = tex;
        });

        if (m_InfoBtn != null)
        {
            m_InfoBtn.gameObject.SetActive(NoviceBootMgr.Instance.IsStepFinished(3));
        }

        if (!NoviceBootMgr.Instance.IsStepFinished(3))
        {
            m_Hot.SetActive(false);
            m_New.SetActive(false);
            m_Prize.SetActive(false);
            m_CountText.transform.parent.gameObject.SetActive(false);
            m_CountTextLong.transform.parent.gameObject.SetActive(false);
            for (int i = 0; i < m_ShadowArray.Length; i++)
            {
                m_ShadowArray[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < m_ShadowArray.Length; i++)
            {
                m_ShadowArray[i].SetActive(false);
            }
        }
        UpdateBuyInfo();
    }

    /// <summary>
    /// Compares the active currency's price, truncated to int, against the player's balance. Over
    /// budget turns the purchase price red and shows the first child under both currency icons;
    /// otherwise the price is blue and those children are hidden.
    /// </summary>
    private void UpdateBuyInfo()
    {
        FurnitureMeta meta = FurnitureMeta.Get(m_id);
        float diamondPrice = meta.PriceDiamond1;
        float dollarPrice = meta.PriceDollar1;
        if ((m_PriceMoney.activeSelf && (int)dollarPrice > PlayerData.Instance.Money)
         || (m_PriceDiamond.activeSelf && (int)diamondPrice > PlayerData.Instance.Diamond))
        {
            m_PurchaseMoney.transform.GetChild(0).gameObject.SetActive(true);
            m_PurchaseDiamond.transform.GetChild(0).gameObject.SetActive(true);
            m_PurchasePrice.color = new Color(255f / 255f, 115f / 255f, 115 / 255f, 1f);
        }
        else
        {
            m_PurchaseMoney.transform.GetChild(0).gameObject.SetActive(false);
            m_PurchaseDiamond.transform.GetChild(0).gameObject.SetActive(false);
            m_PurchasePrice.color = new Color(91f / 255f, 137 / 255f, 171 / 255f, 1f);
        }
    }

    private void BuyFitment(int ShopId, int ShopType, string UserId, string FaceName)
    {
        DealInfoReceive receive = new DealInfoReceive()
        {
            shopId = ShopId,
            shopType = ShopType
        };

        string requestString = JsonUtility.ToJson(receive);

        // The shop id and type are sent as JSON together with the user id and request name, and
        // the reply goes to BuyFitmentSuccess.
        NetworkClient.Instance.NetworkRequest(UserId, FaceName, requestString, BuyFitmentSuccess);
    }

    private void BuyFitmentSuccess(BackBean ReceiveData)
    {
        // A failed request leaves the tile unchanged.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
            return;

        DealInfoBack info = JsonUtility.FromJson<DealInfoBack>(ReceiveData.backStr);
        // Rewards are applied before the refresh, so the counts read the updated inventory.
        PlayerData.Instance.ReceiveRewardBackdata(info.addReward, info.delReward);

        UpdateSoltAndFurniture();
        OnPurchaseFinish();
    }

    public void UpdateSoltAndFurniture()
    {
        m_view.UpdateSlotList();
        UpdateCount();
        // Only tiles whose parent is named "shop" are marked owned. Their purchase tag hides once
        // the inventory holds at least one item.
        if (transform.parent.gameObject.name.Equals("shop"))
        {
            m_Owned.SetActive(true);
            if (PlayerData.Instance.GetInventory(m_id).itemCount > 0)
            {
                m_Purchase.SetActive(false);
            }
        }
    }

    public void UpdateCount()
    {
        // m_view is null until the list assigns it, so calls made before then do nothing.
        if (m_view != null)
        {
            m_Count = m_view.GetFurnitureCount(m_id);
        }
    }

    public void OnClickPurchase()
    {
        MusicManager.Instance.PlayPress();

        FurnitureMeta meta = FurnitureMeta.Get(m_id);
        float diamondPrice = meta.PriceDiamond1;
        float dollarPrice = meta.PriceDollar1;
        // Uses the same affordability test as UpdateBuyInfo, sending shop type 2 with "buy_some".
        // If funds are short, the popup's confirm action opens the pay panel on the cash or
        // diamonds tab.
        if ((m_PriceMoney.activeSelf && (int)dollarPrice <= PlayerData.Instance.Money)
            || (m_PriceDiamond.activeSelf && (int)diamondPrice <= PlayerData.Instance.Diamond))
        {
            BuyFitment(m_id, 2, PlayerData.Instance.UserId.ToString(), "buy_some");
        }
        else if (m_PriceMoney.activeSelf && (int)dollarPrice > PlayerData.Instance.Money)
        {//钱不够     
                PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null,
                () => GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnCashToggle(true));
        }
        else if (m_PriceDiamond.activeSelf && (int)diamondPrice > PlayerData.Instance.Diamond)
        {//钻石不够
            PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null,
                () => GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnDiamondsToggle(true));
        }

    }

    private void OnPurchaseFinish()
    {
        m_Purchase.SetActive(false);
        m_Owned.SetActive(true);
    }

    public void ShowFurnitureInfo()
    {
        MusicManager.Instance.PlayPress();

        var info = gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>();
        // UpdateCount is handed to the info panel so this tile can refresh its count.
        info.SetFitmentInfo(m_id, UpdateCount, true);
    }

    void OnDisable()
    {
        // Cancels the icon download when the tile is hidden, for example when the list hides
        // unused tiles.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }

    /// <summary>
    /// Scales the tile from its original size so it fits the scroll view, the icon height with it.
    /// Returns true only when the size changed.
    /// </summary>
    public bool FitScrollViewSize(float height, float width, out Vector2 newSize)
    {
        RectTransform rt = transform as RectTransform;
        newSize = rt.sizeDelta;
        // Zero sizes are rejected, which avoids dividing by zero and scaling before Awake has
        // recorded the original size.
        if (m_originSize.x <= 0 || m_originSize.y <= 0 || height <= 0 || width <= 0)
            return false;
        // Uniform scaling uses the tighter axis. For an original size of 200x250 in a view 300
        // wide and 500 tall, the scale is min(2, 1.5) = 1.5, giving 300x375. The icon keeps its
        // width and takes 1.5 times its original height.
        float scale = Mathf.Min(height / m_originSize.y, width / m_originSize.x);
        newSize = m_originSize * scale;
        if (rt.sizeDelta == newSize)
            return false;
        rt.sizeDelta = newSize;
        m_Icon.rectTransform.sizeDelta = new Vector2(m_Icon.rectTransform.sizeDelta.x, m_originIconHeight * scale);
        return true;
    }

    #region Private fields

    /// <summary>
    /// The int.MinValue start makes the first m_Count assignment always differ from the stored
    /// value, so the badges are set up at least once.
    /// </summary>
    private int _count = int.MinValue;   
    private bool _canSelect = true;
    private WWW m_www;
    private Vector2 m_originSize;
    private float m_originIconHeight;

    #endregion
}
