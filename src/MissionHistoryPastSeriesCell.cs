/*
 * Fills one row for an ended mission series with its completion state, type name and position
 * within the series, and opens the design popup on tap.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class MissionHistoryPastSeriesCell : MissionHistoryCellBase
{
	[SerializeField]
	Image StateImage;

	[SerializeField]
	Text StateText;

	[SerializeField]
	Text MissionType;

	[SerializeField]
	Text MissionNumber;

	[SerializeField]
	Button SkipBtn;

	[SerializeField]
	Sprite IconFinish;
	[SerializeField]
	Sprite IconUnfinish;

	MissionMeta MyMission;

	public void Init(MissionMeta Mission)
	{
		MyMission = Mission;
		BaseInit(MyMission);

		// Position comes from counting all missions with the same series id and those starting no
		// later than this one; for example, series starts on days 1, 3, 5 and 7 with this mission
		// on day 5 give 3/4, and equal start dates count as earlier.
		var SeriesList = MissionMeta.GetAll().Where(Currnet => Currnet.MissionSeriesId == MyMission.MissionSeriesId).OrderBy(Currnet => Currnet.MissionStartDate);

        int MaxMissionNum = 0;
        int CurrentMissionNum = 0;

        foreach (MissionMeta Currnet in SeriesList)
        {
            MaxMissionNum++;

            if (Currnet.MissionStartDate <= MyMission.MissionStartDate)
            {
                CurrentMissionNum++;
            }
        }

        StateImage.sprite = MissionTool.IsMissionFinish(MyMission.MissionId) ? IconFinish : IconUnfinish;
        StateText.text = MissionTool.IsMissionFinish(MyMission.MissionId) ? TextContentMeta.GetText(6053) : TextContentMeta.GetText(6054);
        MissionType.text = TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper();

		MissionNumber.text = string.Format("{0}/{1}", CurrentMissionNum, MaxMissionNum);

		// Cleared first because the row may be recycled for a different mission.
		SkipBtn.onClick.RemoveAllListeners();
		SkipBtn.onClick.AddListener(SkipToTopDesign);
	}

	void SkipToTopDesign()
	{
		gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<PopupTopDesignMgr>().Init(MyMission);
	}
}
