/*
 * Fills the detail panel for a single daily or normal mission. Init hands the mission to the base
 * class setup, then colours and skins the type label by mission type and writes the upper-cased
 * type name and the remaining time. The show and hide callbacks keep the base reward cells in step
 * with the panel: BackShow reloads them through BaseRefresh, and BackHide clears the cells under
 * CellParent.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionInfoMgr : MissionInfoBase, IPanelUIBase
{

    [SerializeField] private Image TypeImage;
    [SerializeField] private Text TypeText;
    [SerializeField] private Image BackImage;
    [SerializeField] private Image TimeIcon;
    [SerializeField] private Text TimeText;

    [SerializeField] private Sprite ChallengeBack;
    [SerializeField] private Sprite DailyBack;
    [SerializeField] private Sprite ChallengeTime;
    [SerializeField] private Sprite DailyTime;

    public void SkipShow()
    {

    }

    public void SkipHide()
    {

    }


    public void BackShow()
    {
        BaseRefresh();//加载之前关卡奖励
    }

    public void BackHide()
    {
        CleanCell(CellParent);
    }

    public void Init(MissionMeta Mission)
    {
        BaseInit(Mission);
        // Only daily and normal type ids restyle the label. Any other id just logs, and the images
        // and colours keep whatever they last showed, while the two text lines below still run.
        switch (Mission.MissionTypeId)
        {
            case (int)MissionType.MISSION_DAILY:
                InitLabel(MissionTool.GetColor(MissionType.MISSION_DAILY), DailyBack, DailyTime);
                break;
            case (int)MissionType.MISSION_NORMAL:
                InitLabel(MissionTool.GetColor(MissionType.MISSION_NORMAL), ChallengeBack, ChallengeTime);
                break;
            default:
                Debug.Log("MissionTypeId Error!!!");
                break;
        }
        TypeText.text = TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper();
        TimeText.text = GetMissionTimeRemaining();
    }

    /// <summary>
    /// Gives one colour to both the type image and the time text so the two match.
    /// </summary>
    void InitLabel(Color TypeColor, Sprite BackSprite, Sprite TimeSprite)
    {
        TypeImage.color = TypeColor;
        TimeText.color = TypeColor;
        BackImage.sprite = BackSprite;
        TimeIcon.sprite = TimeSprite;
    }

}
