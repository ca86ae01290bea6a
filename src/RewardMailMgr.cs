/*
 * Fills a mail's reward panel. Init scrolls the list back to the top and destroys the previous
 * cells. It then chooses a title, body text and reward source from the mail's type and designId.
 * It adds one cell per non-zero currency amount and one per valid furniture id. Both cell kinds
 * are cloned from templates under m_RewardParent and counted in rewardCount, and the reward area
 * is hidden when none was created. The IPanelUIBase show and hide hooks have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using XLua;

[Hotfix]
public class RewardMailMgr : MonoBehaviour, IPanelUIBase {
    [SerializeField] private Text m_TitleText;
    [SerializeField] private Text m_InfoText;
    [SerializeField] private GameObject m_Reward;
    [SerializeField] private RectTransform m_RewardParent;
    [SerializeField] private FurnitureRewardGridCtr m_FurnitureRewardGridCtr;
    [SerializeField] private OtherRewardGridCtr m_OtherRewardGridCtr;

    /// <summary>
    /// Number of cells created by the latest Init; decides whether m_Reward is shown.
    /// </summary>
    private int rewardCount = 0;
    /// <summary>
    /// Taken from this GameObject in Awake; it may be null, which Init checks before resetting the
    /// scroll.
    /// </summary>
    private ScrollRect m_ScrollRect;
    private void Awake(){
        m_ScrollRect = GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Rebuilds the reward list each time: old cells are destroyed and rewardCount counts the cells
    /// created again.
    /// </summary>
    public void Init(MailBean mailBean, string info)
    {
        if(m_ScrollRect != null)
            m_ScrollRect.content.DOLocalMoveY(0, 0.1f);
        rewardCount = 0;
        // Unity's Destroy takes effect at the end of the frame, so the index loop is not
        // disturbed; new cells are then appended after these with SetAsLastSibling.
        for(int i = m_RewardParent.childCount - 1; i >= 0; i--){
            var destroyObj = m_RewardParent.GetChild(i).gameObject;
            Destroy(destroyObj);
        }
        //基础奖励的TYPE是2，DESIGNID是0
        if(mailBean.type == 2 && mailBean.designId == 0){
            m_TitleText.text = TextContentMeta.GetText(6171).Replace("\\n", "\n");
            m_InfoText.text = TextContentMeta.GetText(6191).Replace("\\n", "\n");
            // The Select is an identity projection, so this is the whole table as a list; the
            // first entry supplies the basic reward.
            List<NoticeFirstRechargeMeta> list = NoticeFirstRechargeMeta.GetAll().Select(Current => Current).ToList();
            var rewardMeta = list[0];
            // The call order sets the display order: diamond, cash, power, then furniture; zero
            // amounts create no cell.
            CreateOtherRewardCtr(0, rewardMeta.RewardDiamond);
            CreateOtherRewardCtr(1, rewardMeta.RewardCash);
            CreateOtherRewardCtr(2, rewardMeta.RewardPower);
            for (int i = 0; i < rewardMeta.RewardFurniture.Length; i++) {
                // Every furniture reward shows the same count, GainNum of UtilsConfigMeta entry 1.
                CreateFurnitureRewardCtr(rewardMeta.RewardFurniture[i], UtilsConfigMeta.Get(1).GainNum);
            }
        }else if(mailBean.type == 2){
            m_TitleText.text = TextContentMeta.GetText(6194).Replace("\\n", "\n");
            m_InfoText.text = string.Format(TextContentMeta.GetText(6195),(int)mailBean.designId).Replace("\\n", "\n");
            var seriesMeta = MissionSeriesMeta.Get((int)mailBean.designId);
            CreateOtherRewardCtr(0, seriesMeta.SeriesDiamondNum);
            CreateOtherRewardCtr(1, seriesMeta.SeriesCashNum);
            CreateOtherRewardCtr(2, seriesMeta.SeriesPowerNum);
            for (int i = 0; i < seriesMeta.SeriesFurnitureId.Length; i++) {
                CreateFurnitureRewardCtr(seriesMeta.SeriesFurnitureId[i], UtilsConfigMeta.Get(1).GainNum);
            }
        }else if(mailBean.type == 4){
            m_TitleText.text = TextContentMeta.GetText(6209).Replace("\\n", "\n");
            m_InfoText.text = TextContentMeta.GetText(6210).Replace("\\n", "\n");
            List<NoticeFirstRechargeMeta> list = NoticeFirstRechargeMeta.GetAll().Select(Current => Current).ToList();
            // Uses the second NoticeFirstRechargeMeta entry; the type 5 branch reads the same
            // entry and differs only in its title and body texts.
            var rewardMeta = list[1];
            CreateOtherRewardCtr(0, rewardMeta.RewardDiamond);
            CreateOtherRewardCtr(1, rewardMeta.RewardCash);
            CreateOtherRewardCtr(2, rewardMeta.RewardPower);
            for (int i = 0; i < rewardMeta.RewardFurniture.Length; i++) {
                CreateFurnitureRewardCtr(rewardMeta.RewardFurniture[i], UtilsConfigMeta.Get(1).GainNum);
            }
        }   else if(mailBean.type == 5){
            m_TitleText.text = TextContentMeta.GetText(6211).Replace("\\n", "\n");
            m_InfoText.text = TextContentMeta.GetText(6212).Replace("\\n", "\n");
            List<NoticeFirstRechargeMeta> list = NoticeFirstRechargeMeta.GetAll().Select(Current => Current).ToList();
            var rewardMeta = list[1];
            CreateOtherRewardCtr(0, rewardMeta.RewardDiamond);
            CreateOtherRewardCtr(1, rewardMeta.RewardCash);
            CreateOtherRewardCtr(2, rewardMeta.RewardPower);
            for (int i = 0; i < rewardMeta.RewardFurniture.Length; i++) {
                CreateFurnitureRewardCtr(rewardMeta.RewardFurniture[i], UtilsConfigMeta.Get(1).GainNum);
            }
        }
        // Mail types other than 2, 4 or 5 create no cells and set no texts, so the area is hidden
        // and the title and body keep their previous text.
        m_Reward.SetActive(rewardCount > 0);
    }
    private void CreateFurnitureRewardCtr(int FurnitureId, int Number){
        // Ids or counts of zero or below are skipped, so empty slots in a furniture array add
        // nothing.
        if(FurnitureId > 0 && Number > 0){
            var gridCtr = Instantiate(m_FurnitureRewardGridCtr, m_RewardParent);
            gridCtr.transform.localScale = Vector3.one;
            // The clone is activated explicitly and its scale forced to one, so it shows at
            // template size whatever state the template is in.
            gridCtr.gameObject.SetActive(true);
            gridCtr.Init(FurnitureId, Number);
            gridCtr.transform.SetAsLastSibling();
            rewardCount++;
        }
    }

    private void CreateOtherRewardCtr(int RewardType, int RewardNumber){
        // Only the amount is checked; RewardType goes straight to OtherRewardGridCtr, which
        // ignores types other than 0, 1 and 2.
        if(RewardNumber > 0){
            var gridCtr = Instantiate(m_OtherRewardGridCtr, m_RewardParent);
            gridCtr.transform.localScale = Vector3.one;
            gridCtr.gameObject.SetActive(true);
            gridCtr.Init(RewardType, RewardNumber);
            gridCtr.transform.SetAsLastSibling();
            rewardCount++;
        }
    }

    /// <summary>
    /// IPanelUIBase navigation hooks; this panel does nothing on them.
    /// </summary>
    public void SkipHide(){}
    public void SkipShow(){}

    public void BackHide()
    {
    }

    public void BackShow()
    {
    }
}
