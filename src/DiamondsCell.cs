/*
 * Shows one real-money diamond pack with an optional tag and a price localized by PurchaserMgr.
 * The bonus amount and ratio appear only until PlayerData reports the pack as bought.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class DiamondsCell : BaseCellInit<ShopRechargeMeta>
{
    //当前钻石数
    [SerializeField]
    private Text DiamondsCount;
    //额外加成
    [SerializeField]
    private Text Bonus;
    //价格
    [SerializeField]
    private Text Price;
    //标签
    [SerializeField]
    private GameObject LabelGo;
    //文本
    [SerializeField]
    private Text LabelText;
    //点击的按钮
    [SerializeField]
    private Button ClickBtn;

    //我的商品
    private ShopRechargeMeta MyGoods;

    public override void Init(ShopRechargeMeta Goods)
    {
        MyGoods = Goods;
        //标签
        if (Goods.GoodsTag == 1)
        {
            // GoodsTag 1 or 2 picks label text 6101 or 6102, and any other value hides the label.
            LabelText.text = TextContentMeta.GetText(6101);
            LabelGo.SetActive(true);
        }
        else if(Goods.GoodsTag == 2)
        {
            LabelText.text = TextContentMeta.GetText(6102);
            LabelGo.SetActive(true);
        }
        else
        {
            LabelGo.SetActive(false);
        }
        //是否已经购买
        if (PlayerData.Instance.IsBuyGoods(Goods.GoodsId))
        {
            // After purchase only the base Diamonds show and the bonus row (Bonus's parent) is
            // hidden. Before purchase the count includes AddedGive, so 100 + 20 shows 120.
            DiamondsCount.text = Goods.Diamonds.ToString("N0");
            Bonus.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            DiamondsCount.text = (Goods.Diamonds + Goods.AddedGive).ToString("N0");
            Bonus.transform.parent.gameObject.SetActive(true);
            Bonus.text = Goods.AddedRatio;
        }
        Price.text = PurchaserMgr.Instance.GetLocalizedPrice(Goods.UnityId);
        ClickBtn.onClick.RemoveAllListeners();
        ClickBtn.onClick.AddListener(BuyGoods);
    }

    //购买商品
    private void BuyGoods()
    {
        MusicManager.Instance.PlayPress();
        // A successful purchase reruns Init, so the bonus disappears if PlayerData now lists the
        // pack as bought.
        PurchaserMgr.Instance.BuyProductID(MyGoods.UnityId, delegate () { Init(MyGoods); });
    }
}
