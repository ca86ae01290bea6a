/*
 * Shows one currency reward cell. Init picks a large picture, a small icon and a name text from
 * TextContentMeta for reward type 0 (diamond), 1 (cash) or 2 (power), then writes the amount. The
 * click handler has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class OtherRewardGridCtr : MonoBehaviour
{
    [SerializeField] private Image m_Picture;
    [SerializeField] private Text m_RewardName;
    [SerializeField] private Text m_Number;
    [SerializeField] private Image m_Icon;
    [SerializeField] private Sprite CashPicture;
    [SerializeField] private Sprite DiamondPicture;
    [SerializeField] private Sprite PowerPicture;
    [SerializeField] private Sprite CashIcon;
    [SerializeField] private Sprite DiamondIcon;
    [SerializeField] private Sprite PowerIcon;

    private int m_RewardType;

    public void Init(int RewardType, int RewardNumber){
        m_RewardType = RewardType;
        // Any other type leaves the sprites and name unchanged, and only the amount is written.
        if(RewardType == 0){
            m_Picture.sprite = DiamondPicture;
            m_Icon.sprite = DiamondIcon;
            m_RewardName.text = TextContentMeta.GetText(6070);
        }else if(RewardType == 1){
            m_Picture.sprite = CashPicture;
            m_Icon.sprite = CashIcon;
            m_RewardName.text = TextContentMeta.GetText(6071);
        }else if(RewardType == 2){
            m_Picture.sprite = PowerPicture;
            m_Icon.sprite = PowerIcon;
            m_RewardName.text = TextContentMeta.GetText(6072);
        }
        // The amount is written for every type, including ones with no matching branch.
        m_Number.text = RewardNumber.ToString();
    }
    public void BtnOnClick(){
    }
}
