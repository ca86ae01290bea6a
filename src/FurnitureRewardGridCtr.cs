/*
 * Fills one furniture cell of a reward list. Init shows a loading indicator and writes the count.
 * It also writes a shortened name and brand, plus a cash or diamond price, all read from the
 * furniture tables. It then asks RemoteTextureManager for the picture, and the picture's callback
 * swaps the loading indicator for the icon. The furniture id stored by Init is what a click passes
 * to the info popup. The pending picture request is cancelled by the icon object when the cell is
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class FurnitureRewardGridCtr : MonoBehaviour
{
    [SerializeField] private RawImage m_Icon;
    [SerializeField] private GameObject m_Loading;
    [SerializeField] private Text m_Number;
    [SerializeField] private Text m_Brand;
    [SerializeField] private Text m_NameText;
    [SerializeField] private Image m_MoneyIcon;
    [SerializeField] private Text m_Money;
    [SerializeField] private Sprite CashIcon;
    [SerializeField] private Sprite DiamondIcon;

    /// <summary>
    /// Set by Init and read by BtnOnClick to open the matching info popup.
    /// </summary>
    private int FurnitureId;

    public void Init(int FurnitureId, int Number)
    {
        // The loading indicator stays visible and the icon hidden until the texture callback below
        // runs.
        m_Loading.SetActive(true);
        m_Icon.gameObject.SetActive(false);
        this.FurnitureId = FurnitureId;
        m_Number.text = Number.ToString();
        var data = FurnitureMeta.Get(FurnitureId);
        // Names longer than 15 characters become their first 12 plus "...", so a 20-character name
        // shows as 15 characters; names of 15 or fewer are shown whole.
        m_NameText.text = FurnitureNameMeta.GetName(data.FurnitureNameId).Length <= 15 ? FurnitureNameMeta.GetName(data.FurnitureNameId) : FurnitureNameMeta.GetName(data.FurnitureNameId).Substring(0, 12) + "...";

        var classMeta = FurnitureClassMeta.Get(data.FurnitureBrandId);
        if(classMeta != null){
            // Same cut as the name: more than 15 characters keeps 12 and adds "...".
            m_Brand.text = TextContentMeta.GetText(classMeta.ClassNameId).Length <= 15 ? TextContentMeta.GetText(classMeta.ClassNameId) : TextContentMeta.GetText(classMeta.ClassNameId).Substring(0, 12) + "...";
        } else {
            m_Brand.text = string.Empty;
        }

        // The dollar price wins when both prices are non-zero; when both are zero, the sprite and
        // text keep whatever they held before.
        if(data.PriceDollar1 != 0){
            m_MoneyIcon.sprite = CashIcon;
            m_Money.text = data.PriceDollar1.ToString();
        }else if(data.PriceDiamond1 != 0){
            m_MoneyIcon.sprite = DiamondIcon;
            m_Money.text = data.PriceDiamond1.ToString();
        }

        // The icon GameObject passed here is the same object OnDisable hands to CancelTask.
        RemoteTextureManager.Instance.AddFuniturePictureTask(FurnitureId, false, m_Icon.gameObject, (Tex)=>{
            m_Icon.texture = Tex;
            m_Icon.gameObject.SetActive(true);
            m_Loading.SetActive(false);
        });
    }

    public void BtnOnClick(){
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>().SetFitmentInfo(FurnitureId, null, true);
        MusicManager.Instance.PlayPress();
    }

    private void OnDisable()
    {
        // Checked for null before cancelling the pending picture request for this cell's icon.
        if(RemoteTextureManager.Instance != null)
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
    }
}
