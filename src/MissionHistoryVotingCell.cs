/*
 * Fills a mission-history cell for a mission whose vote is open. Init first passes the mission to
 * the base class. It then chooses the state visuals from the mission type and whether the mission
 * is finished, sets the type label, starts a background picture download and wires the button to
 * open the vote panel. A loading indicator stays visible until the download callback swaps in the
 * picture. OnDisable cancels any texture task registered against the site image object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// Cell for one mission whose vote is open: state icon and colour come from the mission type and whether
/// it is finished; the site picture loads in the background.
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class MissionHistoryVotingCell : MissionHistoryCellBase
{
    [SerializeField]
    private GameObject LoadingGo;

    [SerializeField]
    private RawImage SiteImage;

    [SerializeField]
    private Image StateBack;

    [SerializeField]
    private Image StateImage;

    [SerializeField]
    private Text StateText;

    [SerializeField]
    private Image TypeImage;

    [SerializeField]
    private Text TypeText;

    [SerializeField]
    private Button SkipBtn;

    [SerializeField]
    private Sprite IconDaily;

    [SerializeField]
    private Sprite IconDailyFinish;

    [SerializeField]
    private Sprite IconNormal;

    [SerializeField]
    private Sprite IconNormalFinish;

    [SerializeField]
    private Sprite DailyBack;

    [SerializeField]
    private Sprite NormalBack;
    /// <summary>
    /// Mission being shown, set by Init before it is handed to the base class.
    /// </summary>
    private MissionMeta MyMission;

    
    public void Init(MissionMeta Mission)
    {
        this.MyMission = Mission;
        base.BaseInit(this.MyMission);
        // The spinner shows and the picture hides until the download callback swaps them, so an
        // empty or old texture is not shown while loading.
        this.LoadingGo.SetActive(true);
        this.SiteImage.gameObject.SetActive(false);
        // Only daily and normal missions get state visuals. Any other type id is logged, and the
        // state icon, back, text and colours keep whatever they held before.
        switch (this.MyMission.MissionTypeId)
        {
            case (int)MissionType.MISSION_DAILY:
                // A finished mission gets the finish icon and text 6053, and an open one gets the
                // plain icon and text 6054. The background sprite and colour depend only on the
                // type.
                if (MissionTool.IsMissionFinish(this.MyMission.MissionId))
                {
                    this.VotingInit(this.IconDailyFinish, this.DailyBack, MissionTool.GetColor(MissionType.MISSION_DAILY), TextContentMeta.GetText(6053));
                    break;
                }
                this.VotingInit(this.IconDaily, this.DailyBack, MissionTool.GetColor(MissionType.MISSION_DAILY), TextContentMeta.GetText(6054));
                break;
            case (int)MissionType.MISSION_NORMAL:
                if (MissionTool.IsMissionFinish(this.MyMission.MissionId))
                {
                    this.VotingInit(this.IconNormalFinish, this.NormalBack, MissionTool.GetColor(MissionType.MISSION_NORMAL), TextContentMeta.GetText(6053));
                    break;
                }
                this.VotingInit(this.IconNormal, this.NormalBack, MissionTool.GetColor(MissionType.MISSION_NORMAL), TextContentMeta.GetText(6054));
                break;
            default:
                Debug.Log("MissionTypeId Error!!!");
                break;
        }
        // The type label comes from the mission type table's name id and is shown in upper case.
        this.TypeText.text = TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper();
        // The picture name is MissionPic with "_1500" appended; for example "abc" becomes
        // "abc_1500". The callback shows the texture and hides the spinner.
        RemoteTextureManager.Instance.AddMissionBackTask(Mission.MissionPic + "_1500", null, delegate (Texture2D MyTexture)
        {
            this.SiteImage.gameObject.SetActive(true);
            this.SiteImage.texture = MyTexture;
            this.LoadingGo.SetActive(false);
        });
        // Clearing before adding keeps one handler when Init runs again on the same cell, so one
        // click opens the panel once.
        this.SkipBtn.onClick.RemoveAllListeners();
        this.SkipBtn.onClick.AddListener(this.SkipToVote);
    }

    /// <summary>
    /// Applies one type colour to both the state text and the type image, so the two always match.
    /// </summary>
    private void VotingInit(Sprite Icon, Sprite Back, Color TypeColor, string StateStr)
    {
        this.StateImage.sprite = Icon;
        this.StateBack.sprite = Back;
        this.StateText.text = StateStr;
        this.StateText.color = TypeColor;
        this.TypeImage.color = TypeColor;
    }

    
    /// <summary>
    /// Plays the press sound, then asks the nearest MainUI above this cell to show the VoteMgr
    /// panel.
    /// </summary>
    private void SkipToVote()
    {
        MusicManager.Instance.PlayPress();
        base.gameObject.GetComponentInParent<MainUI>().ShowPanel<VoteMgr>();
    }
    private void OnDisable()
    {
        // The manager instance is checked first, so disabling does not fail when no manager
        // exists.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(this.SiteImage.gameObject);
        }
    }
}
