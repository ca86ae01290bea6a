/*
 * Fills a currency notice with an icon pair, a message, the amount gained and the player's current
 * total for one change record. The public Init picks sprites, a text entry and the matching
 * PlayerData balance from the record's type. It then hands them to the private overload, which
 * writes them into the UI. Money, key and diamond records are handled; any other type leaves the
 * notice as it was.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 货币购买提示
/// </summary>
[XLua.Hotfix]
public class CurrencyPop : MonoBehaviour
{
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private Image MinIcon;

    /// <summary>
    /// 提示文子
    /// </summary>
    [SerializeField]
    private Text InfoText;
    /// <summary>
    /// 增加的数量
    /// </summary>
    [SerializeField]
    private Text AddText;
    /// <summary>
    /// 数量
    /// </summary>
    [SerializeField]
    private Text CountText;

    #region 货币图片
    [SerializeField]
    private Sprite MoneyIcon;

    [SerializeField]
    private Sprite DiamondIcon;

    [SerializeField]
    private Sprite KeyIcon;
    #endregion

    #region 货币MIN图片
    [SerializeField]
    private Sprite MoneyMinIcon;

    [SerializeField]
    private Sprite DiamondMinIcon;

    [SerializeField]
    private Sprite KeyMinIcon;
    #endregion

    public void Init(ChangeClass PopData)
    {
        if (PopData.Type == ChangeType.MONEY)
        {
            Init(MoneyIcon, MoneyMinIcon, TextContentMeta.GetText(6043), PopData.AddNumber, PlayerData.Instance.Money);
        }
        else if (PopData.Type == ChangeType.KEY)
        {
            // A key change of zero or less, such as the one PopTopMgr sends for a vote, gets a
            // different message from a real gain.
            if (PopData.AddNumber <= 0)
            {
                Init(KeyIcon, KeyMinIcon, TextContentMeta.GetText(6227), PopData.AddNumber, PlayerData.Instance.Stamina);
            }
            else
            {
                Init(KeyIcon, KeyMinIcon, TextContentMeta.GetText(6045), PopData.AddNumber, PlayerData.Instance.Stamina);
            }
        }
        else if (PopData.Type == ChangeType.DIAMOND)
        {
            Init(DiamondIcon, DiamondMinIcon, TextContentMeta.GetText(6047), PopData.AddNumber, PlayerData.Instance.Diamond);
        }
    }

    private void Init(Sprite IconSprite, Sprite MinSprite, string InfoStr, int Add, int Count)
    {
        Icon.sprite = IconSprite;
        MinIcon.sprite = MinSprite;

        InfoText.text = InfoStr;
        // N0 adds group separators and no decimals, so a gain of 12345 shows as "+12,345"; the
        // separator follows the current culture.
        AddText.text = string.Format("+{0:N0}", Add);
        // The count is the player's balance after the change, not the balance before it.
        CountText.text = Count.ToString("N0");
    }
}
