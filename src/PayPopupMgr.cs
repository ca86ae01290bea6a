/*
 * Drives a shop popup that lists four sections of purchasable items (cards, diamonds, cash and
 * keys) in one scroll view, with one tab per section. Each time the popup is enabled, Init
 * rebuilds every section's cells from the ShopRechargeMeta and ShopConvertMeta tables and selects
 * the card tab. Clicking a tab tweens the scroll content so that section's label lands at
 * TopLimit. Every frame, Update re-highlights whichever tab matches the section currently scrolled
 * to the top, so hand scrolling and tab clicks share the same highlight state.
 */
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
[Hotfix(HotfixFlag.Stateless)]
public class PayPopupMgr : MonoBehaviour
{
    /// <summary>
    /// Selects which tab SwitchToggle highlights: its bar is shown, and its text is bold and in the
    /// selected color.
    /// </summary>
    private enum PayToggle
    {
        CARD,
        DIAMONDS,
        CASH,
        KEYS,
    }
    //个按钮
    [SerializeField]
    Toggle CardToggle;
    [SerializeField]
    Toggle DiamondsToggle;
    [SerializeField]
    Toggle CashToggle;
    [SerializeField]
    Toggle KeysToggle;
    //个按钮的字体
    [SerializeField]
    Text CardText;
    [SerializeField]
    Text DiamondsText;
    [SerializeField]
    Text CashText;
    [SerializeField]
    Text KeysText;
    //个按钮下面显示隐藏的条；
    [SerializeField]
    GameObject CardBar;
    [SerializeField]
    GameObject DiamondsBar;
    [SerializeField]
    GameObject CashBar;
    [SerializeField]
    GameObject KeysBar;
    //用来挂载cell的RectTransform
    [SerializeField]
    RectTransform CardRt;
    [SerializeField]
    RectTransform DiamondsRt;
    [SerializeField]
    RectTransform CashRt;
    [SerializeField]
    RectTransform KeysRt;

    [SerializeField]
    RectTransform CardLabelRt;
    [SerializeField]
    RectTransform DiamondsLabelRt;
    [SerializeField]
    RectTransform CashLabelRt;
    [SerializeField]
    RectTransform KeysLabelRt;

    [SerializeField]
    ScrollRect ScrollView;
    
    [SerializeField]
    RectTransform ContentRt;
    [SerializeField]
    GameObject CardPrefab;
    [SerializeField]
    GameObject DiamondsPrefab;
    [SerializeField]
    GameObject CommodityPrefab;
    //字体
    [SerializeField]
    private Font Laoui;
    [SerializeField]
    private Font LaouiB;

    /// <summary>
    /// Screen-space y that a section label must reach to count as the current section; it is given
    /// for a 1920-pixel-high screen and rescaled in Awake.
    /// </summary>
    public float TopLimit;
    public float StartPos;
    public float Speed;
    private float Scale;
    private bool IsUpMove;
    private bool IsDownMove;
    
    private RectTransform LabelRt;
    /// <summary>
    /// Label of the last clicked tab; Update re-enables inertia once this label is back near
    /// TopLimit.
    /// </summary>
    private RectTransform currentRt = null;

    void Awake()
    {
        // Converts TopLimit to the actual screen height, e.g. a 960-pixel screen gives Scale 0.5
        // and a TopLimit of 800 becomes 400. This runs once per component, so the scaling is not
        // applied twice when the popup is re-enabled.
        Scale = Screen.height / 1920f;
        TopLimit *= Scale;
    }
    
    void OnEnable()
    {
        // Inertia may have been left off by a tween that was still running when the popup closed.
        ScrollView.inertia = true;
        Init();
    }


    void OnDisable()
    {
    }
    void Update()
    {
        if (IsUpMove)
        {
            ContentRt.position = new Vector3(ContentRt.position.x, ContentRt.position.y + Speed * Time.deltaTime, ContentRt.position.z);
            if (LabelRt.position.y >= TopLimit)
            {
                ContentRt.position = new Vector3(ContentRt.position.x, ContentRt.position.y - (LabelRt.position.y - TopLimit), ContentRt.position.z);
                IsUpMove = false;
                ScrollView.inertia = true;
            }
        }
        else
        if (IsDownMove)
        {
            ContentRt.position = new Vector3(ContentRt.position.x, ContentRt.position.y - Speed * Time.deltaTime, ContentRt.position.z);
            if (LabelRt.position.y <= TopLimit)
            {
                ContentRt.position = new Vector3(ContentRt.position.x, ContentRt.position.y - (LabelRt.position.y - TopLimit), ContentRt.position.z);
                IsDownMove = false;
                ScrollView.inertia = true;
            }
        }

        // MoveLabel turns inertia off for its tween; once the target label is within 10 units of
        // TopLimit, the user's scroll can coast again.
        if (currentRt != null)
        {
            if (Mathf.Abs(currentRt.position.y - TopLimit) < 10)
            {
                ScrollView.inertia = true;
            }
        }
        SwitchToggle();
    }



