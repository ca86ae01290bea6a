/*
 * Fills one reward cell from a type string, a level and an amount. Level 4 or 5 picks a level
 * caption. The type string "Diamond", "Cash" or "Power" picks the name text plus a small and a
 * large sprite. The amount is written in every case.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionInfoPrizeCell : MonoBehaviour
{
    [SerializeField] private Image PrizeImage;
    [SerializeField] private Text LevelText;
    [SerializeField] private Text NameText;
    [SerializeField] private Image PrizeIcon;
    [SerializeField] private Text PrizeNumText;

    /// <summary>
    /// The small icons go on PrizeIcon beside the amount, and the Big sprites below go on
    /// PrizeImage.
    /// </summary>
    [SerializeField] private Sprite DiamondIcon;
    [SerializeField] private Sprite CashIcon;
    [SerializeField] private Sprite PowerIcon;

    [SerializeField] private Sprite DiamondBigIcon;
    [SerializeField] private Sprite CashBigIcon;
    [SerializeField] private Sprite PowerBigIcon;


    public void Init(string PrizeType, int PrizeLv, int PrizeNumber)
    {
        // Any other level, including the 0 the series panel passes, leaves LevelText unchanged.
        if (PrizeLv == 4)
        {
            LevelText.text = TextContentMeta.GetText(6068);
        }
        else if (PrizeLv == 5)
        {
            LevelText.text = TextContentMeta.GetText(6069);
        }
        // Matching is exact and case-sensitive, so an unrecognised string keeps the previous name
        // and sprites.
        if (PrizeType == "Diamond")
        {
            NameText.text = TextContentMeta.GetText(6070);
            PrizeIcon.sprite = DiamondIcon;
            PrizeImage.sprite = DiamondBigIcon;
        }
        else if (PrizeType == "Cash")
        {
            NameText.text = TextContentMeta.GetText(6071);
            PrizeIcon.sprite = CashIcon;
            PrizeImage.sprite = CashBigIcon;
        }
        else if (PrizeType == "Power")
        {
            NameText.text = TextContentMeta.GetText(6072);
            PrizeIcon.sprite = PowerIcon;
            PrizeImage.sprite = PowerBigIcon;
        }
        PrizeNumText.text = PrizeNumber.ToString();
    }
}
