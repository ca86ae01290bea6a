/*
 * Shows one furniture entry in a level-up list. It requests the furniture picture remotely, keyed
 * by the image object, and shows a loading marker until the texture arrives. It fills in the name,
 * brand and price. A click hides the level-up popup and opens the furniture info panel for the
 * stored id. OnDestroy cancels the picture task with the same image object it was registered
 * under, but only while the texture manager still exists.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class LvUpFurnitureCell : MonoBehaviour
{
    [SerializeField]
    private GameObject LoadingGo;
    [SerializeField]
    private RawImage FurnitureImage;
    [SerializeField]
    private Text FurnitureName;
    [SerializeField]
    private Text FurnitureType;
    [SerializeField]
    private Image PriceIco;
    [SerializeField]
    private Text PriceText;
    [SerializeField]
    private Sprite MoneyIcon;
    [SerializeField]
    private Sprite JewelIcon;

    /// <summary>
    /// Kept from Init so the click handler knows which furniture to open.
    /// </summary>
    private int MyFurnitureId;


    public void Init(int FurnitureId)
    {
        MyFurnitureId = FurnitureId;
        FurnitureMeta FurnitureData = FurnitureMeta.Get(FurnitureId);

        LoadingGo.SetActive(true);
        RemoteTextureManager.Instance.AddFuniturePictureTask(FurnitureData.FurnitureId, false, FurnitureImage.gameObject, delegate (Texture2D MyTexture)
        {
            LoadingGo.SetActive(false);
            FurnitureImage.texture = MyTexture;
        });

        // Names of up to 15 characters show in full; a longer name keeps its first 12 characters
        // plus "...", so a 20-character name shows as 15.
        FurnitureName.text = (FurnitureNameMeta.GetName(FurnitureData.FurnitureNameId).Length <= 15) ? FurnitureNameMeta.GetName(FurnitureData.FurnitureNameId) : (FurnitureNameMeta.GetName(FurnitureData.FurnitureNameId).Substring(0, 12) + "...");
        // Brand id 0 means no brand, so a single space is shown; otherwise the class name is cut
        // the same way as the name.
        if (FurnitureData.FurnitureBrandId != 0)
        {
            FurnitureType.text = TextContentMeta.GetText(FurnitureClassMeta.Get(FurnitureData.FurnitureBrandId).ClassNameId).Length <= 15 ? TextContentMeta.GetText(FurnitureClassMeta.Get(FurnitureData.FurnitureBrandId).ClassNameId) : TextContentMeta.GetText(FurnitureClassMeta.Get(FurnitureData.FurnitureBrandId).ClassNameId).Substring(0, 12) + "...";
        }
        else
        {
            FurnitureType.text = " ";
        }

        // A diamond price above zero wins; otherwise the dollar price and money icon are used. N0
        // adds group separators and no decimals, e.g. 12500 shows as 12,500 in an English culture.
        if (FurnitureData.PriceDiamond > 0f)
        {
            PriceIco.sprite = JewelIcon;
            PriceText.text = FurnitureData.PriceDiamond.ToString("N0");
        }
        else
        {
            PriceIco.sprite = MoneyIcon;
            PriceText.text = FurnitureData.PriceDollar.ToString("N0");
        }
    }
    #region BtnFunction

    public void SkipToFurnitureInfo()
    {
        // The level-up popup is hidden before the info panel is shown, and both are reached
        // through the MainUI above this cell.
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject.GetComponentInParent<LevelUpPopupMgr>().gameObject);
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<FitmentInfoMgr>().SetFitmentInfo(MyFurnitureId);
    }
    #endregion
    private void OnDestroy()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(FurnitureImage.gameObject);
        }
    }
}
