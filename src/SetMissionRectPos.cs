/*
 * Places this marker, a finger and a button over today's daily design mission when enabled, and
 * opens that mission's panel on request. OnEnable looks up today's design mission ids, keeps those
 * MissionTool reports as current, and uses the first of type MISSION_DAILY; ToDailyMission then
 * passes it to MissionInfoMgr.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SetMissionRectPos : MonoBehaviour
{
    public Transform finger;
    public Transform buttonTrans;
    MissionMeta dailyMission;
    private void OnEnable()
    {
        // Found again on each enable, so a mission that is no longer current is not kept.
        dailyMission = null;
        // Today's server time as a yyyyMMdd number is the key into MissionIndexMeta.
        string today = NetworkClient.Instance.SystemTime.ToString("yyyyMMdd");
        int intTime = int.Parse(today);
        int[] nowData = MissionIndexMeta.Get(intTime).DesignMission;
        List<MissionMeta> list = new List<MissionMeta>();
        for (int i = 0; i < nowData.Length; i++)
        {
            list.Add(MissionMeta.Get(nowData[i]));
        }
        List<MissionMeta> nowMissions = new List<MissionMeta>(
                list.Where(MissionTool.IsMissionNow));
        foreach (var item in nowMissions)
        {
            if (item.MissionTypeId == (int)MissionType.MISSION_DAILY)
            {
                dailyMission = item;
                // Location holds x and y; y is lowered by half the parent's height.
                this.transform.localPosition = new Vector3(item.Location[0], item.Location[1] - this.transform.parent.GetComponent<RectTransform>().sizeDelta.y / 2);
                // The finger sits 55 right and 74 down from the marker.
                finger.localPosition = this.transform.localPosition + new Vector3(55, -74);
                // World position is copied so the button lands on the marker whatever its parent.
                buttonTrans.transform.position = this.transform.position;
                break;
            }
        }
    }

    public void ToDailyMission()
    {
        // dailyMission stays null when no current type 1 mission is found today.
        if(dailyMission==null)
        {
            UnityEngine.Debug.Log("没能获得任务ID");
            return;
        }
        this.gameObject.GetComponentInParent<MainUI>().ShowPanel<MissionInfoMgr>().Init(dailyMission);
    }
}