    private void Init()
    {
        // Scrolls back to the top so every reopen starts at the card section.
        ContentRt.anchoredPosition = new Vector2(ContentRt.anchoredPosition.x, 0);
        IsUpMove = false;
        IsDownMove = false;
        InitCard();
        InitDiamonds();
        InitCash();
        InitKeys();
        InitToggle();
    }
    
    private void InitCard()
    {
        //ToList将IEnumerable强转成List
        var ShopItems = ShopRechargeMeta.GetAll().Where(Current => Current.UnityId == "umonth").ToList();

        CloneCell<ShopRechargeMeta, CardCell>(CardRt, CardPrefab, ShopItems);
    }
    
    private void InitDiamonds()
    {
        var ShopItems = ShopRechargeMeta.GetAll().Where(Current => Current.UnityId != "umonth").OrderBy(Current => Current.OrderBy).ToList();

        CloneCell<ShopRechargeMeta, DiamondsCell>(DiamondsRt, DiamondsPrefab, ShopItems);
    }
    private void InitCash()
    {
        var ShopItems = ShopConvertMeta.GetAll().Where(Current => Current.GoodsType == 1).OrderBy(Current => Current.GoodsNum).ToList();
        CloneCell<ShopConvertMeta, CommodityCell>(CashRt, CommodityPrefab, ShopItems);
    }
    
    private void InitKeys()
    {
        var ShopItems = ShopConvertMeta.GetAll().Where(Current => Current.GoodsType == 2).OrderBy(Current => Current.GoodsNum).ToList();

        CloneCell<ShopConvertMeta, CommodityCell>(KeysRt, CommodityPrefab, ShopItems);
    }

    /// <summary>
    /// Makes ParentRt hold exactly one cell per item and passes each item to its cell's Init. It
    /// reuses existing children in order and instantiates only the shortfall. With 3 children and 5
    /// items, children 0–2 are reused and 2 are created; with 5 children and 2 items, children 2–4
    /// are destroyed. CellPrefab and the reused children must carry an S component.
    /// </summary>
    private void CloneCell<T, S>(RectTransform ParentRt, GameObject CellPrefab, List<T> DataList) where S : BaseCellInit<T>
    {
        int ChildCount = ParentRt.childCount;
        int i = 0;
        {
            for (i = 0; i < DataList.Count; i++)
            {
                GameObject Go;
                if (i < ChildCount)
                {
                    Go = ParentRt.GetChild(i).gameObject;
                }
                else
                {
                    Go = Instantiate(CellPrefab, ParentRt);
                }

                var Cell = Go.GetComponent<S>();
                Cell.Init(DataList[i]);
            }
            List<GameObject> ToBeDeleteList = new List<GameObject>();
            // The loop continues from i equal to DataList.Count, so only the surplus children are
            // collected.
            for (; i < ChildCount; i++)
            {
                ToBeDeleteList.Add(ParentRt.GetChild(i).gameObject);
            }
            for (i = 0; i < ToBeDeleteList.Count; i++)
            {
                Destroy(ToBeDeleteList[i]);
            }
        }
    }
    private void InitToggle()
    {
        // Clearing before adding keeps repeated OnEnable calls from stacking duplicate listeners.
        CardToggle.onValueChanged.RemoveAllListeners();
        CardToggle.onValueChanged.AddListener(OnCardToggle);

        DiamondsToggle.onValueChanged.RemoveAllListeners();
        DiamondsToggle.onValueChanged.AddListener(OnDiamondsToggle);

        CashToggle.onValueChanged.RemoveAllListeners();
        CashToggle.onValueChanged.AddListener(OnCashToggle);

        KeysToggle.onValueChanged.RemoveAllListeners();
        KeysToggle.onValueChanged.AddListener(OnKeysToggle);

        CardToggle.isOn = true;
        DiamondsToggle.isOn = false;
        CashToggle.isOn = false;
        KeysToggle.isOn = false;

        // Setting isOn raises onValueChanged only when the value changes, so this direct call
        // makes sure the card tab is highlighted and scrolled to even if it was already on.
        OnCardToggle(true);
    }
    /// <summary>
    /// 监听选项卡切换
    /// </summary>
    public void OnCardToggle(bool IsOn)
    {
        // Ignores the off event, so only the toggle being switched on plays the sound and moves
        // the view.
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        SwitchToggle(PayToggle.CARD);
        MoveLabel(CardLabelRt);
    }
    public void OnDiamondsToggle(bool IsOn)
    {
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        SwitchToggle(PayToggle.DIAMONDS);
        MoveLabel(DiamondsLabelRt);
    }
    public void OnCashToggle(bool IsOn)
    {
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        SwitchToggle(PayToggle.CASH);
        MoveLabel(CashLabelRt);
    }
    public void OnKeysToggle(bool IsOn)
    {
        if (!IsOn)
            return;
        MusicManager.Instance.PlayPress();

        SwitchToggle(PayToggle.KEYS);
        MoveLabel(KeysLabelRt);
    }

