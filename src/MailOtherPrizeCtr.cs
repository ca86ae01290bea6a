/*
 * Fills one non-furniture reward tile in a mail: it picks the large picture, small icon and name
 * text for the reward type and shows the prize level and amount. Type 0 is diamonds, 1 is cash and
 * 2 is power; MailPrizesMgr clones these tiles and calls Init once on each.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using XLua;

/// <summary>
/// 邮件其他奖励(钻石，资金，行动力)
/// </summary>
[Hotfix]
public class MailOtherPrizeCtr : MonoBehaviour
{
    #region Constructor
    #endregion

    #region Members
    [SerializeField] Text m_PrizeLv;              //奖励星级
    [SerializeField] Image m_Picture;
    [SerializeField] Text m_NameText;             //奖品名
    [SerializeField] Image m_Icon;
    [SerializeField] Text m_Number;               //奖品数量
    [SerializeField] Sprite CashPicture;          //资金奖励大图
    [SerializeField] Sprite DiamondPicture;       //钻石奖励大图
    [SerializeField] Sprite PowerPicture;         //行动力奖励大图
    [SerializeField] Sprite CashIcon;             //资金头像
    [SerializeField] Sprite DiamondIcon;          //钻石头像
    [SerializeField] Sprite PowerIcon;            //行动力头像
    private int m_PrizeType;
    #endregion

    #region RegisterEvents
    #endregion

    #region Methods
    //ppdf :PrizeType PrizeLv PrizeNumber
    public void Init(int PrizeType,int PrizeLv,int PrizeNumber)
    {
        m_PrizeType = PrizeType;  

        //奖励星级
        if (PrizeLv == 4)
        {                  
            // Only levels 4 and 5 set the label; other levels leave its current text.
            m_PrizeLv.text = TextContentMeta.GetText(6068);
        }
        else if (PrizeLv == 5)
        {
            m_PrizeLv.text = TextContentMeta.GetText(6069);
        }

        //奖品类型
        if (PrizeType == 0)
        {
            // Any type other than 0, 1 or 2 leaves the picture, icon and name as they were, while
            // the amount below is still written.
            m_Picture.sprite = DiamondPicture;
            m_Icon.sprite = DiamondIcon;
            m_NameText.text = TextContentMeta.GetText(6070);
        }
        else if (PrizeType == 1)
        {
            m_Picture.sprite = CashPicture;
            m_Icon.sprite = CashIcon;
            m_NameText.text = TextContentMeta.GetText(6071);
        }
        else if (PrizeType == 2)
        {
            m_Picture.sprite = PowerPicture;
            m_Icon.sprite = PowerIcon;
            m_NameText.text = TextContentMeta.GetText(6072);
        }

        //奖品数量
        m_Number.text = PrizeNumber.ToString();
    }      

    public void BtnOnClick()
    {
        
    }    
    #endregion
}
