/*
 * Shared base for mission detail panels. BaseInit fills the names, texts and backdrop picture,
 * shows the cost and reward amounts, and rebuilds the vote-reward cells under CellParent for 4 and
 * 5 stars. BaseRefresh sets the action button: a finished mission gets a back action, otherwise an
 * enter action that starts the mission through MainUI. GetMissionTimeRemaining turns the remaining
 * seconds into a count with one unit label. OnEnable requests the backdrop again and OnDisable
 * cancels it, both keyed on the backdrop object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionInfoBase : MonoBehaviour
{
	[SerializeField]
	protected GameObject PrizePrefab;

	[SerializeField]
	protected GameObject FurniturePrizePrefab;

	[SerializeField]
	protected RectTransform CellParent;

	[SerializeField]
	protected GameObject ImageLoadingGo;

	[SerializeField]
	protected RawImage Backdrop;

	[SerializeField]
	protected Text RoomType;

	[SerializeField]
	protected Text Site;

	[SerializeField]
	protected Text Name;

	[SerializeField]
	protected Text Info;

	[SerializeField]
	protected Text KeyNumber;

	[SerializeField]
	protected Text MoneyNumber;

	[SerializeField]
	protected Text JewelNumber;

	[SerializeField]
	protected Text AddKeyNumber;

	[SerializeField]
	protected Button SkipBtn;

	[SerializeField]
	protected Text SkipBtnText;

	[SerializeField]
	protected GameObject LoadingGo;
	/// <summary>
	/// Stays null until BaseInit runs. BaseRefresh and OnEnable do nothing while it is null.
	/// </summary>
	private MissionMeta MyMission;

	protected void BaseInit(MissionMeta Mission)
	{
        // The mission must be stored before BaseRefresh, which reads it to choose the button
        // action.
        this.MyMission = Mission;
        this.BaseRefresh();
        // Old reward cells are removed and the row moved back to x 0 before new cells are added
        // under the same parent.
        this.CleanCell(this.CellParent);
        this.CellParent.localPosition = new Vector3(0f, this.CellParent.localPosition.y, this.CellParent.localPosition.z);
		this.Backdrop.gameObject.SetActive(false);
		this.ImageLoadingGo.SetActive(true);
		this.RoomType.text = TextContentMeta.GetText(Mission.SceneTypeId);
		this.Site.text = TextContentMeta.GetText(Mission.MissionLocationId);
		this.Name.text = MissionContentMeta.Get(Mission.MissionNameId).TextContent;
		this.Info.text = MissionContentMeta.Get(Mission.MissionBriefId).TextContent;
		RemoteTextureManager.Instance.AddMissionBackTask(Mission.MissionPic + "_1500", this.Backdrop.gameObject, delegate (Texture2D MyTexture)
		{
			this.Backdrop.gameObject.SetActive(true);
			this.Backdrop.texture = MyTexture;
			this.ImageLoadingGo.SetActive(false);
		});
		// The cost is negated so ShowPrizeIcon prints it with its minus sign; for example
		// ConsumePower 5 shows "-5".
		this.ShowPrizeIcon(this.KeyNumber, -Mission.ConsumePower);
		MissionPrizeMeta MyMissionPrize = MissionPrizeMeta.Get(Mission.MissionPrizeId);
		this.ShowPrizeIcon(this.MoneyNumber, MyMissionPrize.CashNum);
		this.ShowPrizeIcon(this.JewelNumber, MyMissionPrize.DiamondNum);
		this.ShowPrizeIcon(this.AddKeyNumber, MyMissionPrize.PowerNum);
		VotePrizeMeta MyVotePrize = VotePrizeMeta.Get(Mission.VotePrizeId);
		// Creation order sets display order: 4-star diamond, cash, power and furniture, then the
		// same for 5 stars. Zero amounts and zero ids add no cell.
		this.CreatePrizeCell("Diamond", 4, MyVotePrize.Star4DiamondNum);
		this.CreatePrizeCell("Cash", 4, MyVotePrize.Star4CashNum);
		this.CreatePrizeCell("Power", 4, MyVotePrize.Star4PowerNum);
		this.CreateFurniturePrizeCell(Mission.Vote4StarId, 4);
		this.CreatePrizeCell("Diamond", 5, MyVotePrize.Star5DiamondNum);
		this.CreatePrizeCell("Cash", 5, MyVotePrize.Star5CashNum);
		this.CreatePrizeCell("Power", 5, MyVotePrize.Star5PowerNum);
		this.CreateFurniturePrizeCell(Mission.Vote5StarId, 5);
	}

	
	/// <summary>
	/// A positive number gets a leading "+", for example 20 shows "+20". A negative number keeps
	/// its own sign, and zero hides the text's parent object.
	/// </summary>
	private void ShowPrizeIcon(Text NumText, int Number)
	{
		if (Number > 0)
		{
			NumText.text = "+" + Number;
			NumText.rectTransform.parent.gameObject.SetActive(true);
			return;
		}
		if (Number < 0)
		{
			NumText.text = Number.ToString();
			NumText.rectTransform.parent.gameObject.SetActive(true);
			return;
		}
		NumText.rectTransform.parent.gameObject.SetActive(false);
	}

	
	private void CreatePrizeCell(string PrizeType, int PrizeLv, int PrizeNumber)
	{
		if (PrizeNumber == 0)
		{
			return;
		}
		GameObject NewCell = UnityEngine.Object.Instantiate<GameObject>(this.PrizePrefab, this.CellParent);
		MissionInfoPrizeCell MyMissionInfoPrizeCell = NewCell.GetComponent<MissionInfoPrizeCell>();
		MyMissionInfoPrizeCell.Init(PrizeType, PrizeLv, PrizeNumber);
	}

	
	private void CreateFurniturePrizeCell(int FurnitureId, int PrizeLv)
	{
		if (FurnitureId == 0)
		{
			return;
		}
		GameObject NewCell = UnityEngine.Object.Instantiate<GameObject>(this.FurniturePrizePrefab, this.CellParent);
		MissionInfoFurniturePrizeCell MyMissionInfoFurniturePrizeCell = NewCell.GetComponent<MissionInfoFurniturePrizeCell>();
		MyMissionInfoFurniturePrizeCell.Init(FurnitureId, PrizeLv);
	}

	
	private void SkipToBack()
	{
		MusicManager.Instance.PlayPress();
		base.gameObject.GetComponentInParent<MainUI>().NavigationBack();
	}

	/// <summary>
	/// The button text is cleared and the loading indicator shown before MainUI enters the mission.
	/// BaseRefresh hides the indicator again.
	/// </summary>
	public void SkipToDesign()
	{
		MusicManager.Instance.PlayClose();
		this.SkipBtnText.text = string.Empty;
		this.LoadingGo.SetActive(true);
		base.gameObject.GetComponentInParent<MainUI>().EnterMission(this.MyMission.MissionId);
	}

	
	protected void CleanCell(RectTransform ParentRt)
	{
		// Children are copied to a list first and destroyed afterwards, so destroying does not run
		// during the walk over the parent's children.
		List<RectTransform> DestroyRtList = new List<RectTransform>();
		foreach (RectTransform MyRt in ParentRt)
		{
			DestroyRtList.Add(MyRt);
		}
		for (int I = 0; I < DestroyRtList.Count; I++)
		{
			UnityEngine.Object.Destroy(DestroyRtList[I].gameObject);
		}
	}

	
	/// <summary>
	/// Rebinds the action button from the mission's finish state; derived panels can call it again
	/// when that state changes. Removing the listeners first leaves exactly one handler: back (text
	/// 5052) or enter (text 5051).
	/// </summary>
	protected void BaseRefresh()
	{
		if (this.MyMission == null)
		{
			return;
		}
		this.SkipBtn.onClick.RemoveAllListeners();
		this.LoadingGo.SetActive(false);
		if (MissionTool.IsMissionFinish(this.MyMission.MissionId))
		{
			this.SkipBtnText.text = TextContentMeta.GetText(5052);
			this.SkipBtn.onClick.AddListener(this.SkipToBack);
			return;
		}
		this.SkipBtnText.text = TextContentMeta.GetText(5051);
		this.SkipBtn.onClick.AddListener(this.SkipToDesign);
	}

	protected string GetMissionTimeRemaining()
	{
		// The remaining value is taken as seconds and scaled to ticks. Thresholds are checked from
		// largest to smallest: 2 days, 1 day, 2 hours, 1 hour, 2 minutes. Example: 29 hours gives
		// "1" with 6202, and 90 minutes gives TotalHours 1.5, so "1" with 6206. Anything under two
		// minutes shows a fixed "1" with 6207.
		TimeSpan MissionTimeRemaining = new TimeSpan(MissionTool.GetMissionTimeRemaining(this.MyMission) * TimeSpan.TicksPerSecond);
		if (MissionTimeRemaining.TotalDays >= 2.0)
		{
			return string.Format("{0} {1}", Mathf.FloorToInt((float)MissionTimeRemaining.TotalDays), TextContentMeta.GetText(6203));
		}
		if (MissionTimeRemaining.TotalDays >= 1.0)
		{
			return string.Format("{0} {1}", Mathf.FloorToInt((float)MissionTimeRemaining.TotalDays), TextContentMeta.GetText(6202));
		}
		if (MissionTimeRemaining.TotalHours >= 2.0)
		{
			return string.Format("{0} {1}", Mathf.FloorToInt((float)MissionTimeRemaining.TotalHours), TextContentMeta.GetText(6204));
		}
		if (MissionTimeRemaining.TotalHours >= 1.0)
		{
			return string.Format("{0} {1}", Mathf.FloorToInt((float)MissionTimeRemaining.TotalHours), TextContentMeta.GetText(6206));
		}
		if (MissionTimeRemaining.TotalMinutes >= 2.0)
		{
			return string.Format("{0} {1}", Mathf.FloorToInt((float)MissionTimeRemaining.TotalMinutes), TextContentMeta.GetText(6205));
		}
		return string.Format("{0} {1}", 1, TextContentMeta.GetText(6207));
	}
	private void OnEnable()
	{
		// Once BaseInit has run, re-enabling hides the backdrop and requests the picture again.
		if (this.MyMission != null)
		{
			this.Backdrop.gameObject.SetActive(false);
			this.ImageLoadingGo.SetActive(true);
			RemoteTextureManager.Instance.AddMissionBackTask(this.MyMission.MissionPic + "_1500", this.Backdrop.gameObject, delegate (Texture2D MyTexture)
			{
				this.Backdrop.gameObject.SetActive(true);
				this.Backdrop.texture = MyTexture;
				this.ImageLoadingGo.SetActive(false);
			});
		}
	}
	private void OnDisable()
	{
		if (RemoteTextureManager.Instance != null)
		{
			// Cancels the backdrop task keyed on the backdrop object, which BaseInit and OnEnable
			// both register against.
			RemoteTextureManager.Instance.CancelTask(this.Backdrop.gameObject);
		}
	}
}
