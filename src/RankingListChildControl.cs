/*
 * Drives a looped list of ranking rows: Init clears old cells, stores the ranking type and hands
 * the data to the UILoopPlus base, which calls back here to create, fill and clear cells.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;

[Hotfix]
public class RankingListChildControl : UILoopPlus<RankingListData>
{
    public GameObject personPerfabe;

    public RectTransform desParent;

    private RankingType rankingType;

    private void Update()
    {
        // Runs the base class's per-frame work from this component's Update.
        BaseUpdate();
    }

    public void Init(List<RankingListData> getData,RankingType type)
    {
        CleanRt();
        // Set before InitUILoop, since the cells it creates are filled using rankingType.
        rankingType = type;
        InitUILoop(getData);
    }

    protected override RectTransform CreateCellFunc(RankingListData CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform CellRt;
        if (LowCellRt == null)
        {
            CellRt = Instantiate(personPerfabe, desParent).GetComponent<RectTransform>();
            CellRt.GetComponent<RankingData>().ChangeDate(CellData, rankingType);
            CellRt.localScale = new Vector3(1,1,1);
        }
        else
        {
            // A cell handed back by the base is refilled and moved under desParent instead of
            // being instantiated.
            CellRt = LowCellRt;
            CellRt.GetComponent<RankingData>().ChangeDate(CellData, rankingType);
            CellRt.SetParent(desParent);
        }
        return CellRt;
    }

    public void CleanRt()
    {
        CleanCell();
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        var childRt = new List<RectTransform>();
        foreach (RectTransform item in desParent)
        {
            childRt.Add(item);
        }
        for (int i = 0; i < childRt.Count; i++)
        {
            GameObject.Destroy(childRt[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<RankingListData> CellList)
    {
        
    }
}
