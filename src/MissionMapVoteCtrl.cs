/*
 * Fills the vote list with today's vote missions, reusing existing cells. Init moves the list's x
 * back to 0 and reads today's vote ids. It keeps the missions whose vote window contains now and
 * sorts them by type id, then mission id. InitCell then matches cells to missions one for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

[Hotfix]
public class MissionMapVoteCtrl : MonoBehaviour {

    [SerializeField]
    GameObject VoteCellPrefab;

    [SerializeField]
    RectTransform ParentRt;

    public void Init()
    {
        ParentRt.transform.localPosition = new Vector3(0, ParentRt.transform.localPosition.y, ParentRt.transform.localPosition.z);
        DateTime time = NetworkClient.Instance.SystemTime;
        string datetime = time.ToString("yyyyMMdd");
        int nowdate = int.Parse(datetime);
        int[] MissionIndexIdArray = MissionIndexMeta.Get(nowdate).VoteMission;
        List<MissionMeta> MissionInitList = new List<MissionMeta>();
        foreach (var item in MissionIndexIdArray)
        {
            MissionInitList.Add(MissionMeta.Get(item));
        }
        List<MissionMeta> NowList = MissionInitList.Where(Currnet => MissionTool.IsVoteNow(Currnet))
            .OrderBy(Currnet => Currnet.MissionTypeId).ThenBy(Currnet => Currnet.MissionId).ToList();
        InitCell(NowList);
    }

    void InitCell(List<MissionMeta> VoteMissionList)
    {
        // The child count is read before any new cell is made, so new cells are not counted. For
        // example, 3 children and 5 missions reuse children 0 to 2 and create 2 more. With 5
        // children and 3 missions, children 3 and 4 are destroyed.
        int MaxCount = ParentRt.transform.childCount;
        int i = 0;
        for (i = 0; i < VoteMissionList.Count; i++)
        {
            GameObject ObjIns;
            if (i < MaxCount)
            {
                ObjIns = ParentRt.transform.GetChild(i).gameObject;
            }
            else
            {
                ObjIns = GameObject.Instantiate(VoteCellPrefab, ParentRt.transform);
            }
            MissionMapVoteCell CellCtrl = ObjIns.GetComponent<MissionMapVoteCell>();
            CellCtrl.Init(VoteMissionList[i]);
        }
        // Surplus children are listed first, then destroyed, so the GetChild indexes in the while
        // loop are read before any destruction.
        List<GameObject> DestroyList = new List<GameObject>();
        while (i < MaxCount)
        {
            DestroyList.Add(ParentRt.transform.GetChild(i).gameObject);
            i++;
        }
        for (i = 0; i < DestroyList.Count; i++)
        {
            GameObject.Destroy(DestroyList[i]);
        }
    }

}
