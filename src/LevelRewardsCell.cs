/*
 * Fills one row of the level rewards list. It colors and labels the row for its level, shows a
 * lock while the player is below that level, and lists the level's currency and furniture rewards
 * as child cells under ParentRt. Init clears the previous children first, so the same row can be
 * filled again with another entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using CatFramework;

[Hotfix(HotfixFlag.Stateless)]
public class LevelRewardsCell : MonoBehaviour
{
    [SerializeField] private Image BarImage;
    [SerializeField] private Text LvInfo;
    [SerializeField] private GameObject LockGo;
    [SerializeField] private Text ExpCount;

    [SerializeField] private RectTransform ParentRt;
    [SerializeField] private GameObject FurnitureCellPrefab;
    [SerializeField] private GameObject CurrencyCellPrefab;


    /// <summary>
    /// Each positive currency amount adds one currency cell, in the order diamond, cash, power,
    /// before any furniture cells. Example: with player Level 12 and Meta.Levels 10, the bar is
    /// blue and the lock hidden; with Level 8 the bar is grey and the lock shown.
    /// </summary>
    public void Init(LevelPrizeMeta Meta)
    {
        CleanCell();
        BarImage.color = PlayerData.Instance.Level >= Meta.Levels ? new Color(91 / 255f, 137 / 255f, 171 / 255f, 1) : new Color(181 / 255f, 181 / 255f, 181 / 255f, 1);
        LvInfo.text = string.Format(TextContentMeta.GetText(6173), Meta.Levels);
        LockGo.SetActive(PlayerData.Instance.Level < Meta.Levels);

        var DiamondCount = Meta.DiamondNum;
        var CashCount = Meta.CashNum;
        var PowerCount = Meta.PowerNum;
        if (Meta.DiamondNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitDiamond(Meta.DiamondNum);
        }
        if (Meta.CashNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitMoney(Meta.CashNum);
        }
        if (Meta.PowerNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitKey(Meta.PowerNum);
        }

        foreach (var id in Meta.FurnitureId)
        {
            var Furniture = FurnitureMeta.Get(id);
            // Furniture ids that FurnitureMeta.Get cannot resolve add no cell.
            if (Furniture != null)
            {
                if (Furniture.PriceDiamond > 0)
                {
                    DiamondCount += (int)Furniture.PriceDiamond;
                }
                else
                {
                    CashCount += (int)Furniture.PriceDollar;
                }
                Instantiate(FurnitureCellPrefab, ParentRt).GetComponent<LvUpFurnitureCell>().Init(id);
            }
        }

        // N0 adds group separators and no decimals, so 12000 reads as "12,000" under an English
        // culture.
        ExpCount.text = Meta.Exp.ToString("N0");
    }

    private void CleanCell()
    {
        // Children are gathered first and then removed with DestroyImmediate, so they are gone
        // from ParentRt before Init adds the new reward cells instead of lingering to the end of
        // the frame.
        List<RectTransform> Children = new List<RectTransform>();
        foreach (RectTransform Child in ParentRt)
        {
            Children.Add(Child);
        }
        for (int i = 0; i < Children.Count; i++)
        {
            DestroyImmediate(Children[i].gameObject);
        }
    }
}
