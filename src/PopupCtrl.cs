/*
 * Drives one reusable popup panel in three layouts: a single confirm button, a two-button choice,
 * and a purchase view with diamond and goods counts. Each show method first resets which parts are
 * visible, scales the panel back to one and moves it to the end of its siblings, then fills in
 * text and rebuilds button listeners. Text comes from TextContentMeta by id. Closing only scales
 * the panel to zero, so the same object is shown again by the next call. PopupTf is assigned in
 * Awake, and every show and close method depends on it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

[XLua.Hotfix ( HotfixFlag.Stateless)]
public class PopupCtrl : MonoBehaviour
{
    public Text TitleText;
    public Text InfoText;

    /// <summary>
    /// 购买信息 预制物游戏物
    /// </summary>
    public GameObject BuyInfoGo;
    public Text DiamondCountText;//钻石数量

    public Text GoodsCountText;//道具数量
    public Image MoneyIcon;
    public Image KeyIcon;

    public Button EnterBtn;
    public Text EnterBtnText;
    
    public Button LeftBtn;
    public Text LeftBtnText;
    
    public Button RightBtn;
    public Text RightBtnText;

    /// <summary>
    /// Cached in Awake; show and close methods will fail on it if they run before Awake.
    /// </summary>
    RectTransform PopupTf;



    public void ShowPopup(int TitleId, int InfoId, int EnterBtnId, UnityAction EnterBtnCollback)
    {
        InfoText.transform.parent.gameObject.SetActive(true);
        BuyInfoGo.SetActive(false);
        // Hiding is done by scaling to zero, so showing must restore scale one; this class never
        // deactivates the panel itself.
        PopupTf.localScale = Vector3.one;
        // Last sibling is drawn above the other children of the same parent.
        PopupTf.SetAsLastSibling();
        EnterBtn.gameObject.SetActive(true);
        LeftBtn.gameObject.SetActive(false);
        RightBtn.gameObject.SetActive(false);


        // Text entries hold line breaks as a backslash followed by n; Replace turns each pair into
        // a real newline.
        TitleText.text = TextContentMeta.GetText(TitleId).Replace("\\n","\n");
        InfoText.text = TextContentMeta.GetText(InfoId).Replace("\\n", "\n");
        EnterBtnText.text = TextContentMeta.GetText(EnterBtnId).Replace("\\n", "\n");

        // Clears the callbacks from the previous show so a reused popup does not fire stale ones.
        EnterBtn.onClick.RemoveAllListeners();
        // ConfirmClosePopup runs before the caller's callback, so the popup is already hidden when
        // that callback runs.
        EnterBtn.onClick.AddListener(ConfirmClosePopup);
        if (EnterBtnCollback != null)
        {
            EnterBtn.onClick.AddListener(EnterBtnCollback);
        }
        
    }

    public void ShowPopup(int TitleId, int InfoId, int LeftBtnId, int RightBtnId, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {
        InfoText.transform.parent.gameObject.SetActive(true);
        BuyInfoGo.SetActive(false);
        PopupTf.localScale = Vector3.one;
        PopupTf.SetAsLastSibling();
        // Two-button layout: the left button closes through ClosePopup with the close sound, and
        // the right one through ConfirmClosePopup with the press sound. On each button the
        // caller's callback is added after the close listener, so it runs once the popup is
        // already hidden.
        EnterBtn.gameObject.SetActive(false);
        LeftBtn.gameObject.SetActive(true);
        RightBtn.gameObject.SetActive(true);

        TitleText.text = TextContentMeta.GetText(TitleId).Replace("\\n", "\n");
        InfoText.text = TextContentMeta.GetText(InfoId).Replace("\\n", "\n");
        

        LeftBtnText.text = TextContentMeta.GetText(LeftBtnId).Replace("\\n", "\n");
        LeftBtn.onClick.RemoveAllListeners();
        LeftBtn.onClick.AddListener(ClosePopup);
        if (LeftBtnCollback != null)
        {
            LeftBtn.onClick.AddListener(LeftBtnCollback);
        }

        
        RightBtnText.text = TextContentMeta.GetText(RightBtnId).Replace("\\n", "\n");
        RightBtn.onClick.RemoveAllListeners();
        RightBtn.onClick.AddListener(ConfirmClosePopup);
        if (RightBtnCollback != null)
        {
            RightBtn.onClick.AddListener(RightBtnCollback);
        }
    }

    /// <summary>
    /// 购买货币
    /// </summary>
    public void BuyMoneyShowPopup(int DiamondCount, int GoodsCount, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {
        // Only the icon differs between the two purchase popups; the shared layout and buttons are
        // set up in BuyShowPopup.
        MoneyIcon.gameObject.SetActive(true);
        KeyIcon.gameObject.SetActive(false);

        BuyShowPopup(DiamondCount, GoodsCount, LeftBtnCollback, RightBtnCollback);
    }

    /// <summary>
    /// 购买金钥匙
    /// </summary>
    public void BuyKeyShowPopup(int DiamondCount, int GoodsCount, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {
        MoneyIcon.gameObject.SetActive(false);
        KeyIcon.gameObject.SetActive(true);

        BuyShowPopup(DiamondCount, GoodsCount, LeftBtnCollback, RightBtnCollback);
    }


    void BuyShowPopup(int DiamondCount, int GoodsCount, UnityAction LeftBtnCollback, UnityAction RightBtnCollback)
    {
        // The purchase layout hides the info text's parent and shows BuyInfoGo instead; the other
        // show methods reverse this.
        InfoText.transform.parent.gameObject.SetActive(false);
        BuyInfoGo.SetActive(true);
        PopupTf.localScale = Vector3.one;
        PopupTf.SetAsLastSibling();
        EnterBtn.gameObject.SetActive(false);
        LeftBtn.gameObject.SetActive(true);
        RightBtn.gameObject.SetActive(true);

        // Title and button labels use fixed text ids here rather than ids from the caller.
        TitleText.text = TextContentMeta.GetText(6001).Replace("\\n", "\n");
        // N0 adds group separators and drops decimals, so 12345 shows as 12,345 under an English
        // culture.
        DiamondCountText.text = DiamondCount.ToString("N0");
        GoodsCountText.text = GoodsCount.ToString("N0");

        LeftBtnText.text = TextContentMeta.GetText(5006).Replace("\\n", "\n");
        LeftBtn.onClick.RemoveAllListeners();
        LeftBtn.onClick.AddListener(ClosePopup);
        if (LeftBtnCollback != null)
        {
            LeftBtn.onClick.AddListener(LeftBtnCollback);
        }

        

        RightBtnText.text = TextContentMeta.GetText(5005).Replace("\\n", "\n");
        RightBtn.onClick.RemoveAllListeners();
        RightBtn.onClick.AddListener(ConfirmClosePopup);
        if (RightBtnCollback != null)
        {
            RightBtn.onClick.AddListener(RightBtnCollback);
        }
    }

    
    
    


    /// <summary>
    /// Differs from ConfirmClosePopup only in the sound played; both leave the panel active at
    /// scale zero, ready for reuse.
    /// </summary>
    void ClosePopup()
    {
        MusicManager.Instance.PlayClose();
        PopupTf.localScale = Vector3.zero;
    }

    void ConfirmClosePopup()
    {
        MusicManager.Instance.PlayPress();
        PopupTf.localScale = Vector3.zero;
    }


    void Awake()
    {
        PopupTf = GetComponent<RectTransform>();
    }


}
