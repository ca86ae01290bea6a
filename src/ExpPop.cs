/*
 * Shows an experience notice whose bar animates from the level and progress before a gain to those
 * after it. Init runs InitLv twice: first on the experience minus the gain, then on the current
 * total. It stores start and end as one running value whose whole part counts levels. Update
 * advances that value each frame and snaps to the final level and fill when it passes the end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 经验购买提示
/// </summary>
[XLua.Hotfix]
public class ExpPop : MonoBehaviour
{
    [SerializeField]
    private Image ProgressBar;

    /// <summary>
    /// 等级
    /// </summary>
    [SerializeField]
    private Text LvText;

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

    private int Lv;
    private float Progress;

    private int StartLv;
    private float StartProgress;
    private float EndProgress;
    private bool IsAnim;

    public void Init(ChangeClass PopData)
    {
        InitLv(PlayerData.Instance.Exp - PopData.AddNumber);

        ProgressBar.fillAmount = Progress;
        LvText.text = Lv.ToString();

        StartProgress = Progress;
        StartLv = Lv;

        InitLv(PlayerData.Instance.Exp);
        // This is the number of whole levels gained plus the final fraction. Starting at level 3
        // with 0.5 and ending at level 5 with 0.25 gives 2.25, so the value runs from 0.5 to 2.25.
        EndProgress = Lv - StartLv + Progress;
        IsAnim = true;

        InfoText.text = TextContentMeta.GetText(6226);
        AddText.text = string.Format("+{0:N0}", PopData.AddNumber);
        CountText.text = PlayerData.Instance.Exp.ToString("N0");
    }

    private void InitLv(int Exp)
    {
        int LevelLimit = UtilsConfigMeta.Get(1).LevelLimit;

        LevelPrizeMeta LevelData = new LevelPrizeMeta();
        LevelData.Levels = 1;
        LevelData.Exp = 0;

        LevelPrizeMeta NextLevelData = LevelPrizeMeta.Get(LevelLimit - 1);

        // The walk keeps the last entry whose Exp is at or below the input and stops at the first
        // one above it, so it relies on GetAll yielding entries in rising Exp order.
        foreach (LevelPrizeMeta ThisData in LevelPrizeMeta.GetAll())
        {
            if (ThisData.Levels > LevelLimit)
            {
                break;
            }

            if (Exp >= ThisData.Exp)
            {
                LevelData = ThisData;
            }
            else
            {
                NextLevelData = ThisData;
                break;
            }
        }

        Lv = LevelData.Levels;
        // If the next entry does not lie above the current one, the span would be zero or
        // negative, so the bar is shown full instead.
        if (NextLevelData.Exp <= LevelData.Exp)
        {
            Progress = 1;
        }
        else
        {
            // With the current level at 100 Exp and the next at 300, an input of 250 gives 150 /
            // 200 = 0.75.
            Progress = (float)(Exp - LevelData.Exp) / (NextLevelData.Exp - LevelData.Exp);
        }
    }

    #region Unity回调

    private void Update()
    {
        if (IsAnim)
        {
            if (StartProgress < EndProgress)
            {
                // The value rises one unit per second, so each level takes a second to fill; the
                // example above runs for 1.75 seconds.
                StartProgress += Time.deltaTime * 1f;

                // Only the fractional part is shown, so the bar wraps to empty each time a level
                // boundary is crossed while the level text ticks up.
                ProgressBar.fillAmount = StartProgress - Mathf.FloorToInt(StartProgress);
                LvText.text = (StartLv + Mathf.FloorToInt(StartProgress)).ToString();
            }
            else
            {
                ProgressBar.fillAmount = Progress;
                LvText.text = Lv.ToString();

                IsAnim = false;
            }
        }
    }
    #endregion
}
