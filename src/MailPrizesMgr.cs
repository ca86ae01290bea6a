/*
 * Builds the row of reward tiles in a results mail by cloning two template tiles under one parent.
 * Init removes the previous tiles, reads the mission's vote prize entry and creates tiles by
 * score: 4-star rewards from a score of 4, and both 4-star and 5-star rewards at 5. Each create
 * helper skips a zero amount or id and counts the tiles it makes. The count then chooses a fixed
 * horizontal layout for one tile or a scroll view for several, and hides the manager when there
 * are none.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

/// <summary>
/// 邮件奖励管理
/// </summary>
[Hotfix]
public class MailPrizesMgr : MonoBehaviour
{
    #region Constructor
    #endregion

    #region Members
    [SerializeField] RectTransform m_PrizesParent;           //奖品父物体
    [SerializeField] MailFurniturePrizeCtr m_FurniturePrizeCtr;
    [SerializeField] MailOtherPrizeCtr m_OtherPrizeCtr;
    [SerializeField] ScrollRect m_ScrollRect;
    private float m_PrizeWidth = 558f;                       //奖品宽度
    private float m_DValue;                                  //设备宽度系数
    int prizeCount;
    #endregion

    #region RegisterEvents
    #endregion

    #region Methods
    void Awake()
    {
        // Screen.width and 1080 are both integers, so the quotient is truncated before it becomes
        // a float: 2160 gives 2, 1440 gives 1.
        m_DValue = Screen.width / 1080;
    }

    //初始化奖励显示
    public void Init(int missionId, float vote)
    {
        //清空以前的奖励图
        for (int i = m_PrizesParent.childCount - 1; i >= 0; i--)
        {
            GameObject go = m_PrizesParent.GetChild(i).gameObject;
            GameObject.Destroy(go);
        }

        VotePrizeMeta votePrize = VotePrizeMeta.Get(MissionMeta.Get(missionId).VotePrizeId);

        prizeCount = 0;
        // Example: a score of 4.3 takes only the second branch. If that entry has diamonds and a
        // furniture id but no cash or power, two tiles are made and scrolling is enabled.
        if (vote >= 5)
        {            
            // Call order sets the tile order, because each new tile is moved to the end of the
            // parent: diamonds, cash, power, then furniture, first for 4 stars and then for 5.
            CreateOtherPrizeCtr(0, 4, votePrize.Star4DiamondNum);
            CreateOtherPrizeCtr(1, 4, votePrize.Star4CashNum);
            CreateOtherPrizeCtr(2, 4, votePrize.Star4PowerNum);
            CreateFurniturePrizeCtr(MissionMeta.Get(missionId).Vote4StarId, 4);

            CreateOtherPrizeCtr(0, 5, votePrize.Star5DiamondNum);
            CreateOtherPrizeCtr(1, 5, votePrize.Star5CashNum);
            CreateOtherPrizeCtr(2, 5, votePrize.Star5PowerNum);
            CreateFurniturePrizeCtr(MissionMeta.Get(missionId).Vote5StarId, 5);
        }
        else if (vote >= 4)
        {
            CreateOtherPrizeCtr(0, 4, votePrize.Star4DiamondNum);
            CreateOtherPrizeCtr(1, 4, votePrize.Star4CashNum);   
            CreateOtherPrizeCtr(2, 4, votePrize.Star4PowerNum);   
            CreateFurniturePrizeCtr(MissionMeta.Get(missionId).Vote4StarId, 4);
        }

        //只有一个奖品时，不需要滑动框
        if (prizeCount == 1)
        {
            m_ScrollRect.enabled = false;
            m_ScrollRect.viewport.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }
        else
        {
            m_ScrollRect.viewport.GetComponent<HorizontalLayoutGroup>().enabled = false;
            m_ScrollRect.enabled = true;
        }

        // With a score below 4, or with every amount and id zero, prizeCount stays 0 and the prize
        // area is hidden.
        this.gameObject.SetActive(prizeCount > 0);
    }
    
    private void CreateFurniturePrizeCtr(int FurnitureId, int PrizeLv)
    {
        if (FurnitureId > 0)
        {
            MailFurniturePrizeCtr FurniturePrizeCtr = Instantiate(m_FurniturePrizeCtr, m_PrizesParent);
            FurniturePrizeCtr.transform.localScale = Vector3.one;
            // The clone copies the template's active state, so it is switched on here before Init.
            FurniturePrizeCtr.gameObject.SetActive(true);
            FurniturePrizeCtr.Init(FurnitureId, PrizeLv);
            FurniturePrizeCtr.transform.SetAsLastSibling();
            prizeCount++;
        }
    }

    private void CreateOtherPrizeCtr(int PrizeType, int PrizeLv, int PrizeNumber)
    {
        if (PrizeNumber > 0)
        {
            MailOtherPrizeCtr OtherPrizeCtr = Instantiate(m_OtherPrizeCtr, m_PrizesParent);
            OtherPrizeCtr.transform.localScale = Vector3.one;
            OtherPrizeCtr.gameObject.SetActive(true);            
            OtherPrizeCtr.Init(PrizeType, PrizeLv, PrizeNumber);
            OtherPrizeCtr.transform.SetAsLastSibling();
            prizeCount++;
        }
    }
    #endregion
}
