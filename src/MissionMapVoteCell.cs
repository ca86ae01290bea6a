/*
 * Shows one vote mission as a card and opens the vote panel when tapped. Init hides the picture
 * and shows the loading marker. It picks a sprite pair by mission type, fills the name, type and
 * site texts, and requests the remote picture. The download callback swaps the loading marker for
 * the picture. OnDisable cancels a request that is still pending for this card's image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class MissionMapVoteCell : MonoBehaviour
{
    [SerializeField]
    Sprite PraiseDaily;

    [SerializeField]
    Sprite PraiseNormal;

    [SerializeField]
    Sprite PraiseSeries;

    [SerializeField]
    Sprite NameDaily;

    [SerializeField]
    Sprite NameNormal;

    [SerializeField]
    Sprite NameSeries;

    [SerializeField]
    GameObject LoadingGo;

    [SerializeField]
    RawImage SiteImage;

    [SerializeField]
    Image PraiseImage;

    [SerializeField]
    Image NameImage;

    [SerializeField]
    Text NameText;

    [SerializeField]
    Text TypeText;

    [SerializeField]
    Text SiteText;

    [SerializeField]
    Button EventBtn;

    MissionMeta MyMission;

    public void Init(MissionMeta Mission)
    {
        MyMission = Mission;
        SiteImage.gameObject.SetActive(false);
        LoadingGo.SetActive(true);
        // An unknown type only logs, so a reused cell keeps the sprites from its previous mission.
        switch (MyMission.MissionTypeId)
        {
            case (int)MissionType.MISSION_DAILY:
                InitVoteCell(PraiseDaily, NameDaily);
                break;
            case (int)MissionType.MISSION_SERIES:
                InitVoteCell(PraiseSeries, NameSeries);
                break;
            case (int)MissionType.MISSION_NORMAL:
                InitVoteCell(PraiseNormal, NameNormal);
                break;
            default:
                Debug.Log("MissionTypeId Error!!!");
                break;
        }
        NameText.text = MissionContentMeta.Get(MyMission.MissionNameId).TextContent;
        TypeText.text = TextContentMeta.GetText(MyMission.SceneTypeId);
        // Only the text before the first comma is used. Text of 13 or more characters is cut to 12
        // plus "...", so a 15-character name becomes 12 characters followed by "...", while a
        // 12-character name is left as is.
        string sitetext = TextContentMeta.GetText(MyMission.MissionLocationId).Split(',')[0];
        SiteText.text = sitetext.Length < 13 ? sitetext : sitetext.Substring(0, 12) + "...";
        // The "_1080" suffix selects the picture variant to fetch. The task is keyed by the image's
        // object, which OnDisable cancels; the map asks again through Init each time it shows.
        RemoteTextureManager.Instance.AddMissionBackTask(MyMission.MissionPic + "_1080",
            SiteImage.gameObject, (Texture2D MyTexture) =>
            {
                SiteImage.gameObject.SetActive(true);
                SiteImage.texture = MyTexture;
                LoadingGo.SetActive(false);
            });
        // Cells are reused across Init calls, so old listeners are cleared before SkipToVote is
        // added.
        EventBtn.onClick.RemoveAllListeners();
        EventBtn.onClick.AddListener(SkipToVote);
    }

    void InitVoteCell(Sprite PraiseSprite,Sprite NameSprite)
    {
        PraiseImage.sprite = PraiseSprite;
        NameImage.sprite = NameSprite;
    }

    void SkipToVote()
    {
        MusicManager.Instance.PlayPress();
        this.gameObject.GetComponentInParent<MainUI>().ShowPanel<VoteMgr>();
    }

    void OnDisable()
    {
        // The cancel is skipped when no manager instance exists.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(SiteImage.gameObject);
        }
    }

}
