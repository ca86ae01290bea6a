/*
 * Builds the map of today's design missions and places a pointing hint on it. Init turns server
 * time into an eight-digit year-month-day key and looks up that day's mission ids. It keeps the
 * missions whose time window contains now and sorts them. It then clears every child of the map
 * and makes one label per mission at that mission's configured spot. Finally it wires the history
 * button and hands the sorted list to SetFinger, which relies on finished missions coming first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix]
public class MissionMapSiteCtrl : MonoBehaviour {

    [SerializeField]
    GameObject MissionPrefab;

    [SerializeField]
    GameObject MissionFinishPrefab;

    [SerializeField]
    RectTransform MapRt;

    [SerializeField]
    Button HistoryBtn;

	[SerializeField]
	GameObject finger;

    public void Init()
    {
        DateTime time = NetworkClient.Instance.SystemTime;
        string datetime = time.ToString("yyyyMMdd");
        int nowdate = int.Parse(datetime);
        int[] MissionIndexIdArray = MissionIndexMeta.Get(nowdate).DesignMission;
        List<MissionMeta> MissionInitList = new List<MissionMeta>();
        foreach(var item in MissionIndexIdArray)
        {
            MissionInitList.Add(MissionMeta.Get(item));
        }
        // Finished missions sort first (key 0, unfinished 1). Negating MissionTypeId puts higher
        // type ids first. Ties fall to the earlier start date, then the earlier start time.
        List<MissionMeta> NowList = MissionInitList.Where(current => MissionTool.IsMissionNow(current))
            .OrderBy(current => MissionTool.IsMissionFinish(current.MissionId) ? 0 : 1)
            .ThenBy(current => -current.MissionTypeId).ThenBy(current => current.MissionStartDate)
            .ThenBy(current => current.MissionStartTime).ToList();
        // Old labels are gathered into a list and then destroyed, so repeated Init calls replace
        // the labels instead of stacking them.
        List<RectTransform> RtList = new List<RectTransform>();
        foreach(RectTransform item in MapRt.transform)
        {
            RtList.Add(item);
        }
        for (int i = 0; i < RtList.Count; i++)
        {
            GameObject.Destroy(RtList[i].gameObject);
        }
        // Order counts the unfinished missions, so the first unfinished label gets 1 and the next
        // 2; finished ones, sorted first, get 0.
        int Order = 0;
        foreach (MissionMeta item in NowList)
        {
            bool IsFinish = MissionTool.IsMissionFinish(item.MissionId);
            GameObject MissionObj = IsFinish ? MissionFinishPrefab : MissionPrefab;
            if(!IsFinish)
            {
                Order += 1;
            }
            GameObject ObjInsMis = GameObject.Instantiate(MissionObj, MapRt.transform);
            RectTransform MissionRt = ObjInsMis.GetComponent<RectTransform>();
            // The configured y is shifted down by half the map height. For example, a map 1000
            // high with Location (100, 700) gives a local position of (100, 200).
            MissionRt.transform.localPosition = new Vector3(item.Location[0], item.Location[1] - MapRt.sizeDelta.y / 2, 0);
            ObjInsMis.GetComponent<MissionMapLabelCtrl>().Init(item, IsFinish, Order);
        }
        // Clearing listeners first keeps repeated Init calls from registering SkipToMissionHistory
        // more than once.
        HistoryBtn.onClick.RemoveAllListeners();
        HistoryBtn.onClick.AddListener(SkipToMissionHistory);
		SetFinger (NowList);
    }

    void SkipToMissionHistory()
    {
        MusicManager.Instance.PlayPress();
        this.gameObject.GetComponentInParent<MainUI>().ShowPanel<MissionHistoryMgr>();
    }
	/// <summary>
	/// Moves the finger to the first mission in the list whose id is not among the player's
	/// finished ids, offset +65 in x and -229 in y from that label's position. It shows the finger
	/// only when outside the novice guide, with at most 10 finished ids, and with PlayerPrefs step3
	/// equal to 2, or step3 equal to 3 with step4 at least 1. An empty list or an all-finished list
	/// hides it.
	/// </summary>
	void SetFinger(List<MissionMeta> nowMissionList){
		List<int> missionList = new List<int> (PlayerData.Instance.GetMissIdAll ());
		bool isFirstPlay = false;
		for (int i = 0; i < nowMissionList.Count;i++) {
			// The flag is raised before each check and lowered after it, so it stays true only
			// when the loop breaks on an unfinished mission.
			isFirstPlay = true;
			if (!missionList.Contains (nowMissionList [i].MissionId)) {
				finger.SetActive (true);
				finger.transform.localPosition = new Vector3 (MissionMeta.Get(nowMissionList[i].MissionId).Location[0] + 65, MissionMeta.Get(nowMissionList[i].MissionId).Location[1] - MapRt.sizeDelta.y / 2 - 229,0);
				break;
			}
			isFirstPlay = false;
		}
		if (isFirstPlay&&!NoviceBootMgr.Instance.isDoingGuide&&missionList.Count <= 10) {
			if (PlayerPrefs.GetFloat ("step3") == 2 || (PlayerPrefs.GetFloat ("step3") == 3 && PlayerPrefs.GetFloat("step4")>=1)) {
				finger.SetActive (true);
			} else {
				finger.SetActive (false);
			}
		} else {
			finger.SetActive (false);
		}
	}
}
