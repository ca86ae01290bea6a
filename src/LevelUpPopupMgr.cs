/*
 * Shows the level-up popup for one level at a time and grants that level's prize. Init fills the
 * title, player photo and reward cells for a level and, half a second later, applies the reward
 * built by InitPrize. MyLv keeps the level on show. HidePopup uses it to step to the next level
 * while that level is still below the player's, so a player who gained several levels sees one
 * popup per level. After the last level it closes the panel and calls NoviceBootMgr.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using CatFramework;

[Hotfix(HotfixFlag.Stateless)]
public class LevelUpPopupMgr : MonoBehaviour
{
    [SerializeField] private RawImage UserPhoto;
    [SerializeField] private RawImage BigUserPhoto;
    [SerializeField] private Text TitleText;
    [SerializeField] private Text InfoText;
    [SerializeField] private RectTransform ParentRt;

    [SerializeField] private RectTransform MainPanel;
    [SerializeField] private GameObject ShadePanel;

    [SerializeField] private GameObject FurnitureCellPrefab;
    [SerializeField] private GameObject CurrencyCellPrefab;

    private int MyLv;

    private void OnDisable()
    {
        // CancelTask is given null, the same value Init passes as the third argument of
        // AddUserPhotoTask.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(null);
        }
    }


    public void Init(int Lv)
    {
        // MyLv is stored before the level check, so HidePopup still sees the requested level when
        // Init returns early for a level above the player's.
        MyLv = Lv;
        if (Lv > PlayerData.Instance.Level)
        {
            return;
        }
        // The shade is shown only while more levels remain after this one.
        ShadePanel.SetActive(Lv < PlayerData.Instance.Level);
        // The prize entry is looked up with Lv - 1, so reaching level 5 reads entry 4. InitPrize
        // uses the same lookup.
        var PrizeMeta = LevelPrizeMeta.Get(Lv - 1);
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            RemoteTextureManager.Instance.AddUserPhotoTask(PlayerData.Instance.Path, FBTools.Instance.LoginFbId, null, (Texture2D MyTexture) =>
            {
                UserPhoto.texture = MyTexture;
                BigUserPhoto.texture = MyTexture;
            });
        }
        TitleText.text = string.Format(TextContentMeta.GetText(6133), Lv);
        // Replace turns literal backslash-n pairs from the text table into real line breaks.
        InfoText.text = string.Format(TextContentMeta.GetText(6175), Lv).Replace("\\n", "\n");

        if (PrizeMeta.DiamondNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitDiamond(PrizeMeta.DiamondNum);
        }
        if (PrizeMeta.CashNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitMoney(PrizeMeta.CashNum);
        }
        if (PrizeMeta.PowerNum > 0)
        {
            Instantiate(CurrencyCellPrefab, ParentRt).GetComponent<LvUpCurrencyCell>().InitKey(PrizeMeta.PowerNum);
        }

        foreach (var id in PrizeMeta.FurnitureId)
        {
            Instantiate(FurnitureCellPrefab, ParentRt).GetComponent<LvUpFurnitureCell>().Init(id);
        }

        // Rewards are granted 0.5 s after the popup opens. The wait runs on MainUI, so closing the
        // popup first does not stop that grant.
        gameObject.GetComponentInParent<MainUI>().StartCoroutine(Wait(0.5f, () =>
        {
            PlayerData.Instance.ReceiveRewardBackdata(InitPrize(Lv), null);

        }));

    }

    private RewardBean InitPrize(int Lv)
    {
        var PrizeMeta = LevelPrizeMeta.Get(Lv - 1);

        // Each furniture id becomes a stock entry with count 5, stamped with the current network
        // timestamp. Exp and star are sent as 0.
        StockBean[] stockBean = new StockBean[PrizeMeta.FurnitureId.Length];
        for (int i = 0; i < PrizeMeta.FurnitureId.Length; i++)
        {
            stockBean[i] = new StockBean()
            {
                itemId = PrizeMeta.FurnitureId[i],
                itemCount = 5,
                time = NetworkClient.Instance.Timestamp,
            };
        }

        RewardBean Reward = new RewardBean()
        {
            power = PrizeMeta.PowerNum,
            exp = 0,
            cash = PrizeMeta.CashNum,
            diamond = PrizeMeta.DiamondNum,
            star = 0,
            stocks = stockBean,
        };

        return Reward;
    }

    public void SkipToLvReward()
    {
        HidePopup();
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<LevelRewardsPopupMgr>();
    }
    public void HidePopup()
    {
        MusicManager.Instance.PlayPress();
        CleanCell();
        // Example: with player Level 7 and MyLv 5, closing hides the panel, waits 0.5 s and shows
        // level 6, then level 7. Closing at level 7 takes the else branch. This wait runs on this
        // component, so it stops if the popup object is deactivated first.
        if (MyLv < PlayerData.Instance.Level)
        {
            ShadePanel.SetActive(false);
            MainPanel.localScale = Vector3.zero;
            StartCoroutine(Wait(0.5f, () =>
            {
                Init(MyLv + 1);
                MainPanel.localScale = Vector3.one;
            }));
        }
        else
        {
            gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
            NoviceBootMgr.Instance.ShowPopup(8);
        }
    }
    /// <summary>
    /// Plays the close sound when isClose is true, otherwise the press sound.
    /// </summary>
    public void ShowMusic(bool isClose)
    {
        if (isClose)
        {
            MusicManager.Instance.PlayClose();
        }
        else
        {
            MusicManager.Instance.PlayPress();
        }
    }
    private void CleanCell()
    {
        // Destroy is deferred to the end of the frame, so the old cells stay children of ParentRt
        // until then.
        List<RectTransform> Children = new List<RectTransform>();
        foreach (RectTransform Child in ParentRt)
        {
            Children.Add(Child);
        }
        for (int i = 0; i < Children.Count; i++)
        {
            Destroy(Children[i].gameObject);
        }
    }

    IEnumerator Wait(float WaitSecond, Action Callback)
    {
        yield return new WaitForSeconds(WaitSecond);

        if (Callback != null)
        {
            Callback();
        }
    }

}
