/*
 * Keeps a static instance and one lazily created PopupCtrl, instantiated under itself from
 * PopupPrefab. Each public method creates that popup on first use, then forwards its arguments to
 * it. Because only one popup object exists, a new show call replaces the content and callbacks of
 * any popup still on screen.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

[XLua.Hotfix ( HotfixFlag.Stateless)]
public class PopupMgr : MonoBehaviour
{
    public static PopupMgr Instance { get; private set; }


    public GameObject PopupPrefab;

    /// <summary>
    /// Null until the first show call, then reused for every popup.
    /// </summary>
    PopupCtrl MyPopupCtrl;

    /// <summary>
    /// 显示普通通知
    /// </summary>
    public GameObject ShowPopup(int TitleId, int InfoId, int EnterBtnId, UnityAction EnterBtnCollback = null)
    {
        if (MyPopupCtrl == null)
        {
            Init();
        }
        MyPopupCtrl.ShowPopup(TitleId, InfoId, EnterBtnId, EnterBtnCollback);
        // Returns the same shared GameObject on every call.
        return MyPopupCtrl.gameObject;
    }

    /// <summary>
    /// 通关成功或者失败
    /// </summary>
    public GameObject ShowPopup(int TitleId, int InfoId, int LeftBtnId, int RightBtnId, UnityAction LeftBtnCollback = null, UnityAction ok = null)
    {
        if (MyPopupCtrl == null)
        {
            Init();
        }
        MyPopupCtrl.ShowPopup(TitleId, InfoId, LeftBtnId, RightBtnId, LeftBtnCollback, ok);
        return MyPopupCtrl.gameObject;
    }

    /// <summary>
    /// 购买货币
    /// </summary>
    public void BuyMoneyShowPopup(int DiamondCount, int GoodsCount, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {

        if (MyPopupCtrl == null)
        {
            Init();
        }
        MyPopupCtrl.BuyMoneyShowPopup(DiamondCount,GoodsCount, LeftBtnCollback, RightBtnCollback);
    }


    /// <summary>
    /// 购买金钥匙
    /// </summary>
    public void BuyKeyShowPopup(int DiamondCount, int GoodsCount, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {
        if (MyPopupCtrl == null)
        {
            Init();
        }
        MyPopupCtrl.BuyKeyShowPopup(DiamondCount, GoodsCount, LeftBtnCollback, RightBtnCollback);
    }



    void Init()
    {
        // Parented under the manager, so it is destroyed along with it.
        GameObject PopupObj = Instantiate(PopupPrefab, transform);
        MyPopupCtrl = PopupObj. GetComponent<PopupCtrl>();

    }

    void Awake()
    {
        // Only the first manager to wake registers; later ones stay alive but cannot be reached
        // through Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void OnDestroy()
    {
        // Clears the instance only when this object registered it, so destroying a later duplicate
        // leaves it intact.
        if (Instance == this)
        {
            Instance = null;
        }
    }


} 
