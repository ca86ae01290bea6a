/*
 * Fills a mission-history cell for a mission that is part of a series. Init builds one progress
 * icon per series mission and fills a "current/total" counter. Missions starting no later than
 * this one are marked finished or unfinished, and later ones are marked next. The matching entry
 * also sets the cell's state icon and text. Update then places the finished and unfinished
 * progress lines between icon centres for ten frames after Init. It reads the icon positions each
 * frame, and WaitFps gates the work. The site picture loads in the background, and OnDisable
 * cancels the task keyed on the site image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionHistoryVotingSeriesCell : MissionHistoryCellBase
{
	[SerializeField]
	private GameObject LoadingGo;

	[SerializeField]
	private RawImage SiteImage;

	[SerializeField]
	private Image StateImage;

	[SerializeField]
	private Text StateText;
	[SerializeField]
	private GameObject IconPrefab;

	[SerializeField]
	private RectTransform IconParent;

	[SerializeField]
	private RectTransform LineUnfinish;

	[SerializeField]
	private RectTransform LineFinish;

	[SerializeField]
	private Text MissionType;

	[SerializeField]
	private Text MissionNumber;

	[SerializeField]
	private Button SkipBtn;

	[SerializeField]
	private Sprite IconFinish;

	[SerializeField]
	private Sprite IconUnfinish;

	[SerializeField]
	private Sprite IconCurrent;

	[SerializeField]
	private Sprite IconNext;

	[SerializeField]
	private Sprite IconSeries;

	[SerializeField]
	private Sprite IconSeriesFinish;
	private MissionMeta MyMission;
	/// <summary>
	/// Starts at 100, so Update does nothing before Init has filled IconRtList. Init sets it to 0,
	/// and the line layout then runs on the next ten frames.
	/// </summary>
	private int WaitFps = 100;
	/// <summary>
	/// Number of missions in the series, counted while the icons are built.
	/// </summary>
	private int AllNumber;
	/// <summary>
	/// Number of series missions whose start date is on or before this mission's. Update uses it as
	/// the 1-based index of the current icon.
	/// </summary>
	private int CurrentNumber;
	/// <summary>
	/// Icon rect transforms in series order; Update reads the first, current and last entries.
	/// </summary>
	private List<RectTransform> IconRtList = new List<RectTransform>();

    /// <summary>
    /// A recycled cell's old icons are removed before the new row is instantiated under IconParent.
    /// </summary>
    public void Init(MissionMeta Mission)
	{
		this.MyMission = Mission;
		base.BaseInit(this.MyMission);
		this.LoadingGo.SetActive(true);
		this.SiteImage.gameObject.SetActive(false);
		// Series members are collected in the order the series table lists them, which is also the
		// icon order.
		List<MissionMeta> MissionList = new List<MissionMeta>();
		foreach (int MissionId in MissionSeriesMeta.Get(Mission.MissionSeriesId).MissionId)
		{
			MissionList.Add(MissionMeta.Get(MissionId));
		}
		// Counters and list are reset so a repeated Init counts only the new series.
		this.AllNumber = 0;
		this.CurrentNumber = 0;
		this.IconRtList.Clear();
		// Destroy takes effect at the end of the frame, so the old children still sit under
		// IconParent for now. IconRtList holds only the new icons.
		foreach (Transform Old in this.IconParent) UnityEngine.Object.Destroy(Old.gameObject);
		foreach (MissionMeta SeriesMission in MissionList)
		{
			this.AllNumber++;
			GameObject NewCell = UnityEngine.Object.Instantiate<GameObject>(this.IconPrefab, this.IconParent);
			Image MyImage = NewCell.GetComponent<Image>();
			this.IconRtList.Add(MyImage.rectTransform);
			// Example: in a four-mission series where this mission starts third, the first three
			// icons get finished or unfinished sprites and the fourth gets the next sprite. The
			// counter then reads "3/4".
			if (SeriesMission.MissionStartDate <= this.MyMission.MissionStartDate)
			{
				this.CurrentNumber++;
				if (MissionTool.IsMissionFinish(SeriesMission.MissionId))
				{
					MyImage.sprite = this.IconFinish;
					// The state icon and text are set only by the entry whose start date equals
					// this mission's. If none matches, they keep their earlier values.
					if (SeriesMission.MissionStartDate == this.MyMission.MissionStartDate)
					{
						this.StateImage.sprite = this.IconSeriesFinish;
						this.StateText.text = TextContentMeta.GetText(6053);
					}
				}
				else
				{
					MyImage.sprite = this.IconUnfinish;
					if (SeriesMission.MissionStartDate == this.MyMission.MissionStartDate)
					{
						this.StateImage.sprite = this.IconSeries;
						this.StateText.text = TextContentMeta.GetText(6054);
					}
				}
			}
			else
			{
				MyImage.sprite = this.IconNext;
			}
		}
		// Resetting to zero starts ten frames of line layout in Update.
		this.WaitFps = 0;
		this.MissionType.text = TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper();
		this.MissionNumber.text = string.Format("{0}/{1}", this.CurrentNumber, this.AllNumber);
		RemoteTextureManager.Instance.AddMissionBackTask(Mission.MissionPic + "_1500", null, delegate (Texture2D MyTexture)
		{
			this.SiteImage.gameObject.SetActive(true);
			this.SiteImage.texture = MyTexture;
			this.LoadingGo.SetActive(false);
		});
		this.SkipBtn.onClick.RemoveAllListeners();
		this.SkipBtn.onClick.AddListener(this.SkipToVote);
	}

	
	private void SkipToVote()
	{
		MusicManager.Instance.PlayPress();
		base.gameObject.GetComponentInParent<MainUI>().ShowPanel<VoteMgr>();
	}

    private void Update()
	{
		if (this.WaitFps < 10)
		{
			this.WaitFps++;
            // Each point is an icon's local x plus half its width. The finished line runs from the
            // first icon to the current one, and the unfinished line from the current to the last.
            // Example: icons at x 0, 100 and 200, 40 wide, with current 2, give 20, 120 and 220.
            // The finished line then sits at 20 with width 100, and the unfinished line at 120
            // with width 100. This needs at least one icon and CurrentNumber of at least 1.
            float PosStart = this.IconRtList[0].localPosition.x + this.IconRtList[0].sizeDelta.x / 2f;
            float PosCurr = this.IconRtList[this.CurrentNumber - 1].localPosition.x + this.IconRtList[this.CurrentNumber - 1].sizeDelta.x / 2f;
            float PosEnd = this.IconRtList[this.AllNumber - 1].localPosition.x + this.IconRtList[this.AllNumber - 1].sizeDelta.x / 2f;
            this.LineFinish.localPosition = new Vector3(PosStart, this.LineFinish.localPosition.y, this.LineFinish.localPosition.z);
            this.LineFinish.sizeDelta = new Vector2(PosCurr - PosStart, this.LineFinish.sizeDelta.y);
            this.LineUnfinish.localPosition = new Vector3(PosCurr, this.LineUnfinish.localPosition.y, this.LineUnfinish.localPosition.z);
            this.LineUnfinish.sizeDelta = new Vector2(PosEnd - PosCurr, this.LineUnfinish.sizeDelta.y);
        }
	}
	private void OnDisable()
	{
		if (RemoteTextureManager.Instance != null)
		{
			// Cancels any picture task registered against the site image object while the cell is
			// disabled.
			RemoteTextureManager.Instance.CancelTask(this.SiteImage.gameObject);
		}
	}
}
