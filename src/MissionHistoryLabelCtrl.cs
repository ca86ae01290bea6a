/*
 * Keeps the Voting and Past section headers of the mission history list pinned near the top of the
 * screen as the list scrolls, and wires the header buttons to jump the list. Start scales the
 * reference limits to the screen, then LateUpdate clamps the header rects against TopLimit each
 * frame and places their text labels. SetPastPos caches the Past section's offset once. The isMove
 * flag is set by TopPast and cleared by any pointer press, and while it is set some label updates
 * are frozen.
 */
using UnityEngine;
using XLua;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

[Hotfix]
public class MissionHistoryLabelCtrl : MonoBehaviour, IPointerDownHandler
{
	// Main ui button
	[SerializeField]
	RectTransform VotingLabelRt;
	[SerializeField]
	RectTransform PastLabelRt;

	// Label control
	[SerializeField]
	RectTransform VotingLabel;
	[SerializeField]
	RectTransform PastLabel;

	// Scroll to tap
	[SerializeField]
	Button VotingBtn;
	[SerializeField]
	Button PastBtn;

	// Past和Voting的List內容
	[SerializeField]
	RectTransform PastCellPanel;

	// 有Past和Voting的Script
	[SerializeField]
	MissionHistoryMgr MyUILoop;

	/// <summary>
	/// Given for a 1920-high screen, and Start rescales this and LabelHeight in place; for example,
	/// on a 960-high screen Scale is 0.5, giving 873.5 and 43.
	/// </summary>
	public float TopLimit = 1747; //最高的點
	public float LabelHeight = 86;

	float Scale;
	float PastPos;
	public bool isMove;

	void Start()
	{
		Scale = Screen.height / 1920f;

		TopLimit = TopLimit * Scale;
		LabelHeight = LabelHeight * Scale;

		VotingBtn.onClick.RemoveAllListeners();
		VotingBtn.onClick.AddListener(TopVoting);

		PastBtn.onClick.RemoveAllListeners();
		PastBtn.onClick.AddListener(TopPast);
	}

	void LateUpdate()
	{
		//離開最高限制
		if (PastLabelRt.position.y < TopLimit - LabelHeight)
		{
			// The Past header has dropped more than one header height below the limit, so Voting
			// sticks at TopLimit and Past returns to the top of its list.
			VotingLabelRt.position = new Vector3(VotingLabelRt.position.x, TopLimit, VotingLabelRt.position.z);
			PastLabelRt.localPosition = new Vector3(PastLabelRt.localPosition.x, 0, PastLabelRt.localPosition.z);
		}
		else
		{
			if (PastLabelRt.position.y >= TopLimit - LabelHeight && PastLabelRt.position.y < TopLimit)
			{
				// The Past header is within one header height of the limit, so it pushes the
				// Voting header up to sit directly above it.
				VotingLabelRt.position = new Vector3(VotingLabelRt.position.x, PastLabelRt.position.y + LabelHeight, VotingLabelRt.position.z);
			}
			else if (PastLabelRt.position.y >= TopLimit)
			{
				PastLabelRt.position = new Vector3(PastLabelRt.position.x, TopLimit, PastLabelRt.position.z);
				VotingLabelRt.position = new Vector3(VotingLabelRt.position.x, TopLimit + LabelHeight, VotingLabelRt.position.z);
			}
		}

		//限制Label離開List超過0點
		if (PastLabelRt.localPosition.y >= 0)
		{
			PastLabelRt.localPosition = new Vector3(PastLabelRt.localPosition.x, 0, PastLabelRt.localPosition.z);
		}
		else
		{
			// The Past header is above its list origin, so it is held at TopLimit with Voting
			// stacked one header height above it.
			PastLabelRt.position = new Vector3(PastLabelRt.position.x, TopLimit, PastLabelRt.position.z);
			VotingLabelRt.position = new Vector3(VotingLabelRt.position.x, TopLimit + LabelHeight, VotingLabelRt.position.z);
		}

		//替換Label形成文字部分
		VotingLabel.position = new Vector3(VotingLabelRt.position.x, VotingLabelRt.position.y + LabelHeight / 2, VotingLabelRt.position.z);
	
		// Visibility is left unchanged while isMove is set; otherwise the Voting text shows only
		// while the list content is at most 10 units above the limit.
		if (isMove == false)
			VotingLabel.gameObject.SetActive(PastLabelRt.parent.position.y <= TopLimit + 10);

		if (PastLabelRt.parent.position.y > TopLimit)
		{
			PastLabel.position = new Vector3(PastLabelRt.position.x, TopLimit + LabelHeight / 2, PastLabelRt.position.z);
		}
		else
		{
			if (isMove == false)
				PastLabel.position = new Vector3(PastLabelRt.position.x, PastLabelRt.position.y + LabelHeight / 2, PastLabelRt.position.z);
		}

		SetPastPos();
	}

	void SetPastPos()
	{
		// Zero means the offset has not been measured yet, so it is computed once and then kept.
		if (PastPos != 0)
			return;

		// The Past list's position is taken as the jump target only once more than one Past cell
		// exists.
		if (PastCellPanel.childCount > 1)
		{
			PastPos = -PastLabelRt.parent.localPosition.y - 43;
		}
	}

	void TopVoting()
	{
		MusicManager.Instance.PlayPress();
		MyUILoop.SpeedinessStart(0);
	}

	void TopPast()
	{
		if (PastLabelRt.parent.position.y > TopLimit)
		{
			// Set only when the content is above the limit, so LateUpdate stops moving the Past
			// label and toggling the Voting label until the next pointer press.
			isMove = true;
		}
		MusicManager.Instance.PlayPress();
		MyUILoop.SpeedinessStart(PastPos);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isMove = false;
	}
}
