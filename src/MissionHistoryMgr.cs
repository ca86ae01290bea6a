/*
 * Builds the mission history list from mission metadata and supplies the cell factory for the
 * looping list base. Init collects missions still in voting, then ended ones, each sorted newest
 * VoteStartDate first with type and id as tie-breakers. It then clears old cells and hands the
 * combined list to InitUILoop. For each item, CreateCellFunc picks one of four prefabs by voting
 * state and series type and places it under the Voting or Past container, reusing a recycled cell
 * through GetCellScript when its component matches. Showing the panel rebuilds the list, and going
 * back clears it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

[Hotfix]
public class MissionHistoryMgr : UILoopPlus<MissionMeta>, IPanelUIBase
{
	[SerializeField]
	GameObject VotingPrefab;
	[SerializeField]
	GameObject VotingSeriesPrefab;
	[SerializeField]
	GameObject PastPrefab;
	[SerializeField]
	GameObject PastSeriesPrefab;
	[SerializeField]
	RectTransform VotingParent;
	[SerializeField]
	RectTransform PastParent;


	public void SkipShow()
	{
		Init();
	}

	public void SkipHide()
	{
	}

	public void BackShow()
	{
	}

	public void BackHide()
	{
		CleanCell();
	}

	void Update()
	{
		// Forwards each frame to the base list's BaseUpdate.
		BaseUpdate();
	}

	void Init()
	{
		// 取得可參加或進行中活動
		List<MissionMeta> CellList = MissionMeta.GetAll().Where(MissionTool.IsVoteNow).OrderBy(Currnet => -Currnet.VoteStartDate).ThenBy(Currnet => Currnet.MissionTypeId).ThenBy(Currnet => Currnet.MissionId).ToList();

		// 取得已結束且已定案活動
		List<MissionMeta> VoteEndList = MissionMeta.GetAll().Where(MissionTool.IsVoteEnd).OrderBy(Currnet => -Currnet.VoteStartDate).ThenBy(Currnet => Currnet.MissionTypeId).ThenBy(Currnet => Currnet.MissionId).ToList();

		// Voting missions come first, so the ended ones follow them in the combined list.
		CellList.AddRange(VoteEndList);
		CleanCell();
		InitUILoop(CellList);
	}

	protected override RectTransform CreateCellFunc(MissionMeta CellData, RectTransform ParentRt, RectTransform LowCellRt)
	{
		RectTransform NewCellRt = null;

		// Cells go under VotingParent or PastParent by mission state, whatever ParentRt is passed.
		if (MissionTool.IsVoteNow(CellData))
		{
			if (CellData.MissionTypeId == (int)MissionType.MISSION_SERIES)
			{
				MissionHistoryVotingSeriesCell VotingSeriesCell = GetCellScript<MissionHistoryVotingSeriesCell>(VotingParent, LowCellRt, ref NewCellRt, VotingSeriesPrefab);
				VotingSeriesCell.Init(CellData);
			}
			else
			{
				MissionHistoryVotingCell VotingCell = GetCellScript<MissionHistoryVotingCell>(VotingParent, LowCellRt, ref NewCellRt, VotingPrefab);
				VotingCell.Init(CellData);
			}
		}
		else
		{
			if (CellData.MissionTypeId == (int)MissionType.MISSION_SERIES)
			{
				MissionHistoryPastSeriesCell PastSeriesCell = GetCellScript<MissionHistoryPastSeriesCell>(PastParent, LowCellRt, ref NewCellRt, PastSeriesPrefab);
				PastSeriesCell.Init(CellData);
			}
			else
			{

				MissionHistoryPastCell PastCell = GetCellScript<MissionHistoryPastCell>(PastParent, LowCellRt, ref NewCellRt, PastPrefab);
				PastCell.Init(CellData);
			}
		}

		return NewCellRt;
	}

	protected override void CleanCellFunc(RectTransform ParentRt)
	{
		//清除清單
		List<RectTransform> Children = new List<RectTransform>();
		// Both containers are emptied in one call, and children are gathered into a list first so
		// the destroy calls run outside the transform enumeration.
		foreach (RectTransform Child in VotingParent)
		{
			Children.Add(Child);
		}
		foreach (RectTransform Child in PastParent)
		{
			Children.Add(Child);
		}

		for (int i = 0; i < Children.Count; i++)
			Destroy(Children[i].gameObject);

	}

	protected override void AddCellFunc(List<MissionMeta> CellList)
	{
	}

	V GetCellScript<V>(RectTransform ParentRt, RectTransform LowCellRt, ref RectTransform NewCellRt, GameObject CellPrefab)
	{
		V VCell;

		if (LowCellRt != null)
		{
			// A recycled cell is kept only if it already carries the wanted cell script; otherwise
			// it is destroyed at once and a fresh prefab instance is made, so a Voting cell is
			// never reused as a Past cell.
			VCell = LowCellRt.GetComponent<V>();
			if (VCell != null)
			{
				NewCellRt = LowCellRt;
				NewCellRt.SetParent(ParentRt);
			}
			else
			{
				DestroyImmediate(LowCellRt.gameObject);
				NewCellRt = Instantiate(CellPrefab, ParentRt).GetComponent<RectTransform>();
				VCell = NewCellRt.GetComponent<V>();
			}
		}
		else
		{
			NewCellRt = Instantiate(CellPrefab, ParentRt).GetComponent<RectTransform>();
			VCell = NewCellRt.GetComponent<V>();
		}

		return VCell;
	}
}
