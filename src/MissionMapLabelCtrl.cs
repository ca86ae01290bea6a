/*
 * Sets up the map label for one mission. The mission type chooses the icon, label and bar sprites
 * and the click handler. The text shows a finished caption, or the part of the location text
 * before its first comma. For an unfinished mission, the remaining-time bar is sized over the next
 * 30 frames. A click on either button plays the press sound and opens the series or single detail
 * panel, unless the mission has ended; in that case a popup leads to the rank page.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionMapLabelCtrl : MonoBehaviour
{
    [SerializeField] private Sprite IconDaily;
    [SerializeField] private Sprite IconNormal;
    [SerializeField] private Sprite IconSeries;

    [SerializeField] private Sprite LabelDaily;
    [SerializeField] private Sprite LabelNormal;
    [SerializeField] private Sprite LabelSeries;

    [SerializeField] private Sprite BarDaily;
    [SerializeField] private Sprite BarNormal;
    [SerializeField] private Sprite BarSeries;

    [SerializeField] private Button IconBtn;
    [SerializeField] private Button TextBtn;
    [SerializeField] private Text MissionText;
    [SerializeField] private RectTransform BtnRt;
    [SerializeField] private RectTransform LineRt;
    [SerializeField] private Image BarImage;

    private MissionMeta MyMission;
    /// <summary>
    /// Starts at 30, and only unfinished missions reset it, so a finished label never sizes its
    /// bar.
    /// </summary>
    private int WaitFps = 30;

    public void Init(MissionMeta Mission, bool IsFinish, int Number)
    {
        MyMission = Mission;

        switch (Mission.MissionTypeId)
        {
            case (int)MissionType.MISSION_DAILY:
                InitLabel(IconDaily, LabelDaily, BarDaily, SkipToMissionInfo);
                break;
            case (int)MissionType.MISSION_SERIES:
                InitLabel(IconSeries, LabelSeries, BarSeries, SkipToMissionInfoSeries);
                break;
            case (int)MissionType.MISSION_NORMAL:
                InitLabel(IconNormal, LabelNormal, BarNormal, SkipToMissionInfo);
                break;
            default:
                Debug.Log("MissionTypeId Error!!!");
                break;
        }

        // Split(',')[0] keeps the text up to the first comma, or the whole text if there is no
        // comma.
        MissionText.text = IsFinish ? TextContentMeta.GetText(6053) : TextContentMeta.GetText(Mission.MissionLocationId).Split(',')[0];

        if (!IsFinish)
        {
            WaitFps = 0;
            // Only the label given Number 1 calls AnimationPlayer.
            if (Number == 1)
            {
                AnimationPlayer();//自动滚动动画
            }
        }
    }

    void InitLabel(Sprite IconSprite, Sprite TextSprite, Sprite BarSprite, UnityEngine.Events.UnityAction OnClickEvent)
    {
        IconBtn.image.sprite = IconSprite;
        TextBtn.image.sprite = TextSprite;
        // The bar image is optional here, so the sprite is set only when one is assigned.
        if (BarImage != null)
        {
            BarImage.sprite = BarSprite;
        }
        // Clearing the listeners before adding keeps repeated Init calls from stacking handlers,
        // so one click runs one handler.
        IconBtn.onClick.RemoveAllListeners();
        TextBtn.onClick.RemoveAllListeners();
        IconBtn.onClick.AddListener(OnClickEvent);
        TextBtn.onClick.AddListener(OnClickEvent);
    }

    void InitBar()
    {
        long TimeRemaining = MissionTool.GetMissionTimeRemaining(MyMission);//剩余时间(单位：秒)
        // The track is the button width less 90.
        LineRt.sizeDelta = new Vector2(BtnRt.sizeDelta.x - 90, LineRt.sizeDelta.y);
        // Bar width is the track width times TimeRemaining divided by MissionEndTime. Example: a
        // track of 300, MissionEndTime 86400 and 43200 remaining gives 150.
        BarImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(LineRt.sizeDelta.x / MyMission.MissionEndTime * TimeRemaining, LineRt.sizeDelta.y);
    }

    void AnimationPlayer()
    {

    }

    void SkipToMissionInfo()
    {
        MusicManager.Instance.PlayPress();

        // For an ended mission, the detail panel is not opened. Confirming the popup switches the
        // main UI to the rank page.
        if (MissionTool.IsMissionEnd(MyMission))
        {
            PopupMgr.Instance.ShowPopup(6001, 3009, 5005, (() =>
            {
                gameObject.GetComponentInParent<MainUI>().GotoMainPage(MainUI.PanelType.RankSystem);
            }));
        }
        else
        {
            // The panel is shown first and then initialised with the stored mission.
            gameObject.GetComponentInParent<MainUI>().ShowPanel<MissionInfoMgr>().Init(MyMission);
        }
    }

    void SkipToMissionInfoSeries()
    {
        MusicManager.Instance.PlayPress();

        if (MissionTool.IsMissionEnd(MyMission))
        {
            PopupMgr.Instance.ShowPopup(6001, 3009, 5005, (() =>
            {
                gameObject.GetComponentInParent<MainUI>().GotoMainPage(MainUI.PanelType.RankSystem);
            }));
        }
        else
        {
            // Series missions open the series panel, which builds the progress row from the
            // mission's series id.
            gameObject.GetComponentInParent<MainUI>().ShowPanel<MissionInfoSeriesMgr>().Init(MyMission);
        }
    }

    void Update()
    {
        // Re-runs InitBar each frame for 30 frames after Init, so the bar uses the button width
        // after layout.
        if (WaitFps < 30)//等待布局排序
        {
            InitBar();
            WaitFps++;
        }
    }
}