    /// <summary>
    /// 选项卡自动切换
    /// </summary>

    private void SwitchToggle()
    {
        
            // Checks Keys, Cash, Diamonds and then Card, and highlights the first one whose label
            // has reached TopLimit. For example, if Card and Diamonds are above TopLimit and Cash
            // is below it, Diamonds is chosen. If no label has reached TopLimit, the current
            // highlight is kept.
            if (KeysLabelRt.position.y >= TopLimit)
            {
                SwitchToggle(PayToggle.KEYS);
            }
            else if (CashLabelRt.position.y >= TopLimit)
            {
                SwitchToggle(PayToggle.CASH);
            }
            else if (DiamondsLabelRt.position.y >= TopLimit)
            {
                SwitchToggle(PayToggle.DIAMONDS);
            }
            else if (CardLabelRt.position.y >= TopLimit)
            {
                SwitchToggle(PayToggle.CARD);
            }

    }

    private void SwitchToggle(PayToggle ShowToggle)
    {
        CardBar.SetActive(ShowToggle == PayToggle.CARD);
        DiamondsBar.SetActive(ShowToggle == PayToggle.DIAMONDS);
        CashBar.SetActive(ShowToggle == PayToggle.CASH);
        KeysBar.SetActive(ShowToggle == PayToggle.KEYS);

        CardText.fontStyle = ShowToggle == PayToggle.CARD ? FontStyle.Bold : FontStyle.Normal;
        DiamondsText.fontStyle = ShowToggle == PayToggle.DIAMONDS ? FontStyle.Bold : FontStyle.Normal;
        CashText.fontStyle = ShowToggle == PayToggle.CASH ? FontStyle.Bold : FontStyle.Normal;
        KeysText.fontStyle = ShowToggle == PayToggle.KEYS ? FontStyle.Bold : FontStyle.Normal;

        // The selected tab's text gets one fixed color and every other tab gets a gray.
        CardText.color = ShowToggle == PayToggle.CARD ? new Color(91f/255f,137f/255f,171f/255f,1) : new Color(109f / 255f, 109f / 255f, 109f / 255f, 1);
        DiamondsText.color = ShowToggle == PayToggle.DIAMONDS ? new Color(91f / 255f, 137f / 255f, 171f / 255f, 1) : new Color(109f / 255f, 109f / 255f, 109f / 255f, 1);
        CashText.color = ShowToggle == PayToggle.CASH ? new Color(91f / 255f, 137f / 255f, 171f / 255f, 1) : new Color(109f / 255f, 109f / 255f, 109f / 255f, 1);
        KeysText.color = ShowToggle == PayToggle.KEYS ? new Color(91f / 255f, 137f / 255f, 171f / 255f, 1) : new Color(109f / 255f, 109f / 255f, 109f / 255f, 1);
    }

    /// <summary>
    /// 延迟ScrollView的Inertia，等物体停稳再开启
    /// </summary>
    private void MoveLabel(RectTransform CurrentRt)
    {
        // Rebuilding first makes the label positions reflect the freshly cloned cells before the
        // distance is measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentRt);
        // The extra 0.5 leaves the label just above TopLimit, so the per-frame >= checks select
        // this tab. For example, a label at 1500 with TopLimit 900 gives dis 599.5, and the label
        // ends at about 900.5.
        float dis = CurrentRt.position.y - TopLimit - 0.5f;

        ScrollView.inertia = false;
        currentRt = CurrentRt;
        RectTransform ScrollContent = ScrollView.content;
        // Tweens for 1 second with snapping on, so positions are rounded to whole units during the
        // move.
        ScrollContent.DOMoveY(ScrollContent.position.y - dis, 1, true);
    }

    public void HidePayPopup()
    {
        MusicManager.Instance.PlayClose();
        // Hiding is handed to the MainUI found in the parents, which receives this popup's
        // GameObject.
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }
}
