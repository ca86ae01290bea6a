/*
 * Shows one currency reward as an icon, a small icon, a name and an amount. The three Init methods
 * differ only in which sprites and text entry they use. The level reward rows and the level-up
 * popup create one such cell for each positive currency amount.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using CatFramework;

[Hotfix(HotfixFlag.Stateless)]
public class LvUpCurrencyCell : MonoBehaviour
{
    [SerializeField] private Image Icon;
    [SerializeField] private Image MiniIcon;
    [SerializeField] private Text NameText;
    [SerializeField] private Text CountText;

    [SerializeField] private Sprite IconMoney;
    [SerializeField] private Sprite IconDiamond;
    [SerializeField] private Sprite IconKey;

    [SerializeField] private Sprite MiniIconMoney;
    [SerializeField] private Sprite MiniIconDiamond;
    [SerializeField] private Sprite MiniIconKey;


    public void InitDiamond(int Count)
    {
        Icon.sprite = IconDiamond;
        MiniIcon.sprite = MiniIconDiamond;
        NameText.text = TextContentMeta.GetText(6070);
        // N0 adds group separators and no decimals, so 1500 shows as "1,500" under an English
        // culture.
        CountText.text = Count.ToString("N0");
    }

    public void InitMoney(int Count)
    {
        Icon.sprite = IconMoney;
        MiniIcon.sprite = MiniIconMoney;
        NameText.text = TextContentMeta.GetText(6071);
        CountText.text = Count.ToString("N0");
    }

    public void InitKey(int Count)
    {
        Icon.sprite = IconKey;
        MiniIcon.sprite = MiniIconKey;
        NameText.text = TextContentMeta.GetText(6072);
        CountText.text = Count.ToString("N0");
    }
}
