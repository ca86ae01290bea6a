/*
 * Fills one furniture reward tile in a mail from static furniture data: prize-level label,
 * shortened name and brand, price with its currency sprite, and a remotely loaded picture.
 * BtnOnClick reuses the furniture id stored by Init to open a popup with that item's details. The
 * picture request is keyed by the icon object, the loading indicator stays on until the texture
 * callback swaps it for the icon, and OnDisable cancels the request under the same key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using XLua;

/// <summary>
/// 家具邮件奖励
/// </summary>
[Hotfix]
public class MailFurniturePrizeCtr : MonoBehaviour 
{
    #region Constructor
    #endregion

    #region Members
    [SerializeField] RawImage m_Icon;
    [SerializeField] GameObject m_Loading;
    [SerializeField] Text m_PrizeLv;
    [SerializeField] Text m_Brand;
    [SerializeField] Text m_NameText;
    [SerializeField] Image m_MoneyIcon;
    [SerializeField] Text m_Money;
    [SerializeField] Sprite CashIcon;
    [SerializeField] Sprite DiamondIcon;
    /// <summary>
    /// Set by Init and read by BtnOnClick when the tile is tapped.
    /// </summary>
    private int m_FurnitureId;
    #endregion

    #region RegisterEvents
    #endregion

    #region Methods
    //初始化
    public void Init(int FurnitureId, int PrizeLv)
    {
        m_FurnitureId = FurnitureId;

        //奖励星级
        if (PrizeLv == 4)
        {
            // Only levels 4 and 5 have label text; any other level leaves whatever text the label
            // already holds.
            m_PrizeLv.text = TextContentMeta.GetText(6068);
        }
        else if (PrizeLv == 5)
        {
            m_PrizeLv.text = TextContentMeta.GetText(6069);
        }

        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);

        // Names longer than 15 characters are cut to their first 12 plus "...", so a 20-character
        // name shows as 15 characters; the brand below follows the same rule.
        FurnitureMeta furniture = FurnitureMeta.Get(FurnitureId);

        //物品名
        m_NameText.text = FurnitureNameMeta.GetName(furniture.FurnitureNameId).Length <= 15 ?
            FurnitureNameMeta.GetName(furniture.FurnitureNameId) : FurnitureNameMeta.GetName(furniture.FurnitureNameId).Substring(0,12) + "...";
        
        //品牌
        var classes = FurnitureClassMeta.Get(furniture.FurnitureBrandId);
        if (classes != null)
        {
            m_Brand.text = TextContentMeta.GetText(classes.ClassNameId).Length <= 15 ?
                TextContentMeta.GetText(classes.ClassNameId) : TextContentMeta.GetText(classes.ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            // A missing brand entry clears the label instead of keeping text from before.
            m_Brand.text = string.Empty;
        }

        //家具价格
        if (furniture.PriceDollar1 != 0)
        {
            // The dollar price wins when both are non-zero; if both are zero, the icon and amount
            // keep their previous values.
            m_MoneyIcon.sprite = CashIcon;
            m_Money.text = furniture.PriceDollar1.ToString();
        }
        else if (furniture.PriceDiamond1 != 0)
        {
            m_MoneyIcon.sprite = DiamondIcon;
            m_Money.text = furniture.PriceDiamond1.ToString();
        }

        RemoteTextureManager.Instance.AddFuniturePictureTask(FurnitureId, false, m_Icon.gameObject, Tex => {

            m_Icon.gameObject.SetActive(true);
            m_Icon.texture = Tex;
            m_Loading.SetActive(false);
        });
    }

    public void BtnOnClick()
    {
        // Finds the nearest MainUI above this tile, so the tile has to sit under one for the popup
        // to open.
        base.gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>().SetFitmentInfo(m_FurnitureId, null, true);

        MusicManager.Instance.PlayPress();
    }    

    private void OnDisable()
    {
        if(RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
    #endregion
}
