/*
 * Shows a check-in list with one cell per day of the current server month, built by the UILoop
 * base from day numbers. OnEnable builds the list and scrolls to today, Update rebuilds it when
 * the day changes, and every cell gets openTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using XLua;

[Hotfix]
public class CheckinsSystem : UILoop<int>
{
    public GameObject personPerfabe;
    public RectTransform desParent;
    public float personPerfabeHeight = 298f;
    /// <summary>
    /// Server time at the last build; Update compares against it to notice a new day.
    /// </summary>
    System.DateTime openTime;

    public void ClosePopup()
    {
        MusicManager.Instance.PlayClose();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }
    void Update()
    {
        BaseUpdate();
        if (openTime.Month == NetworkClient.Instance.SystemTime.Month && openTime.Day != NetworkClient.Instance.SystemTime.Day)
        {
            // Resetting openTime before rebuilding stops the rebuild from repeating every frame.
            openTime = NetworkClient.Instance.SystemTime;
            SetDayList();
        }
    }
    
    void OnEnable()
    {
        openTime = NetworkClient.Instance.SystemTime;
        SetDayList();
        // Scrolls so today's row is at the top: on day 5 with the default height of 298, y = 298 *
        // 4 = 1192.
        desParent.anchoredPosition = new Vector2(desParent.anchoredPosition.x, personPerfabeHeight * (NetworkClient.Instance.SystemTime.Day-1));
    }
    public void SetDayList()
    {
        CleanRt();
        // One entry per day, valued 1 to N; a 30-day month gives 1..30.
        int[] allDay = new int[System.DateTime.DaysInMonth(NetworkClient.Instance.SystemTime.Year, NetworkClient.Instance.SystemTime.Month)];
        for (int i = 0; i < allDay.Length; i++)
        {
            allDay[i] = i + 1;
        }
        MaxNumber = allDay.Length;
        Init(new List<int>(allDay));
    }
    
    public void Init(List<int> getData)
    {
        InitUILoop(getData);
    }

    protected override RectTransform CreateCellFunc(int cellData, RectTransform parentRt, RectTransform lowCellRt)
    {
        RectTransform cellRt;
        // A null lowCellRt means there is no cell to reuse, so a new prefab instance is made under
        // desParent.
        if (lowCellRt == null)
        {
            cellRt = Instantiate(personPerfabe, desParent) .GetComponent<RectTransform>();
            cellRt.GetComponent<CheckinsRect>().IdleData(cellData, openTime);
            cellRt.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            cellRt = lowCellRt;
            cellRt.GetComponent<CheckinsRect>().IdleData(cellData, openTime);
            cellRt.SetParent(desParent);
        }

        return cellRt;
    }

    public void CleanRt()
    {
        BaseOnDisable();
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        // Clears every child of desParent, whatever ParentRt is.
        List<RectTransform> delRect = new List<RectTransform>();
        foreach (RectTransform item in desParent)
        {
            delRect.Add(item);
        }
        for (int i = 0; i < delRect.Count; i++)
        {
            Destroy(delRect[i].gameObject);
        }
    }
    
    protected override void AddCellFunc(List<int> CellList)
    {
      
    }
}
