/*
 * Shows the level reward rows in a UILoopPlus list. Enabling builds the list from LevelPrizeMeta,
 * disabling clears it, and Update forwards each frame to BaseUpdate. The base class calls
 * CreateCellFunc for each row, handing in a recycled row when it has one, and CleanCellFunc to
 * empty the panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using CatFramework;

[Hotfix(HotfixFlag.Stateless)]
public class LevelRewardsPopupMgr : UILoopPlus<LevelPrizeMeta>
{
    [SerializeField] private GameObject CellPrefab;
    [SerializeField] private RectTransform CellsPanel;

    private void OnEnable()
    {
        Init();
    }
    private void OnDisable()
    {
        CleanCell();
    }

    private void Update()
    {
        BaseUpdate();
    }

    private void Init()
    {
        var LvLimit = UtilsConfigMeta.Get(1).LevelLimit;
        // Entries above the configured level limit are dropped, the rest are sorted by level, and
        // at most LvLimit - 1 are kept. With LevelLimit 30 the list holds up to 29 rows, lowest
        // level first.
        var LevelMetaList = LevelPrizeMeta.GetAll().Where(Current => Current.Levels <= LvLimit).OrderBy(Current => Current.Levels).Take(LvLimit-1).ToList();
        InitUILoop(LevelMetaList);
    }

    public void HidePopup()
    {
        MusicManager.Instance.PlayClose();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }

    /// <summary>
    /// A recycled row is refilled through LevelRewardsCell.Init and moved under CellsPanel.
    /// Otherwise a new row is made from CellPrefab there. Either way the row is returned to the
    /// base class.
    /// </summary>
    protected override RectTransform CreateCellFunc(LevelPrizeMeta CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform CurrentCell;
        if (LowCellRt != null)
        {
            CurrentCell = LowCellRt;
            CurrentCell.GetComponent<LevelRewardsCell>().Init(CellData);
            CurrentCell.SetParent(CellsPanel);
        }
        else
        {
            CurrentCell = Instantiate(CellPrefab, CellsPanel).GetComponent<RectTransform>();
            CurrentCell.GetComponent<LevelRewardsCell>().Init(CellData);
        }
        return CurrentCell;
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        List<RectTransform> Children = new List<RectTransform>();
        foreach (RectTransform Child in CellsPanel)
        {
            Children.Add(Child);
        }
        for (int i = 0; i < Children.Count; i++)
        {
            Destroy(Children[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<LevelPrizeMeta> CellList)
    {
    }
}
