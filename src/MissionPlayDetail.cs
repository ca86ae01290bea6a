/*
 * Fills a mission detail popup from the mission, content, prize and vote prize tables, then lets
 * the player finish the mission or close the popup. Init must run first, because it stores the
 * house view and the finished flag that the button handlers rely on later. Vote prize rows are
 * built by two helpers. Each helper reuses a hidden template for the first cell of its kind and
 * clones it for every later one. For that reason Init destroys the clones from any earlier call
 * and hides both templates before it builds new rows.
 */
#pragma warning disable 109
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using XLua;
[Hotfix]
public class MissionPlayDetail : MonoBehaviour {
	public Text m_MissionName; //任務名稱
	public Image m_MissionTypeColor;
	public Text m_MissionType; //任務類型
	public Text m_CostStamina; //消耗体力
	public Text m_PrizeStamina; //獎勵体力
	public Text m_Money; //獎勵金錢
	public Text m_Diamond; //獎勵钻石
	public Text m_MissionDesc; //任務描述
	public ConditionDesc[] m_Condition; //任務條件
	public GameObject[] m_Line; //分隔線
	public Text m_ButtonText;
	public Image m_StateBk;
	public Text m_State;
  public RectTransform m_PrizeParent;
  public MissionInfoPrizeCell m_PrizeCell;
  public MissionInfoFurniturePrizeCell m_PrizeFurnitureCell;
	private HouseView m_view;
	private bool m_finish;

  public void Init(HouseView view, int missionId, int[] conditionCount, bool conditionFinish,
    bool requireSlotFinish, bool requirePurchase, bool optionalPurchase) {
    m_view = view;
    // The mission counts as finished only when both the conditions and the required slot are done.
    // This flag picks the button text, decides whether the hint finger shows and sets what the
    // button does.
    m_finish = conditionFinish && requireSlotFinish;
    MissionMeta meta = MissionMeta.Get(missionId);
    // For an unknown id the view and the flag are still stored, but no label is refreshed, so the
    // popup keeps whatever it showed before.
    if(meta == null) {
      return;
    }
		m_MissionName.text = MissionContentMeta.Get(meta.MissionNameId).TextContent;
    m_MissionType.text = TextContentMeta.GetText(MissionTypeMeta.Get(meta.MissionTypeId).TargetNameId).ToUpper();
    m_MissionTypeColor.color = MissionTool.GetColor((MissionType)meta.MissionTypeId);
    // Each stamina or reward row is hidden through its parent when its amount is not above zero,
    // but its text is still set.
    m_CostStamina.transform.parent.gameObject.SetActive(meta.ConsumePower > 0);
    m_CostStamina.text = "-" + meta.ConsumePower.ToString();
    MissionPrizeMeta prize = MissionPrizeMeta.Get(meta.MissionPrizeId);
    if(prize != null) {
      m_Money.transform.parent.gameObject.SetActive(prize.CashNum > 0);
      m_Money.text = "+" + prize.CashNum.ToString();
      m_Diamond.transform.parent.gameObject.SetActive(prize.DiamondNum > 0);
      m_Diamond.text = "+" + prize.DiamondNum.ToString();
      m_PrizeStamina.transform.parent.gameObject.SetActive(prize.PowerNum > 0);
      m_PrizeStamina.text = "+" + prize.PowerNum.ToString();
    }
    m_MissionDesc.text = MissionContentMeta.Get(meta.MissionBriefId).TextContent;
    int hiddenCount = 0;
    for(int i = 0; i < m_Condition.Length; i ++) {
      // A condition slot shows only when the mission defines a condition at that index whose first
      // id is positive. In that case conditionCount must have an entry at the same index.
      if(i < meta.Condition.Length && meta.Condition[i].ConditionId.Length > 0 && meta.Condition[i].ConditionId[0] > 0) {
        m_Condition[i].gameObject.SetActive(true);
        m_Condition[i].UpdateCondition(meta.Condition[i].ConditionId, conditionCount[i], meta.Condition[i].ConditionNum);
      } else {
        m_Condition[i].gameObject.SetActive(false);
        hiddenCount ++;
      }
    }
    // The separator lines show only while fewer than three slots are hidden. For example, if three
    // slots are hidden, every line is turned off.
    for(int i = 0; i < m_Line.Length; i ++) {
      m_Line[i].SetActive(hiddenCount < 3);
    }
    // Hiding the templates marks them as free for the helpers to reuse. The loop runs backward so
    // that destroying a child does not shift the indexes still to be visited, and it keeps only
    // the two templates.
    m_PrizeCell.gameObject.SetActive(false);
    m_PrizeFurnitureCell.gameObject.SetActive(false);
    for(int i = m_PrizeParent.childCount - 1; i >= 0; i --) {
      GameObject go = m_PrizeParent.GetChild(i).gameObject;
      if(go != m_PrizeCell.gameObject && go != m_PrizeFurnitureCell.gameObject) {
        Destroy(go);
      }
    }
    VotePrizeMeta votePrize = VotePrizeMeta.Get(meta.VotePrizeId);
    // Cells are appended in call order, so the four-star diamond, cash, power and furniture prizes
    // come before the five-star ones. A zero amount or a furniture id that is not positive adds no
    // cell.
    CreatePrizeCell("Diamond", 4, votePrize.Star4DiamondNum);
    CreatePrizeCell("Cash", 4, votePrize.Star4CashNum);
    CreatePrizeCell("Power", 4, votePrize.Star4PowerNum);
    CreateFurniturePrizeCell(meta.Vote4StarId, 4);
    CreatePrizeCell("Diamond", 5, votePrize.Star5DiamondNum);
    CreatePrizeCell("Cash", 5, votePrize.Star5CashNum);
    CreatePrizeCell("Power", 5, votePrize.Star5PowerNum);
    CreateFurniturePrizeCell(meta.Vote5StarId, 5);
    m_StateBk.gameObject.SetActive(true);
    // Only the first matching state is shown. An unfinished slot comes before unfinished
    // conditions, then a required purchase, then an optional purchase, and if none applies the
    // badge is hidden.
    if(!requireSlotFinish) {
      m_StateBk.color = new Color32(62, 169, 144, 255);
      m_State.text = TextContentMeta.GetText(6015);
    } else if(!conditionFinish) {
      m_StateBk.color = new Color32(132, 131, 183, 255);
      m_State.text = TextContentMeta.GetText(6014);
    } else if(requirePurchase) {
      m_StateBk.color = new Color32(115, 210, 255, 255);
      m_State.text = TextContentMeta.GetText(6016);
    } else if(optionalPurchase) {
      m_StateBk.color = new Color32(144, 174, 227, 255);
      m_State.text = TextContentMeta.GetText(6017);
    } else {
      m_StateBk.gameObject.SetActive(false);
    }
    m_ButtonText.text = TextContentMeta.GetText(m_finish ? 5002 : 5001);
    // The hint finger appears only for the mission whose id equals
    // DesignEnteredPanel.Init_Design_Missionid, and only once that mission is finished.
    if (missionId == DesignEnteredPanel.Init_Design_Missionid) {
      finger.SetActive(m_finish);
    } else {
      finger.SetActive(false);
    }

  }

