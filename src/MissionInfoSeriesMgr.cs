/*
 * Fills the detail panel for a mission that belongs to a series. Init stores the mission, runs the
 * base setup, rebuilds one progress icon per series mission and one cell per series reward, then
 * sets WaitFps to 0. That makes Update lay the finished and unfinished lines over the icons for
 * the next 30 frames. SeriesProgress fills IconRtList, CurrentNumber and AllNumber, and Update and
 * Refresh index into them, so Init has to run before either. BackShow reloads the base rewards and
 * calls Refresh to mark the current icon done if the mission has since been finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionInfoSeriesMgr : MissionInfoBase, IPanelUIBase
{
    [SerializeField] private Text TypeText;
    [SerializeField] private Text NumberText;
    [SerializeField] private Text TimeText;

    [SerializeField] private GameObject IconPrefab;
    [SerializeField] private RectTransform IconParent;
    [SerializeField] private RectTransform LineUnfinish;
    [SerializeField] private RectTransform LineFinish;

    [SerializeField] private Text SeriesPrizeText;
    [SerializeField] private Text SeriesPrizeInfo;
    [SerializeField] private RectTransform SeriesPrizeCellParent;
    [SerializeField] private GameObject SeriesPrizePrefab;
    [SerializeField] private GameObject SeriesFurniturePrizePrefab;

    [SerializeField] private Sprite IconFinish;
    [SerializeField] private Sprite IconUnfinish;
    [SerializeField] private Sprite IconCurrent;
    [SerializeField] private Sprite IconNext;

    /// <summary>
    /// Set by Init; Refresh returns early while it is still null.
    /// </summary>
    private MissionMeta MyMission;
    private float CellWidth;
    /// <summary>
    /// AllNumber counts every mission in the series. CurrentNumber counts those whose start date is
    /// not later than MyMission's, so with distinct dates it is the 1-based position of the current
    /// mission.
    /// </summary>
    private int AllNumber;
    private int CurrentNumber;
    /// <summary>
    /// Starts at 30 so that Update does nothing until Init resets it to 0.
    /// </summary>
    private int WaitFps = 30;
    /// <summary>
    /// Icon transforms in series order. They are read by position in Update and Refresh.
    /// </summary>
    private List<RectTransform> IconRtList = new List<RectTransform>();

    public void SkipShow()
    {

    }

    public void SkipHide()
    {

    }

    public void BackShow()
    {
        BaseRefresh();//加载之前关卡奖励
        Refresh();//刷新系列关卡完成情况
    }

    public void BackHide()
    {
        CleanCell(CellParent);
        CleanCell(IconParent);
        CleanCell(SeriesPrizeCellParent);
    }

    public void Init(MissionMeta Mission)
    {
        MyMission = Mission;
        BaseInit(MyMission);
        // Moves the prize row back to x 0 before new cells are added, keeping its y and z.
        SeriesPrizeCellParent.localPosition = new Vector3(0, SeriesPrizeCellParent.localPosition.y, SeriesPrizeCellParent.localPosition.z);
        CleanCell(SeriesPrizeCellParent);
        CellWidth = SeriesPrizePrefab.GetComponent<RectTransform>().sizeDelta.x;

        List<MissionMeta> SeriesList = new List<MissionMeta>();
        // Mission ids are resolved in table order, and that order becomes the left-to-right order
        // of the icons.
        foreach (int MissionId in MissionSeriesMeta.Get(Mission.MissionSeriesId).MissionId)
        {
            SeriesList.Add(MissionMeta.Get(MissionId));
        }
        SeriesProgress(SeriesList);

        SeriesPrizeList(MissionSeriesMeta.Get(MyMission.MissionSeriesId));

        // Restarts the 30-frame line layout in Update.
        WaitFps = 0;
    }

    /// <summary>
    /// The list is non-generic, so the foreach below casts each element to MissionMeta.
    /// </summary>
    void SeriesProgress(IEnumerable SeriesList)
    {
        AllNumber = 0;
        CurrentNumber = 0;
        bool IsAllFinish = true;

        IconRtList.Clear();
        CleanCell(IconParent);

        foreach (MissionMeta mission in SeriesList)
        {
            AllNumber++;
            GameObject Icon = Instantiate(IconPrefab, IconParent);
            Image IconImage = Icon.GetComponent<Image>();
            IconRtList.Add(IconImage.rectTransform);

            // Example: a series with start dates A < B < C, where MyMission is B. A counts and
            // shows finished or unfinished, B counts and shows finished or current, and C shows
            // next. The result is CurrentNumber 2, AllNumber 3 and the text "2/3".
            if (mission.MissionStartDate < MyMission.MissionStartDate)
            {
                CurrentNumber++;
                if (MissionTool.IsMissionFinish(mission.MissionId))
                    IconImage.sprite = IconFinish;
                else
                {
                    IconImage.sprite = IconUnfinish;
                    // Only an unfinished earlier mission clears IsAllFinish. The current and later
                    // missions never affect it.
                    IsAllFinish = false;
                }
            }
            else if (mission.MissionStartDate == MyMission.MissionStartDate)
            {
                CurrentNumber++;
                if (MissionTool.IsMissionFinish(mission.MissionId))
                    IconImage.sprite = IconFinish;
                else
                    IconImage.sprite = IconCurrent;
            }
            else IconImage.sprite = IconNext;
        }

        TypeText.text = TextContentMeta.GetText(MissionTypeMeta.Get(MyMission.MissionTypeId).TargetNameId).ToUpper();
        NumberText.text = $"{CurrentNumber}/{AllNumber}";
        TimeText.text = GetMissionTimeRemaining();

        // The reward info text depends on whether every earlier mission in the series was
        // finished.
        if (IsAllFinish)
            SeriesPrizeInfo.text = TextContentMeta.GetText(6075);
        else
            SeriesPrizeInfo.text = TextContentMeta.GetText(6076);
    }

    void SeriesPrizeList(MissionSeriesMeta MissionSeries)
    {
        // Totals diamond and cash amounts and furniture prices into one figure, adding them
        // without any conversion between units.
        float ReplacePrice = 0;

        // A zero diamond or cash amount creates no cell.
        if (MissionSeries.SeriesDiamondNum != 0)
        {
            GameObject DiamondGO = Instantiate(SeriesPrizePrefab, SeriesPrizeCellParent);
            MissionInfoPrizeCell DiamondCell = DiamondGO.GetComponent<MissionInfoPrizeCell>();
            DiamondCell.Init("Diamond", 0, MissionSeries.SeriesDiamondNum);
        }
        if (MissionSeries.SeriesCashNum != 0)
        {
            GameObject CashGO = Instantiate(SeriesPrizePrefab, SeriesPrizeCellParent);
            MissionInfoPrizeCell CashCell = CashGO.GetComponent<MissionInfoPrizeCell>();
            CashCell.Init("Cash", 0, MissionSeries.SeriesCashNum);
        }
        foreach (int id in MissionSeries.SeriesFurnitureId)
        {
            // An id of 0 is skipped, so it produces neither a cell nor a price.
            if (id != 0)
            {
                GameObject FurGO = Instantiate(SeriesFurniturePrizePrefab, SeriesPrizeCellParent);
                MissionInfoFurniturePrizeCell FurCell = FurGO.GetComponent<MissionInfoFurniturePrizeCell>();
                FurCell.Init(id, 0);

                // The diamond price is used when it is nonzero, otherwise the dollar price.
                // Example: a piece with PriceDiamond 0 and PriceDollar 500, plus 20 diamonds and
                // 100 cash, gives a total of 620.
                if (FurnitureMeta.Get(id).PriceDiamond != 0)
                {
                    ReplacePrice += FurnitureMeta.Get(id).PriceDiamond;
                }
                else
                {
                    ReplacePrice += FurnitureMeta.Get(id).PriceDollar;
                }

            }
        }

        ReplacePrice += MissionSeries.SeriesDiamondNum + MissionSeries.SeriesCashNum;

        // "N0" prints no decimals and uses the current culture's group separator, such as "1,234".
        SeriesPrizeText.text = ReplacePrice.ToString("N0") + " " + TextContentMeta.GetText(6074);
    }

    void Refresh()
    {
        if (MyMission == null) return;
        if (MissionTool.IsMissionFinish(MyMission.MissionId))
        {
            // CurrentNumber - 1 is the index of the last counted icon. It is switched to finished
            // in place, without rebuilding the row.
            IconRtList[CurrentNumber - 1].GetComponent<Image>().sprite = IconFinish;
        }
    }

    void Update()
    {
        // Runs for 30 frames after Init so that positions are read once the layout has placed the
        // icons.
        if (WaitFps < 30)//等待布局排序
        {
            // Each point is an icon's local x plus half its width. The finished line spans from
            // the first icon to the current one, and the unfinished line from the current icon to
            // the last. Example: start 50, current 250, end 450 gives LineFinish at 50 with width
            // 200 and LineUnfinish at 250 with width 200.
            float PosStart = IconRtList[0].localPosition.x + IconRtList[0].sizeDelta.x / 2;
            float PosCurr = IconRtList[CurrentNumber - 1].localPosition.x + IconRtList[CurrentNumber - 1].sizeDelta.x / 2;
            float PosEnd = IconRtList[AllNumber - 1].localPosition.x + IconRtList[AllNumber - 1].sizeDelta.x / 2;
            LineFinish.localPosition = new Vector3(PosStart, LineFinish.localPosition.y, LineFinish.localPosition.z);
            LineFinish.sizeDelta = new Vector2(PosCurr - PosStart, LineFinish.sizeDelta.y);
            LineUnfinish.localPosition = new Vector3(PosCurr, LineUnfinish.localPosition.y, LineUnfinish.localPosition.z);
            LineUnfinish.sizeDelta = new Vector2(PosEnd - PosCurr, LineUnfinish.sizeDelta.y);
            WaitFps++;
        }
    }

}
