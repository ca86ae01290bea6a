/*
 * Fills one row for a mission whose vote has ended and opens the design popup on tap. Init picks
 * the state icon, background and colour by mission type and completion, then shows the type name
 * in upper case. Because rows can be recycled, each Init overwrites whatever the row showed
 * before.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class MissionHistoryPastCell : MissionHistoryCellBase
{
	[SerializeField]
	Image StateImage;
	[SerializeField]
	Image StateBack;
	[SerializeField]
	Text StateText;
	[SerializeField]
	Image TypeImage;
	[SerializeField]
	Text TypeText;

	[SerializeField]
	Button SkipBtn;

	[SerializeField]
	Sprite IconDaily;
	[SerializeField]
	Sprite IconDailyFinish;
	[SerializeField]
	Sprite IconNormal;
	[SerializeField]
	Sprite IconNormalFinish;
	[SerializeField]
	Sprite DailyBack;
	[SerializeField]
	Sprite NormalBack;

	MissionMeta MyMission;

	public void Init(MissionMeta Mission)
	{
		MyMission = Mission;
		BaseInit(MyMission);

		// Only daily and normal types are styled; any other type is logged and keeps the sprites
		// and text from the row's previous use.
		switch (MyMission.MissionTypeId)
		{
			// 日常
			case (int)MissionType.MISSION_DAILY:
				// 為兩張不同圖片
				if (MissionTool.IsMissionFinish(MyMission.MissionId))
				{
					// Finished missions get the finish icon and text 6053, unfinished ones text
					// 6054; the background and colour depend on type only.
					PastInit(IconDailyFinish, DailyBack, MissionTool.GetColor(MissionType.MISSION_DAILY), TextContentMeta.GetText(6053));
				}
				else
				{
					PastInit(IconDaily, DailyBack, MissionTool.GetColor(MissionType.MISSION_DAILY), TextContentMeta.GetText(6054));
				}
				break;

			// 一般
			case (int)MissionType.MISSION_NORMAL:
				if (MissionTool.IsMissionFinish(MyMission.MissionId))
				{
					PastInit(IconNormalFinish, NormalBack, MissionTool.GetColor(MissionType.MISSION_NORMAL), TextContentMeta.GetText(6053));
				}
				else
				{
					PastInit(IconNormal, NormalBack, MissionTool.GetColor(MissionType.MISSION_NORMAL), TextContentMeta.GetText(6054));
				}
				break;

			default:
				Debug.Log("MissionTypeId Error!!!");
				break;
		}

		TypeText.text = TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper();

		// Listeners are cleared first because rows are recycled and Init would otherwise stack
		// handlers.
		SkipBtn.onClick.RemoveAllListeners();
		SkipBtn.onClick.AddListener(SkipToTopDesign);
	}

	void PastInit(Sprite Icon, Sprite Back, Color TypeColor, string StateStr)
	{
		StateImage.sprite = Icon;
		StateBack.sprite = Back;
		StateText.text = StateStr;
		StateText.color = TypeColor;
		TypeImage.color = TypeColor;
	}

	void SkipToTopDesign()
	{
		MusicManager.Instance.PlayPress();
		// Looks up the MainUI above this row in the hierarchy to open the popup for the stored
		// mission.
		gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<PopupTopDesignMgr>().Init(MyMission);
	}
}
