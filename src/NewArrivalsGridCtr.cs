/*
 * Drives one tile of the new-arrivals grid. SetNewArrivals fills the tile from the furniture
 * tables for an item id and the date of the group the item belongs to. Id 0 greys the tile out
 * instead. A filled tile starts a remote icon load, and the callback hides the loading marker. The
 * New and Hot badges come from comparing table dates with the server time over a seven-day window,
 * and the owned count is read from the player inventory. OnDisable cancels the icon task, so
 * OnEnable restarts the load if the picture has not arrived and refreshes the count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using XLua;

/*
- SetNewArrivals(currentData, furnitureId)
  - 设置UI显示内容
    - currentData
      - 这一组家具更新时间
    - furnitureId
      - 当前这个家具Id
*/

// 新到货详情-cell
[Hotfix(HotfixFlag.Stateless)]
public class NewArrivalsGridCtr : MonoBehaviour
{
    [SerializeField]
    private RawImage m_Icon;                    // 物品图标
    [SerializeField]
    private GameObject m_Loading;               // 物品Loading
    [SerializeField]
    private GameObject m_New;                   // New标志
    [SerializeField]
    private GameObject m_Prize;                   // Prize标志
    [SerializeField]
    private GameObject m_Hot;                   // Hot标志
    [SerializeField]
    private GameObject m_Count;                 // 数量
    [SerializeField]
    private GameObject m_LongCount;             // 数量
    [SerializeField]
    private Text m_Brand;                     // 品牌
    [SerializeField]
    private Text m_NameText;                     // 家具名称
    [SerializeField]
    private GameObject m_MoneyIcon;              // 金币价格图标
    [SerializeField]
    private GameObject m_DiamondIcom;            // 宝石价格图标
    [SerializeField]
    private Text m_Price;                      // 购买价格
    [SerializeField]
    private Button m_Button;                      // Button
    [SerializeField]
    private GameObject m_Shadow;                     // shadow

    /// <summary>
    /// Zero marks an empty tile; otherwise it must be a real table id, because OnEnable and
    /// UpdateCount look it up.
    /// </summary>
    public int m_FrnitureId { get; set; }                    // 当前这个物品id
    /// <summary>
    /// Window in days for the New and Hot badges, set to 7 in Awake.
    /// </summary>
    private int m_DayValue;                     // 距离时间设定值
    /// <summary>
    /// False while an icon load started by SetNewArrivals has not reported back; OnEnable uses it
    /// to restart a load that OnDisable cancelled.
    /// </summary>
    private bool isFuniturePicture;

    public string currentData { get; set; }

    void Awake()
    {
        m_DayValue = 7;
        isFuniturePicture = true;
        // Clearing first leaves ShowFurnitureInfo as the only click listener on the button.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(ShowFurnitureInfo);
    }

