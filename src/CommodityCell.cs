/*
 * Shows one item that is bought with diamonds, where GoodsType 1 is gold and every other type is
 * keys, and runs its purchase chain. The chain is a confirm popup, then a local diamond check,
 * then a "buy_some" request, and finally the server's added and removed rewards are applied to
 * PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class CommodityCell : BaseCellInit<ShopConvertMeta>
{
    //商品图片
    [SerializeField]
    private Image GoodsIcon;
    //商品数量
    [SerializeField]
    private Text GoodsCount;
    //价格
    [SerializeField]
    private Text Price;
    //点击的按钮
    [SerializeField]
    private Button ClickBtn;

    //金币图片
    [SerializeField]
    private Sprite CashIcon;
    //钥匙图片
    [SerializeField]
    private Sprite KeysIcon;

    //我的商品
    private ShopConvertMeta MyGoods;

    public override void Init(ShopConvertMeta Goods)
    {
        MyGoods = Goods;
        // GoodsType 1 selects the cash sprite and text 6071, and any other value selects the keys
        // sprite and text 6072.
        GoodsIcon.sprite = Goods.GoodsType == 1 ? CashIcon : KeysIcon;
        GoodsCount.text = Goods.GoodsType == 1 ? string.Format("{0:N0} {1}", Goods.GoodsNum, TextContentMeta.GetText(6071)) : string.Format("{0:N0} {1}", Goods.GoodsNum, TextContentMeta.GetText(6072));
        Price.text = Goods.ConsumeDiamonds.ToString("N0");
        ClickBtn.onClick.RemoveAllListeners();
        ClickBtn.onClick.AddListener(ConfirmBuy);
    }

    //确认购买
    private void ConfirmBuy()
    {
        MusicManager.Instance.PlayPress();
        if(MyGoods.GoodsType == 1)//金币
        {
            // IsEnoughDiamonds is given to the popup as the callback that continues the purchase.
            PopupMgr.Instance.BuyMoneyShowPopup(MyGoods.ConsumeDiamonds, MyGoods.GoodsNum, null, IsEnoughDiamonds);
        }
        else//钥匙
        {
            PopupMgr.Instance.BuyKeyShowPopup(MyGoods.ConsumeDiamonds, MyGoods.GoodsNum, null, IsEnoughDiamonds);
        }
    }

    //钻石是否足够
    private void IsEnoughDiamonds()
    {
        // This check uses only the local balance. When it falls short, the popup's callback calls
        // OnDiamondsToggle(true) on the PayPopupMgr above this cell.
        if(PlayerData.Instance.Diamond >= MyGoods.ConsumeDiamonds)
        {
            BuyGoods();
        }
        else
        {
            PopupMgr.Instance.ShowPopup(6001, 3007, 5005, () => { gameObject.GetComponentInParent<PayPopupMgr>().OnDiamondsToggle(true); });
        }
    }

    //购买商品
    private void BuyGoods()
    {
        DealInfoReceive DealInfo = new DealInfoReceive
        {
            shopId = MyGoods.GoodsId,
            shopType = MyGoods.GoodsType == 1 ? 3 : 1
        };
        string TempStr = JsonUtility.ToJson(DealInfo);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "buy_some", TempStr, BuySucceed);
    }

    //购买成功
    private void BuySucceed(BackBean ReceiveData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }
        DealInfoBack DealBackInfo = JsonUtility.FromJson<DealInfoBack>(ReceiveData.backStr);
        // The balance changes come from the server's reward lists, not from a local subtraction of
        // ConsumeDiamonds.
        PlayerData.Instance.ReceiveRewardBackdata(DealBackInfo.addReward, DealBackInfo.delReward);
    }
}
