/*
 * Single-button popup like PopupCtrl's confirm layout, but it takes ready-made strings instead of
 * text ids. The strings are shown exactly as given, with no newline conversion. PopupTf is cached
 * in Awake, and ShowPopup depends on it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

public class PopupCtrlUpdate : MonoBehaviour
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

    RectTransform PopupTf;



    public void ShowPopup(string Title, string Info, string EnterBtnLabel, UnityAction EnterBtnCollback)
    {
        InfoText.transform.parent.gameObject.SetActive(true);
        BuyInfoGo.SetActive(false);
        // Restores full scale, because hiding is done by scaling the panel to zero.
        PopupTf.localScale = Vector3.one;
        PopupTf.SetAsLastSibling();
        EnterBtn.gameObject.SetActive(true);
        LeftBtn.gameObject.SetActive(false);
        RightBtn.gameObject.SetActive(false);


        TitleText.text = Title;
        InfoText.text = Info;
        EnterBtnText.text = EnterBtnLabel;

        // Clears earlier callbacks. Unlike PopupCtrl, no close listener is added, so a click runs
        // only the caller's callback.
        EnterBtn.onClick.RemoveAllListeners();
        if (EnterBtnCollback != null)
        {
            EnterBtn.onClick.AddListener(EnterBtnCollback);
        }
        
    }


    void ClosePopup()
    {
        MusicManager.Instance.PlayClose();
        PopupTf.localScale = Vector3.zero;
    }


    void Awake()
    {
        PopupTf = GetComponent<RectTransform>();
    }


}
