/*
 * Fills a player card from a MarkBool entry: name, exp, stars, derived level, follow buttons and
 * head photo. The photo starts as the default texture and is swapped when RemoteTextureManager
 * delivers it. OnDisable cancels the pending task registered under the head image object.
 */
using UnityEngine;
using XLua;
using UnityEngine.UI;

/// <summary>
/// Group2該玩家資料顯示
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class PersonProperty : MonoBehaviour
{
    public MarkBool RectData;
    public RawImage headImg;
    public Text exp;
    public Text star;
    public Text playerName;
    public Text level;
    public GameObject FBimg;
    public GameObject followButtonGruop;
    public GameObject followButton;
    public GameObject unfollowButton;
    public GameObject haveFollowButton;
    public Texture defultHeadImg; // 預設頭像

    public void ChangePlayer(MarkBool get,int listGroup = 1)
    {
        RectData = get;
        playerName.text = RectData.playDT.name;
        // Exp is shown with grouped digits and no decimals, and stars are stored in hundredths:
        // exp 12345 shows as 12,345 under an English culture, and stars 1234 as 12.34.
        exp.text = string.Format("{0:N0}", RectData.playDT.exp);
        star.text = string.Format("{0:N}", RectData.playDT.stars/100f);
        // Takes the first level whose Exp threshold exceeds the player's exp and shows the level
        // before it; if exp reaches every threshold, the last level shows.
        foreach (LevelPrizeMeta LPMdata in LevelPrizeMeta.GetAll())
        {
            level.text = "" + LPMdata.Levels;
            // With thresholds 0, 100 and 300 for levels 1 to 3 in table order and exp 150, level 3
            // is the first to exceed, so 2 shows.
            if (RectData.playDT.exp < LPMdata.Exp)
            {
                level.text = "" + (LPMdata.Levels-1);
                break;
            }
        }
        //FB ON/OFF
        if (listGroup == 1)
        {
            // Only listGroup 1 checks Facebook friendship: friends get the marker and no follow
            // buttons, while every other group always shows the follow group.
            if (get.isFBFriend)
            {
                FBimg.SetActive(true);
                followButtonGruop.SetActive(false);
            }
            else
            {
                FBimg.SetActive(false);
                followButtonGruop.SetActive(true);
            }
            headImg.texture = defultHeadImg; // 預設頭像
            RemoteTextureManager.Instance.AddUserPhotoTask(RectData.playDT.path, RectData.playDT.fbid, headImg.gameObject, (img) =>
            {
                headImg.texture = img;
            });
        }
        else
        {
            FBimg.SetActive(false);
            followButtonGruop.SetActive(true);
            headImg.texture = defultHeadImg; // 預設頭像
            RemoteTextureManager.Instance.AddUserPhotoTask(RectData.playDT.path, RectData.playDT.fbid, headImg.gameObject, (img) =>
            {
                headImg.texture = img;
            });
        }
        // buttonType 1, 2 or 3 shows exactly one button; any other value hides all three.
        followButton.SetActive(get.buttonType == 1);
        unfollowButton.SetActive(get.buttonType == 2);
        haveFollowButton.SetActive(get.buttonType == 3);
    }

    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(headImg.gameObject);
        }
    }
}