  private void CreatePrizeCell(string PrizeType, int PrizeLv, int PrizeNumber) {
    if (PrizeNumber > 0) {
      MissionInfoPrizeCell cell = m_PrizeCell;
      // An inactive template has not been used yet, so it is filled as it is. An active one is
      // already taken, so a copy is made under the same parent with its scale reset to one.
      if (m_PrizeCell.gameObject.activeSelf) {
       cell = Instantiate<MissionInfoPrizeCell>(m_PrizeCell, m_PrizeCell.transform.parent); cell.transform.localScale = Vector3.one; } cell.gameObject.SetActive(true);
        cell.Init(PrizeType, PrizeLv, PrizeNumber);
        // Moving each new cell to the last sibling keeps the cells in the order the helper is
        // called.
        cell.transform.SetAsLastSibling();
    }
  }

  private void CreateFurniturePrizeCell(int FurnitureId, int PrizeLv) {
    if (FurnitureId > 0) {
      MissionInfoFurniturePrizeCell cell = m_PrizeFurnitureCell;
      // This follows the same reuse-then-clone rule as CreatePrizeCell, here for furniture prizes.
      if (m_PrizeFurnitureCell.gameObject.activeSelf) {
       cell = Instantiate<MissionInfoFurniturePrizeCell>(m_PrizeFurnitureCell, m_PrizeFurnitureCell.transform.parent); cell.transform.localScale = Vector3.one; } cell.gameObject.SetActive(true);
        if (FurnitureId != 0) {
        cell.Init(FurnitureId, PrizeLv);
        }
        cell.transform.SetAsLastSibling();
    }
  }

	public void OnButtonClick() {
    // Only a finished mission is completed through the house view. In both cases the popup is
    // hidden afterward.
    if(m_finish) {
      MusicManager.Instance.PlayPress();
        m_view.FinishMission();
    } else {
      MusicManager.Instance.PlayClose();
    }
    GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
  }

	public void Close() {
    MusicManager.Instance.PlayClose();
    GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
  }

	public void SelectMissionCondition(int index) {
    // The popup is hidden before the house view handles the chosen condition index.
    GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    m_view.SelectMissionCondition(index);
  }

  [SerializeField]
  private GameObject finger;
}
