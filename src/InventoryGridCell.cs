/*
 * Draws one inventory cell and keeps its count current. Init stores the stock and the display
 * flags, then starts a picture download keyed by the image's GameObject and shows a loading
 * indicator until the download arrives. It also sets at most one badge, the count, the name, the
 * class text and the price. SkipToFurnitureInfo opens the item popup and gives it ChangeCount,
 * which rereads the count from PlayerData and redraws the count badges. OnDisable and OnDestroy
 * cancel the pending download.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class InventoryGridCell : MonoBehaviour
{
    [SerializeField]
    private RawImage FurnitureImage;
    [SerializeField]
    private GameObject LoadingGo;
    [SerializeField]
    private GameObject HotIcon;
    [SerializeField]
    private GameObject NewIcon;
    [SerializeField]
    private GameObject PrizeIcon;
    [SerializeField]
    private Text NumOne;
    [SerializeField]
    private Text NumMore;
    [SerializeField]
    private Text FurnitureName;
    [SerializeField]
    private Text FurnitureType;
    [SerializeField]
    private Image PriceIco;
    [SerializeField]
    private Text PriceText;

    [SerializeField]
    private Sprite MoneyIcon;

    [SerializeField]
    private Sprite JewelIcon;

    private StockBean MyStock;
    private bool MyIsShowNum;
    private bool MyIsShowTitle;
    /// <summary>
    /// Window in days used by both the new and the hot badge checks.
    /// </summary>
    private const int TitleDay = 7;

    public void Init(StockBean Stock,bool IsShowNum,bool IsShowTitle)
    {
        MyStock = Stock;
        MyIsShowNum = IsShowNum;
        MyIsShowTitle = IsShowTitle;

        FurnitureMeta meta = FurnitureMeta.Get(Stock.itemId);

        LoadingGo.SetActive(true);
        // Cleared so a reused cell doesn't show the previous item's picture while the new one
        // loads.
        FurnitureImage.texture = null;
        RemoteTextureManager.Instance.AddFuniturePictureTask(meta.FurnitureId, false,FurnitureImage.gameObject, (Texture2D MyTexture) => {
            LoadingGo.SetActive(false);
            FurnitureImage.texture = MyTexture;
        });

        // Badges are reset on every Init because cells are reused; at most one is shown, in the
        // order prize, then new, then hot.
        PrizeIcon.SetActive(false);
        NewIcon.SetActive(false);
        HotIcon.SetActive(false);
        if (IsShowTitle)
        {
            if (meta.IsPrice == 1)
            {
                PrizeIcon.SetActive(true);
            }
            else if (IsNew(meta.ActivateDate))
            {
                NewIcon.SetActive(true);
            }
            else if(IsHot(meta))
            {
                HotIcon.SetActive(true);
            }
        }

        InitCount();

        // Names longer than 15 characters are cut to their first 12 plus "...", so a 20-character
        // name shows as 15 characters.
        FurnitureName.text = FurnitureNameMeta.GetName(meta.FurnitureNameId).Length <= 15 ? FurnitureNameMeta.GetName(meta.FurnitureNameId) : FurnitureNameMeta.GetName(meta.FurnitureNameId).Substring(0, 12) + "...";
        // A brand id of 0 gets a single space instead of a class name.
        if (meta.FurnitureBrandId != 0)
        {
            FurnitureType.text = TextContentMeta.GetText(FurnitureClassMeta.Get(meta.FurnitureBrandId).ClassNameId).Length <= 15 ? TextContentMeta.GetText(FurnitureClassMeta.Get(meta.FurnitureBrandId).ClassNameId) : TextContentMeta.GetText(FurnitureClassMeta.Get(meta.FurnitureBrandId).ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            FurnitureType.text = " ";
        }

        // A positive diamond price takes precedence over the dollar price and uses the jewel icon.
        if (meta.PriceDiamond1 > 0)
        {
            PriceIco.sprite = JewelIcon;
            PriceText.text = meta.PriceDiamond1.ToString("N0");
        }
        else
        {
            PriceIco.sprite = MoneyIcon;
            PriceText.text = meta.PriceDollar1.ToString("N0");
        }

    }

    private void InitCount()
    {
        // Counts above 9 use the NumMore badge and counts from 1 to 9 use NumOne. Counts of zero
        // or less, or hidden counts, hide both, e.g. 12 shows NumMore with "12".
        if (MyIsShowNum && MyStock.itemCount > 9)
        {
            NumMore.text = MyStock.itemCount.ToString();
            NumMore.rectTransform.parent.gameObject.SetActive(true);
            NumOne.rectTransform.parent.gameObject.SetActive(false);
        }
        else if(MyIsShowNum && MyStock.itemCount > 0)
        {
            NumOne.text = MyStock.itemCount.ToString();
            NumOne.rectTransform.parent.gameObject.SetActive(true);
            NumMore.rectTransform.parent.gameObject.SetActive(false);
        }
        else
        {
            NumOne.rectTransform.parent.gameObject.SetActive(false);
            NumMore.rectTransform.parent.gameObject.SetActive(false);
        }
    }

    private void ChangeCount()
    {
        // Used as the popup's refresh callback, so the cell reflects any count change made in the
        // popup.
        MyStock.itemCount = PlayerData.Instance.GetInventory(MyStock.itemId).itemCount;
        InitCount();
    }

    private bool IsNew(string DateStr)
    {
        // Expects "year-month-day" and reads it as UTC midnight; fewer than three parts or a
        // non-numeric part throws.
        string[] DateStrArray = DateStr.Split('-');
        int Year = int.Parse(DateStrArray[0]);
        int Month = int.Parse(DateStrArray[1]);
        int Day = int.Parse(DateStrArray[2]);
        DateTime Date = new DateTime(Year,Month,Day,0,0,0,DateTimeKind.Utc);

        DateTime RequestTime = NetworkClient.Instance.SystemTime;
        TimeSpan TimeDifference = RequestTime.Subtract(Date);

        // True when at most 7 days have passed; a future date gives a negative difference and also
        // counts as new.
        return TimeDifference.TotalDays <= TitleDay;
    }

    private bool IsHot(FurnitureMeta meta)
    {
        DateTime RequestTime = NetworkClient.Instance.SystemTime;
        string[] HotDates = meta.HotDate;
        // The first hot date inside the window returns true; later dates aren't checked.
        foreach (var DateStr in HotDates)
        {
            string[] DateStrArray = DateStr.Split('-');
            int Year = int.Parse(DateStrArray[0]);
            int Month = int.Parse(DateStrArray[1]);
            int Day = int.Parse(DateStrArray[2]);
            DateTime Date = new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan TimeDifference = RequestTime.Subtract(Date);

            // Unlike IsNew, a future or same-moment date doesn't count.
            if (TimeDifference.TotalDays <= TitleDay && TimeDifference.TotalDays > 0)
            {
                return true;
            }
        }
        return false;
    }

    public void SkipToFurnitureInfo()
    {
        MusicManager.Instance.PlayPress();

        // Opens the FitmentInfoMgr popup through the nearest MainUI ancestor, passing the item id,
        // ChangeCount as the refresh callback and whether counts are shown.
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>().SetFitmentInfo(MyStock.itemId,ChangeCount,MyIsShowNum);
    }

    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(FurnitureImage.gameObject);
        }
    }

    /// <summary>
    /// Cancels here too, because a destroyed cell's callback would otherwise target a destroyed
    /// image.
    /// </summary>
    private void OnDestroy()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(FurnitureImage.gameObject);
        }
    }
}
