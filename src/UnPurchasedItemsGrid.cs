/*
 * Shows one unbought furniture item in a list owned by an UnPurchasedItems panel, with its name,
 * brand, price and a remotely loaded picture. Init stores the panel and id. UpdatePrice runs again
 * every LateUpdate, so the price badges follow the player's current money and diamonds. Buy either
 * sends a purchase request or, when the player cannot afford the item, offers the pay panel. A
 * successful reply applies the reward change, hides this grid and reports it to the panel through
 * BuyOne.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using CatFramework;

[Hotfix(HotfixFlag.Stateless)]
public class UnPurchasedItemsGrid : MonoBehaviour {
    private int _id;
    public int m_id {
        get { return _id; }
        private set { _id = value; }
    }

    public RawImage m_Icon;
    public GameObject m_Loading;

    //品牌
    public Text m_Brand;
    //家具名称
    public Text m_NameText;
    //是否购买
    public GameObject m_PriceMoney;
    public GameObject m_PriceMoneyRed;
    public GameObject m_PriceDiamond;
    public GameObject m_PriceDiamondRed;

    public Text m_Price;
    //以上是的预制体
    private UnPurchasedItems m_panel;
    void LateUpdate()
    {
        UpdatePrice();
    }
    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            // CancelTask gets this gameObject, the owner that Init passes to
            // AddFuniturePictureTask.
            RemoteTextureManager.Instance.CancelTask(gameObject);
        }
    }

    public void Init(UnPurchasedItems panel, int id)
    {
        m_panel = panel;
        m_id = id;
        var furnitureMeta = FurnitureMeta.Get(id);
        // Names longer than 15 characters are cut to their first 12 plus "...", so a 20-character
        // name shows as 15 characters. The brand below follows the same rule, and a missing brand
        // entry leaves a single space.
        m_NameText.text = FurnitureNameMeta.GetName(furnitureMeta.FurnitureNameId).Length <= 15 ? FurnitureNameMeta.GetName(furnitureMeta.FurnitureNameId) : FurnitureNameMeta.GetName(furnitureMeta.FurnitureNameId).Substring(0, 12) + "...";
        var furnitureClassMeta = FurnitureClassMeta.Get(furnitureMeta.FurnitureBrandId);
        if (furnitureClassMeta != null)
        {
            m_Brand.text = TextContentMeta.GetText(furnitureClassMeta.ClassNameId).Length <= 15 ? TextContentMeta.GetText(furnitureClassMeta.ClassNameId) : TextContentMeta.GetText(furnitureClassMeta.ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            m_Brand.text = " ";
        }
        UpdatePrice();

        // The loading marker is shown and the old texture cleared, so a reused grid does not show
        // the previous picture before the callback sets the new one.
        m_Loading.SetActive(true);
        m_Icon.texture = null;
        RemoteTextureManager.Instance.AddFuniturePictureTask(id, false, gameObject, (Texture2D tex) =>
        {
            m_Icon.texture = tex;
            m_Loading.SetActive(false);
        });
    }
    private void UpdatePrice()
    {
        var m = FurnitureMeta.Get(m_id);
        if (m != null)
        {
            // Each currency with a positive price shows either its normal badge, when the player
            // has enough, or its red badge. Example: PriceDollar1 500 with Money 300 turns on
            // m_PriceMoneyRed and colors the price text red.
            m_PriceMoney.SetActive(m.PriceDollar1 > 0 && FurnitureMeta.Get(m_id).PriceDollar1 <= PlayerData.Instance.Money);
            m_PriceDiamond.SetActive(m.PriceDiamond1 > 0 && FurnitureMeta.Get(m_id).PriceDiamond1 <= PlayerData.Instance.Diamond);

            m_PriceMoneyRed.SetActive(m.PriceDollar1 > 0 && FurnitureMeta.Get(m_id).PriceDollar1 > PlayerData.Instance.Money);
            m_PriceDiamondRed.SetActive(m.PriceDiamond1 > 0 && FurnitureMeta.Get(m_id).PriceDiamond1 > PlayerData.Instance.Diamond);

            // An item with both prices at 0 still shows the diamond badge, and the text then reads
            // "0".
            if (m.PriceDiamond1 == 0 && m.PriceDollar1 == 0)
            {
                m_PriceDiamond.SetActive(true);
            }

            // When both prices are set, the dollar price is the one shown.
            m_Price.text = m.PriceDollar1 > 0 ? m.PriceDollar1.ToString("N0") : m.PriceDiamond1.ToString("N0");
            m_Price.color = (m_PriceDiamondRed.activeSelf || m_PriceMoneyRed.activeSelf) ? new Color32(255, 115, 115, 255) : new Color32(91, 137, 171, 255);

        }
    }

    private void BuyFitment(int ShopId, int ShopType, string UserId, string FaceName)
    {
        DealInfoReceive ReceiveDataJson = new DealInfoReceive()
        {
            shopId = ShopId,
            shopType = ShopType,//1钻石，2金币
        };
        string SentJson = JsonUtility.ToJson(ReceiveDataJson);
        NetworkClient.Instance.NetworkRequest(UserId, FaceName, SentJson, BuyFitmentSuccess);
    }
    private void BuyFitmentSuccess(BackBean ReceiveData)
    {
        // A failed request returns here, leaving the grid visible and this code's balance changes
        // unapplied.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }
        DealInfoBack ReceiveDataJson = JsonUtility.FromJson<DealInfoBack>(ReceiveData.backStr);
        PlayerData.Instance.ReceiveRewardBackdata(ReceiveDataJson.addReward, ReceiveDataJson.delReward);

        gameObject.SetActive(false);
        m_panel.BuyOne(this);
    }

    public void Buy()
    {
        MusicManager.Instance.PlayPress();
        // The affordability test is repeated against current balances, because the badges reflect
        // the last UpdatePrice.
        if ((m_PriceMoney.activeSelf && FurnitureMeta.Get(m_id).PriceDollar1 <= PlayerData.Instance.Money) || (m_PriceDiamond.activeSelf && FurnitureMeta.Get(m_id).PriceDiamond1 <= PlayerData.Instance.Diamond))
        {
            BuyFitment(m_id, 2, PlayerData.Instance.UserId.ToString(), "buy_some");
        }
        else if (m_PriceMoneyRed.activeSelf && FurnitureMeta.Get(m_id).PriceDollar1 > PlayerData.Instance.Money)
        {
            // Confirming the popup opens the pay panel and calls OnCashToggle(true) on it. The
            // diamond branch below does the same with OnDiamondsToggle.
            PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnCashToggle(true);
            });
        }
        else if (m_PriceDiamondRed.activeSelf && FurnitureMeta.Get(m_id).PriceDiamond1 > PlayerData.Instance.Diamond)
        {
            PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnDiamondsToggle(true);
            });
        }
    }
}
