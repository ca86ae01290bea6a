/*
 * Fills the notice shown after an FB login with the player's photo, name, level and progress
 * toward the next level. Init starts a remote photo request whose callback sets the image when the
 * texture arrives. It computes level and progress from the current experience with the same table
 * walk the experience notice uses, then writes the texts. OnDisable cancels photo tasks registered
 * for the image object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FB登录提示
/// </summary>
[XLua.Hotfix]
public class FbLoginPop : MonoBehaviour
{
    /// <summary>
    /// 头像
    /// </summary>
    [SerializeField]
    private RawImage UserPhoto;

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
    /// 名字
    /// </summary>
    [SerializeField]
    private Text NameText;

    private int Lv;
    private float Progress;

    /// <summary>
    /// 清理
    /// </summary>
    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(UserPhoto.gameObject);
        }
    }

    public void Init(ChangeClass PopData)
    {
        // The callback can run after Init returns, once the texture is ready, so the photo may
        // stay empty for a while.
        RemoteTextureManager.Instance.AddUserPhotoTask(
            PlayerData.Instance.Path,
            FBTools.Instance.LoginFbId,
            null,
            (MyTexture) =>
            {
                UserPhoto.texture = MyTexture;
            }
        );

        InitLv(PlayerData.Instance.Exp);

        ProgressBar.fillAmount = Progress;
        LvText.text = Lv.ToString();
        InfoText.text = TextContentMeta.GetText(6022);
        NameText.text = PlayerData.Instance.UserName;
    }

    private void InitLv(int Exp)
    {
        int LevelLimit = UtilsConfigMeta.Get(1).LevelLimit;

        LevelPrizeMeta LevelData = new LevelPrizeMeta();
        LevelData.Levels = 1;
        LevelData.Exp = 0;

        // This entry is the fallback next level, kept when no table entry up to the level cap lies
        // above the given experience.
        LevelPrizeMeta NextLevelData = LevelPrizeMeta.Get(LevelLimit - 1);

        // The walk stops at the first entry above the experience or past LevelLimit, so it depends
        // on entries coming in rising Exp order.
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
        // A next entry that is not above the current one would give a zero or negative span, so
        // the bar is shown full instead.
        if (NextLevelData.Exp <= LevelData.Exp)
        {
            Progress = 1;
        }
        else
        {
            // For example, a current level at 100 Exp, the next at 300 and an input of 250 give
            // 150 / 200 = 0.75.
            Progress = (float)(Exp - LevelData.Exp) / (NextLevelData.Exp - LevelData.Exp);
        }
    }
}
