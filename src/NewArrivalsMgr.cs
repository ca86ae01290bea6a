/*
 * Builds the store's new-arrivals list. Furniture records are filtered by activation date, sorted
 * newest first, grouped by activation-date string and flattened into CellList rows for the
 * UILoopPlus base. That base then calls CreateCellFunc, which places each cell in a panel for its
 * date. Each group holds the items activated on that day plus earlier items whose HotDate lists
 * that day; it is capped at 60 and padded with furnitureId 0 cells to fill its last row.
 * RemoveAll, through CleanCellFunc, tears down panels and lists before a rebuild. The index field
 * is state shared between Init and CountWithinLimit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XLua;


[Hotfix]
public class NewArrivalsMgr : UILoopPlus<CellList>
{
    [SerializeField] private RectTransform ContentParent;
    [SerializeField] private RectTransform Contentrt;
    [SerializeField] private LayoutElement m_TopCube;
    [SerializeField] private LayoutElement m_BottomCube;
    [SerializeField] private DateTitleCtr m_DateTitleCtr;
    [SerializeField] private NewArrivalsGridCtr NewArrivalsGridPrefab;
    [SerializeField] private NewArrivalsGridPanelCtr NewArrivalsGridPanelPrefab;
    [SerializeField] private GameObject Shadow;
    [SerializeField] private GridLayoutGroup gridLaoyoutGroup;

    private int DayValue = 7;
    private List<FurnitureMeta> StoreFurnitureMetaList = new List<FurnitureMeta>();
    private List<NewArrivalsGridPanelCtr> NewArrivalsGridPanelList = new List<NewArrivalsGridPanelCtr>();
    /// <summary>
    /// Flattened cells handed to InitUILoop; cells of one date sit together, and each date's run is
    /// a multiple of LineNumber long.
    /// </summary>
    private List<CellList> FurnitureMetaList = new List<CellList>();
    /// <summary>
    /// Columns per row, recomputed by Init from the content width.
    /// </summary>
    private int LineNumber = 1;
    private List<String> DateList = new List<string>();
    /// <summary>
    /// Counter read by CountWithinLimit; reset to 0 before each date group so the cap applies per
    /// group.
    /// </summary>
    private int index = 0;

    public void Init()
    {
        // Columns per row: a 900-wide content with 200-wide cells gives floor(4.5) = 4. This is
        // the modulus used for row padding below.
        LineNumber = Mathf.FloorToInt(ContentParent.rect.width/gridLaoyoutGroup.cellSize.x);

        StoreFurnitureMetaList.Clear();
        NewArrivalsGridPanelList.Clear();
        FurnitureMetaList.Clear();
        DateList.Clear();

        // Keeps activated entries with IsPrice not 1 whose date passes isShowDate. Negating the
        // yyyymmdd key sorts later dates first; ties go by type id, then OrderBy.
        StoreFurnitureMetaList = FurnitureMeta.GetAll().Where(Current => Current.IsActivate == 1 && Current.IsPrice != 1 && isShowDate(Current))
            .OrderBy(Current => -Date(Current)).ThenBy(Current => Current.FurnitureTypeId).ThenBy(Current => Current.OrderBy).ToList();
        // With nothing to show, only the Shadow object is shown and the loop is never initialised.
        if (StoreFurnitureMetaList.Count <= 0)
        {
            Shadow.SetActive(true);
            return;
        }
        Shadow.SetActive(false);

        List<CellList> furnitureList = new List<CellList>();
        string CurrentData = StoreFurnitureMetaList[0].ActivateDate;
        int lastRowCount =0;


        index = 0;
        // After the sort, items of one date are adjacent, so a change in ActivateDate closes the
        // current group. A group is flushed here, and once more after the loop for the last date.
        for (int i = 0; i < StoreFurnitureMetaList.Count; i++)
        {

            if (StoreFurnitureMetaList[i].ActivateDate.Equals(CurrentData))
            {
                CellList CurrentMeta = new CellList() { currentData = CurrentData, furnitureId = StoreFurnitureMetaList[i].FurnitureId };
                furnitureList.Add(CurrentMeta);
            }
            else
            {

                // Records each date once, in display order.
                DateList.Add(CurrentData);
                foreach(FurnitureMeta m in GetHotList(CurrentData, StoreFurnitureMetaList))
                {
                    CellList CurrentMeta = new CellList() { currentData = CurrentData, furnitureId = m.FurnitureId };
                    furnitureList.Add(CurrentMeta);
                }

                // Where calls CountWithinLimit() once per element in order, keeping the first 60 since
                // index was last reset.
                furnitureList = furnitureList.Where(Current => CountWithinLimit()).ToList();

                // Pads the group to whole rows: 10 items with 4 columns leave 10 % 4 = 2, so 4 - 2
                // = 2 empty cells are added, giving 12. The same CellList instance fills every
                // padding slot.
                lastRowCount = furnitureList.Count % LineNumber;
                if (lastRowCount != 0)
                {
                    CellList CurrentMeta = new CellList() { currentData = CurrentData, furnitureId = 0 };
                    for (int j = 0; j < LineNumber - lastRowCount; j++)
                    {
                        furnitureList.Add(CurrentMeta);
                    }
                }
    

                FurnitureMetaList.AddRange(furnitureList);
                // Starts the next group with the item that broke the run; index is reset so the 60
                // cap counts from this group.
                CurrentData = StoreFurnitureMetaList[i].ActivateDate;
                furnitureList.Clear();
                index = 0;
                CellList CurrentMetas = new CellList() { currentData = CurrentData, furnitureId = StoreFurnitureMetaList[i].FurnitureId };
                furnitureList.Add(CurrentMetas);
            }
        }
        // Flushes the final group with the same hot-list, cap and padding steps as inside the
        // loop.
        DateList.Add(CurrentData);
        foreach (FurnitureMeta m in GetHotList(CurrentData, StoreFurnitureMetaList))
        {
            CellList CurrentMeta = new CellList() { currentData = CurrentData, furnitureId = m.FurnitureId };
            furnitureList.Add(CurrentMeta);
        }
        furnitureList = furnitureList.Where(Current => CountWithinLimit()).ToList();
        lastRowCount = furnitureList.Count % LineNumber;
        if (lastRowCount != 0)
        {
            CellList CurrentMeta = new CellList() { currentData = CurrentData, furnitureId = 0 };
            for (int j = 0; j < LineNumber - lastRowCount; j++)
            {
                furnitureList.Add(CurrentMeta);
            }
        }


        FurnitureMetaList.AddRange(furnitureList);

        InitUILoop(FurnitureMetaList);
    }

    private bool isShowDate(FurnitureMeta meta)
    {
        // Passes an item only if its y-m-d ActivateDate is on or after a fixed UTC cutoff and not
        // after the server's SystemTime. A date without three numeric parts makes int.Parse throw.
        DateTime NowTime = NetworkClient.Instance.SystemTime;
        DateTime ActivateNowTime = new DateTime(2017, 9, 16,0,0,0,DateTimeKind.Utc);

        string[] dateParts = meta.ActivateDate.Split('-');

        DateTime CurrentTime = new DateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), 0, 0, 0, DateTimeKind.Utc);

        TimeSpan ActivateDiff = CurrentTime.Subtract(ActivateNowTime);
        TimeSpan diff = NowTime.Subtract(CurrentTime);
        if(ActivateDiff.TotalDays >= 0 && diff.TotalDays >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private List<FurnitureMeta> GetHotList(string dateTime, List<FurnitureMeta> StoreFurnitureList)
    {
        // Searches FurnitureMeta.GetAll(), so Init's activation and price filters do not apply
        // here. It keeps records whose HotDate array holds this exact date string and that were
        // activated earlier, sorted like the main list.
        return FurnitureMeta.GetAll().Where(Current =>Current.HotDate != null && Array.IndexOf(Current.HotDate, dateTime) >= 0 &&
        !Current.ActivateDate.Equals(dateTime) && IsEarlierDate(Current.ActivateDate, dateTime)).OrderBy(Current => -Date(Current)).ThenBy(Current => Current.FurnitureTypeId).ThenBy(Current => Current.OrderBy).ToList();

        
    }

    /// <summary>
    /// True if the first date is earlier; each date is compared as yyyymmdd, e.g. 2018-3-5 and
    /// 2018-03-05 both become 20180305.
    /// </summary>
    private bool IsEarlierDate(string FirstDateTime , string SecondDateTime)
    {
        string[] FirstTime = FirstDateTime.Split('-');
        string[] SecondTime = SecondDateTime.Split('-');

        if (int.Parse(FirstTime[0]) * 10000 + int.Parse(FirstTime[1]) * 100 + int.Parse(FirstTime[2]) < int.Parse(SecondTime[0]) * 10000 + int.Parse(SecondTime[1]) * 100 + int.Parse(SecondTime[2]))
        {
            return true;
        }
        else
        {
            return false;
        }

    }


    public void SetTop(float StopPosition)
    {
        // Forwards the stop position to SpeedinessStart on the NewArrivalsMgr component of this
        // game object.
        this.gameObject.GetComponent<NewArrivalsMgr>().SpeedinessStart(StopPosition);
    }

    public void RemoveAll()
    {
        // CleanCellFunc ignores its argument, so null is passed.
        CleanCellFunc(null);
    }

    private int Date(FurnitureMeta meta)
    {
        // Packs a y-m-d date into yyyymmdd, so a later date gives a larger int.
        string[] dateParts = meta.ActivateDate.Split('-');
        return int.Parse(dateParts[0]) * 10000 + int.Parse(dateParts[1]) * 100 + int.Parse(dateParts[2]);
    }

    private bool CountWithinLimit()
    {
        // Increments on every call, so it must be evaluated exactly once per element, which the
        // Where(...).ToList() callers do.
        index++;
        if(index <= 60)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void Update()
    {
        // Drives the UILoopPlus base each frame.
        BaseUpdate();
    }

    protected override RectTransform CreateCellFunc(CellList CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform rt = null;
        // A null LowCellRt means no recycled cell is available, so a new grid cell is instantiated
        // under its date panel. Otherwise the recycled cell is rebound and moved to that panel.
        if (LowCellRt == null)
        {
            RectTransform parent = getPanel(CellData).GetComponent<RectTransform>();
            rt = Instantiate(NewArrivalsGridPrefab, parent).GetComponent<RectTransform>();
            rt.localScale = Vector3.one;
            rt.GetComponent<NewArrivalsGridCtr>().SetNewArrivals(getPanel(CellData).currentDate, CellData.furnitureId);
        }
        else
        {
            RectTransform parent = getPanel(CellData).GetComponent<RectTransform>();
            rt = LowCellRt;
            rt.GetComponent<NewArrivalsGridCtr>().SetNewArrivals(getPanel(CellData).currentDate, CellData.furnitureId);
            rt.SetParent(parent);
        }
        return rt;
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        // Resets the spacer elements that every panel received through UpdateList.
        m_TopCube.preferredHeight = 0;
        m_BottomCube.preferredHeight = 0;

        StoreFurnitureMetaList.Clear();
        NewArrivalsGridPanelList.Clear();
        FurnitureMetaList.Clear();
        DateList.Clear();
        m_DateTitleCtr.ClearDateList();


        // Children are copied to a list first, so destroying them does not alter the transform
        // being enumerated.
        List<RectTransform> childrenS = new List<RectTransform>();
        foreach (RectTransform child in Contentrt)
        {
            childrenS.Add(child);
        }
        for (int i = 0; i < childrenS.Count; i++)
        {

            GameObject.Destroy(childrenS[i].gameObject);
        }

        // Rebuilds now, so the content size reflects the removal before the next measurement.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentParent);
    }

    protected override void AddCellFunc(List<CellList> CellList)
    {
    }

    private NewArrivalsGridPanelCtr getPanel(CellList currentMeta)
    {
        // Linear search with one panel per date string, created on first request, so panels appear
        // in the order their first cells are created.
        foreach (NewArrivalsGridPanelCtr panel in NewArrivalsGridPanelList)
        {
            if (panel.currentDate.Equals(currentMeta.currentData))
            {
                return panel;
            }

        }
        // Records the content offset before adding the panel; after the forced rebuild the panel's
        // own y is final. ContentHeight is |panel y + old content y| + 1: panel y -500 and content
        // y 120 give 381.
        float oldPosition = Contentrt.localPosition.y;
        NewArrivalsGridPanelCtr panelCtr = Instantiate(NewArrivalsGridPanelPrefab);
        panelCtr.transform.SetParent(Contentrt);
        panelCtr.transform.localScale = Vector3.one;
        panelCtr.UpdateList(currentMeta.currentData, m_TopCube, m_BottomCube, this.GetComponent<ScrollRect>().viewport,m_DateTitleCtr);
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentParent);
        panelCtr.ContentHeight = Mathf.Abs(panelCtr.GetComponent<RectTransform>().localPosition.y + oldPosition) + 1;
        NewArrivalsGridPanelList.Add(panelCtr);
        return panelCtr;
    }
}
