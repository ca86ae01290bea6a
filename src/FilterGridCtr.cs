/*
 * Shows one furniture entry in a filter grid: its name, brand, price and currency icon, New and
 * Hot badges, owned count and a picture fetched remotely. SetFilterGridInfo fills every field from
 * the metadata for an id and queues a picture download; the download's callback hides the loading
 * indicator and shows the icon. isFuniturePicture records whether that callback has run, so
 * OnEnable queues the download again if the object was disabled mid-load, and OnDisable cancels
 * any task tied to the icon object. Clicking opens an info popup that receives UpdateCount, so the
 * owned count can be redrawn afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class FilterGridCtr : MonoBehaviour
{
    [SerializeField]
    private RawImage m_Icon;
    [SerializeField]
    private GameObject m_Loading;
    [SerializeField]
    private GameObject m_New;
    [SerializeField]
    private GameObject m_Prize;
    [SerializeField]
    private GameObject m_Hot;
    [SerializeField]
    private GameObject m_Count;
    [SerializeField]
    private GameObject m_LongCount;
    [SerializeField]
    private Text m_Brand;
    [SerializeField]
    private Text m_NameText;
    [SerializeField]
    private GameObject m_MoneyIcon;
    [SerializeField]
    private GameObject m_DiamondIcom;
    [SerializeField]
    private Text m_Price;
    [SerializeField]
    private Button m_Button;
    /// <summary>
    /// Badge window in days. New shows while the activation date is at most this many days old,
    /// which a future date also passes. Hot shows while a hot date is more than zero and at most
    /// this many days old.
    /// </summary>
    [SerializeField]
    private int m_DayValue = 7;

    private int m_FrnitureId { get; set; }

    private Vector2 m_originSize;
    private float m_originIconHeight;
    /// <summary>
    /// False while a picture load is outstanding. SetFilterGridInfo clears it and the load callback
    /// sets it, and OnEnable reads it to decide whether to queue the load again.
    /// </summary>
    private bool isFuniturePicture = true;

    private void Awake()
    {
        m_originSize = (transform as RectTransform).rect.size;
        m_originIconHeight = m_Icon.rectTransform.rect.height;
        // Clearing first leaves ShowFurnitureInfo as the only click listener, even if the prefab
        // had already added listeners.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(ShowFurnitureInfo);
    }

    public void SetFilterGridInfo(int furnitureId)
    {
        isFuniturePicture = false;
        m_FrnitureId = furnitureId;
        FurnitureMeta meta = FurnitureMeta.Get(m_FrnitureId);

        string name = FurnitureNameMeta.GetName(meta.FurnitureNameId);
        // Names longer than 19 characters are cut to their first 16 plus "...", so a 25-character
        // name shows as 16 characters and the ellipsis, 19 in all.
        m_NameText.text = name.Length <= 19 ? name : name.Substring(0, 16) + "...";

        FurnitureClassMeta brandMeta = FurnitureClassMeta.Get(meta.FurnitureBrandId);
        if (brandMeta != null)
        {
            string brand = TextContentMeta.GetText(brandMeta.ClassNameId);
            // Same rule for brands: longer than 15 characters becomes the first 12 plus "...", 15
            // in all.
            m_Brand.text = brand.Length <= 15 ? brand : brand.Substring(0, 12) + "...";
        }
        else
        {
            m_Brand.text = string.Empty;
        }

        if (RemoteTextureManager.Instance != null)
        {
            // Cancels a load still pending for this grid's previous id, so a late result for the
            // old item does not land on the new entry.
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);

        // The dollar price wins; the diamond price is shown only when the dollar price is zero or
        // less.
        if (meta.PriceDollar1 > 0f)
        {
            // "N0" gives group separators and no decimals, e.g. 12345 shows as "12,345" under an
            // English culture.
            m_Price.text = meta.PriceDollar1.ToString("N0");
            m_MoneyIcon.SetActive(true);
            m_DiamondIcom.SetActive(false);
        }
        else
        {
            m_Price.text = meta.PriceDiamond1.ToString("N0");
            m_MoneyIcon.SetActive(false);
            m_DiamondIcom.SetActive(true);
        }

        m_Hot.SetActive(false);
        m_Prize.SetActive(false);
        m_New.SetActive(false);

        // Badges apply only to activated items. Dates are read as "year-month-day" and taken as
        // UTC midnight; a string with fewer than three parts or with non-numeric parts throws.
        if (meta.IsActivate == 1)
        {
            DateTime now = NetworkClient.Instance.SystemTime;
            string[] activateParts = meta.ActivateDate.Split(new char[] { '-' });
            DateTime activateDate = new DateTime(int.Parse(activateParts[0]), int.Parse(activateParts[1]), int.Parse(activateParts[2]), 0, 0, 0, DateTimeKind.Utc);
            TimeSpan sinceActivate = now.Subtract(activateDate);
            // With a window of 7, an item activated 3.5 days ago shows New, one activated 8 days
            // ago does not, and a future date gives negative days and passes.
            if (sinceActivate.TotalDays <= m_DayValue)
            {
                m_New.SetActive(true);
            }

            foreach (string hotDate in meta.HotDate)
            {
                string[] hotParts = hotDate.Split(new char[] { '-' });
                DateTime hotStart = new DateTime(int.Parse(hotParts[0]), int.Parse(hotParts[1]), int.Parse(hotParts[2]), 0, 0, 0, DateTimeKind.Utc);
                TimeSpan sinceHot = now.Subtract(hotStart);
                // Unlike New, Hot needs strictly positive elapsed time, so future hot dates never
                // count. The first matching date is enough.
                if (sinceHot.TotalDays <= m_DayValue && sinceHot.TotalDays > 0d)
                {
                    m_Hot.SetActive(true);
                    break;
                }
            }
        }

        m_Count.SetActive(false);
        m_LongCount.SetActive(false);
        int count = PlayerData.Instance.GetInventory(meta.FurnitureId).itemCount;
        // Counts 1–9 use the short badge. Counts 10–999 use the long badge with the number, above
        // 999 the long badge reads "999+", and zero or less shows no badge.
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

        RemoteTextureManager.Instance.AddFuniturePictureTask(m_FrnitureId, false, m_Icon.gameObject, (Texture2D tex) =>
        {
            m_Loading.SetActive(false);
            m_Icon.gameObject.SetActive(true);
            m_Icon.texture = tex;
            isFuniturePicture = true;
        });
    }

    /// <summary>
    /// Reads the inventory again for the current id and redraws only the count badges, by the same
    /// rules as SetFilterGridInfo; the info popup gets it as its callback.
    /// </summary>
    public void UpdateCount()
    {
        FurnitureMeta meta = FurnitureMeta.Get(m_FrnitureId);
        m_Count.SetActive(false);
        m_LongCount.SetActive(false);
        int count = PlayerData.Instance.GetInventory(meta.FurnitureId).itemCount;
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

    private void ShowFurnitureInfo()
    {
        // Opens the popup through the nearest MainUI ancestor, so the grid must sit under one.
        FitmentInfoMgr infoMgr = gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>();
        infoMgr.SetFitmentInfo(m_FrnitureId, UpdateCount, true);
        MusicManager.Instance.PlayPress();
    }

    private void OnEnable()
    {
        // Runs only when a load was started but its callback never ran, for instance because
        // OnDisable cancelled it.
        if (!isFuniturePicture)
        {
            m_Loading.SetActive(true);
            RemoteTextureManager.Instance.AddFuniturePictureTask(m_FrnitureId, false, m_Icon.gameObject, (Texture2D tex) =>
            {
                m_Loading.SetActive(false);
                m_Icon.gameObject.SetActive(true);
                m_Icon.texture = tex;
                isFuniturePicture = true;
            });
        }
    }

    private void OnDisable()
    {
        // Skips cancelling when there is no manager instance.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
}