    // 设置newArrivals
    public void SetNewArrivals(string currentData, int furnitureId)
    {
        m_Loading.SetActive(true);
        if (RemoteTextureManager.Instance != null)
        {
            // A reused tile asks the texture manager to drop the task tied to this icon object
            // before it is given a new item.
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
        // Id 0 marks an empty slot: the tile is greyed and a reused tile drops the item it showed.
        if (furnitureId == 0)
        {
            m_FrnitureId = 0;
            m_NameText.text = m_Brand.text = m_Price.text = string.Empty;
            m_Icon.texture = null;
            m_New.SetActive(false);
            m_Hot.SetActive(false);
            m_Count.SetActive(false);
            m_LongCount.SetActive(false);
            m_MoneyIcon.SetActive(false);
            m_DiamondIcom.SetActive(false);
            m_Button.interactable = false;
            m_Shadow.SetActive(true);
            return;
        }
        m_Button.interactable = true;
        m_Shadow.SetActive(false);
        // Marked unloaded until the icon callback at the end of this method sets it back to true.
        isFuniturePicture = false;
        m_FrnitureId = furnitureId;
        // 读表设置内容
        FurnitureMeta currentFurniture = FurnitureMeta.Get(furnitureId);
        // 根据文本长度，对其进行裁剪操作
        m_NameText.text = FurnitureNameMeta.GetName(currentFurniture.FurnitureNameId).Length <= 19 ? FurnitureNameMeta.GetName(currentFurniture.FurnitureNameId) : FurnitureNameMeta.GetName(currentFurniture.FurnitureNameId).Substring(0, 16) + "...";
        // The brand row may be missing, in which case the brand text is cleared.
        FurnitureClassMeta classMeta = FurnitureClassMeta.Get(currentFurniture.FurnitureBrandId);
        if (classMeta != null)
        {
            // Like the name above (kept up to 19 characters, else the first 16 plus "..."), the
            // brand is kept up to 15 characters and is otherwise cut to 12 plus "...". For
            // example, a 20-character brand becomes its first 12 characters followed by "...".
            m_Brand.text = TextContentMeta.GetText(classMeta.ClassNameId).Length <= 15 ? TextContentMeta.GetText(classMeta.ClassNameId) : TextContentMeta.GetText(classMeta.ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            m_Brand.text = string.Empty;
        }
        m_Loading.SetActive(true);
        m_Icon.texture = null;             // 图片现在没有资源，先设置为空

        // A positive coin price wins; otherwise the diamond price is shown, even when it is zero.
        // N0 prints no decimals and uses group separators, e.g. 12500 as 12,500 under an English
        // culture.
        if (currentFurniture.PriceDollar1 > 0)
        {
            m_Price.text = currentFurniture.PriceDollar1.ToString("N0");
            m_MoneyIcon.SetActive(true);
            m_DiamondIcom.SetActive(false);
        }
        else
        {
            m_Price.text = currentFurniture.PriceDiamond1.ToString("N0");
            m_MoneyIcon.SetActive(false);
            m_DiamondIcom.SetActive(true);
        }

        // 设置'new'标签
        m_Hot.SetActive(false);
        // Prize is hidden here, and nothing in this method shows it again.
        m_Prize.SetActive(false);
        m_New.SetActive(false);

        // Badges are only considered for items whose IsActivate is 1; other items keep New and Hot
        // hidden.
        if (currentFurniture.IsActivate == 1)
        {
            DateTime currentTime = NetworkClient.Instance.SystemTime;
            // 上架时间距当前时间不超过m_DayValue天即算new，热卖时间距当前时间不超过m_DayValue天即算hot
            string[] itemDate = currentFurniture.ActivateDate.Split('-');
            // Table dates are year-month-day strings split on '-' and read as midnight. A server
            // time 7 days and 3 hours after that date gives TotalDays 7.125, which is over 7, so
            // the item is not new. A date still in the future gives a negative span and counts as
            // new.
            DateTime itemTime = new DateTime(int.Parse(itemDate[0]), int.Parse(itemDate[1]), int.Parse(itemDate[2]), 0, 0, 0, DateTimeKind.Utc);
            TimeSpan interValTime = currentTime.Subtract(itemTime);
            if (interValTime.TotalDays <= m_DayValue)
            {
                m_New.SetActive(true);
            }
            string[] hotDate = currentFurniture.HotDate;
            foreach (var item in hotDate)
            {
                string[] hotDateParts = item.Split('-');
                DateTime hotTime = new DateTime(int.Parse(hotDateParts[0]), int.Parse(hotDateParts[1]), int.Parse(hotDateParts[2]), 0, 0, 0, DateTimeKind.Utc);
                TimeSpan hotInterval = currentTime.Subtract(hotTime);
                if (hotInterval.TotalDays <= m_DayValue)
                {
                    // 热卖时间在限定天数内，显示hot标志
                    m_Hot.SetActive(true);
                    // One hot date inside the window is enough to show Hot.
                    break;
                }
            }
            // 如果当前需要刷新的list的时间已经和当前时间隔m_DayValue
            string[] currentDate = currentData.Split('-');
            DateTime groupTime = new DateTime(int.Parse(currentDate[0]), int.Parse(currentDate[1]), int.Parse(currentDate[2]), 0, 0, 0, DateTimeKind.Utc);
            TimeSpan groupInterval = currentTime.Subtract(groupTime);
            // The group's own date overrides Hot. If that date is 7 or more days old, or later
            // than the server time, Hot is hidden again even when a hot date matched. New is
            // unaffected.
            if (groupInterval.TotalDays >= m_DayValue || groupInterval.TotalDays < 0)
            {
                m_Hot.SetActive(false);
            }
        }

        m_Count.SetActive(false);
        m_LongCount.SetActive(false);
        // A count of 1 to 9 uses the short badge, and 10 to 999 uses the long badge with the
        // number. Above 999 the long badge reads "999+", and zero or less shows neither badge.
        int count = PlayerData.Instance.GetInventory(currentFurniture.FurnitureId).itemCount;
        // 如果已经拥有，显示数量
        if (count / 10 == 0 && count > 0)
        {
            m_Count.SetActive(true);
            m_Count.GetComponentInChildren<Text>().text = count.ToString();
        }
        else if (count > 0)
        {
            m_LongCount.SetActive(true);
            if (count > 999)
            {
                m_LongCount.GetComponentInChildren<Text>().text = "999+";
            }
            else {
                m_LongCount.GetComponentInChildren<Text>().text = count.ToString();
            }
        }
        // 加载图片
        RemoteTextureManager.Instance.AddFuniturePictureTask(m_FrnitureId, false, m_Icon.gameObject, (Texture2D tex) =>
        {
            m_Loading.SetActive(false);
            m_Icon.texture = tex;
            isFuniturePicture = true;
        });
    }

    /// <summary>
    /// Re-reads the inventory count for the current id and redraws the count badges by the same
    /// rules as SetNewArrivals; it needs m_FrnitureId to be a real table id.
    /// </summary>
    public void UpdateCount() {
        FurnitureMeta currentFurniture = FurnitureMeta.Get(m_FrnitureId);
        m_Count.SetActive(false);
        m_LongCount.SetActive(false);
        int count = PlayerData.Instance.GetInventory(currentFurniture.FurnitureId).itemCount;
        // 如果已经拥有，显示数量
        if (count / 10 == 0 && count > 0)
        {
            m_Count.SetActive(true);
            m_Count.GetComponentInChildren<Text>().text = count.ToString();
        }
        else if (count > 0)
        {
            m_LongCount.SetActive(true);
            if (count > 999)
            {
                m_LongCount.GetComponentInChildren<Text>().text = "999+";
            }
            else
            {
                m_LongCount.GetComponentInChildren<Text>().text = count.ToString();
            }
        }
    }

    // 调取详情面板
    private void ShowFurnitureInfo()
    {
        // Finds the MainUI above this tile and opens the FitmentInfoMgr popup on it. It passes
        // UpdateCount so the popup can call back to refresh this tile's count.
        FitmentInfoMgr infoCtr = gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>();
        infoCtr.SetFitmentInfo(m_FrnitureId, UpdateCount, true);
        MusicManager.Instance.PlayPress();
    }

    void OnEnable()
    {
        // Restarts the icon load only for a real item whose picture has not arrived. The count is
        // refreshed on every enable, so inventory changes made while the tile was hidden show up.
        if (m_FrnitureId != 0 && !isFuniturePicture)
        {
            m_Loading.SetActive(true);
            RemoteTextureManager.Instance.AddFuniturePictureTask(m_FrnitureId, false, m_Icon.gameObject, (Texture2D tex) =>
            {
                m_Loading.SetActive(false);
                m_Icon.texture = tex;
                isFuniturePicture = true;
            });
        }
        if (m_FrnitureId != 0)
        {
            UpdateCount();
        }
    }

    void OnDisable()
    {
        // The null check lets this run after the texture manager is already gone.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
}
