/*
 * Fills one ranking row from a RankingListData entry: head photo, shortened name, level worked out
 * from exp, friend badge, the value the ranking type measures, and a medal or place number. The
 * head image shows a default texture until the remote photo arrives, and the pending photo task
 * for that image is cancelled when the row is disabled. Tapping the row opens the player's own
 * blog panel or another player's, unless the press was long.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using DG.Tweening;

[Hotfix]
public class RankingData : MonoBehaviour
{
    public RankingListData rectData;

    public RawImage headImg;

    public Text userName;

    public Text rankingValue;

    public Text levelText;

    public GameObject FBImg;

    public Texture defultImg;

    public GameObject starImg;

    public GameObject expImg;

    public GameObject rankingFirst;

    public GameObject rankingSecond;

    public GameObject rankingThird;

    public Text rankingOther;

    public ToPersonalButton scr;

    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            // Cancels the photo task keyed by the head image object, which ChangeDate queues.
            RemoteTextureManager.Instance.CancelTask(headImg.gameObject);
        }
    }

    public void ChangeDate(RankingListData get, RankingType rankingType)
    {
        rectData = get;
        // Reset first, since a reused row would otherwise keep the previous player's photo until
        // the new one loads.
        headImg.texture = defultImg;
        RemoteTextureManager.Instance.AddUserPhotoTask(get.playerBeanData.path, get.playerBeanData.fbid, null, (Texture2D img) =>
        {
            headImg.texture = img;
        });
        // Names of 14 or more characters keep their first 13 characters plus "...", so a
        // 20-character name shows 13 characters and the ellipsis.
        userName.text = get.playerBeanData.name.Length < 14 ? get.playerBeanData.name : get.playerBeanData.name.Remove(13, get.playerBeanData.name.Length - 13) + "...";
        // The level is one below the first threshold the player's exp has not reached. If no
        // threshold is above exp, the last level shows.
        foreach (LevelPrizeMeta itemData in LevelPrizeMeta.GetAll())
        {
            levelText.text = itemData.Levels.ToString();
            if (get.playerBeanData.exp < itemData.Exp)
            {
                levelText.text = (itemData.Levels - 1).ToString();
                break;
            }
        }

        FBImg.SetActive(AppearFBImg(get.playerBeanData.userId));
        expImg.SetActive(rankingType == RankingType.exp);
        starImg.SetActive(rankingType != RankingType.exp);
        switch (rankingType)
        {
            case RankingType.exp:
                rankingValue.text = string.Format("{0:N0}", get.playerBeanData.exp);
                break;
            case RankingType.star:
                // Stars are stored in hundredths: 1234 shows as 12.34 with the culture's default
                // number of decimals.
                rankingValue.text = string.Format("{0:N}", get.playerBeanData.stars / 100f);
                break;
            case RankingType.friend:
                rankingValue.text = string.Format("{0:N}", get.playerBeanData.stars / 100f);
                break;
            case RankingType.mothstar:
                rankingValue.text = string.Format("{0:N}", get.monthStarsValue / 100f);
                break;
        }


        // Ranking is zero-based: places 0 to 2 show medals, and higher places show the place plus
        // one, so 3 shows "4".
        rankingFirst.SetActive(get.ranking == 0);
        rankingSecond.SetActive(get.ranking == 1);
        rankingThird.SetActive(get.ranking == 2);
        rankingOther.text = get.ranking > 2 ? (get.ranking + 1).ToString() : string.Empty;
    }

    private bool AppearFBImg(long userID)
    {
        foreach (PlayerBean itemData in PlayerData.Instance.GetFbFriendsAll())
        {
            if (itemData.userId == userID)
            {
                return true;
            }
        }
        return false;
    }

    public void ToPersonCenter()
    {
        // A press of 0.2 seconds or longer counts as a hold, not a tap, so nothing opens.
        if (scr.pressTime >= 0.2f)
        {
            return;
        }
        if (rectData.playerBeanData.userId == PlayerData.Instance.UserId)
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<SelfDesignBlogMgr>();
        }
        else
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<OtherDesignBlogMgr>().Init(rectData.playerBeanData);
        }
    }
}
