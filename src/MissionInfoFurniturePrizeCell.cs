/*
 * Shows one furniture vote reward: a star-level label, the brand and name shortened when long, and
 * a price with a cash or diamond icon. The furniture picture loads in the background by id. The id
 * is kept so OnEnable can request the picture again, and OnDisable cancels the task keyed on the
 * picture object.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionInfoFurniturePrizeCell : MonoBehaviour
{
	[SerializeField]
	private GameObject LoadingGo;

	[SerializeField]
	private RawImage PrizeImage;

	[SerializeField]
	private Text LevelText;

	[SerializeField]
	private Text BrandText;

	[SerializeField]
	private Text NameText;

	[SerializeField]
	private Image PrizeIcon;

	[SerializeField]
	private Text PrizeNumText;

	[SerializeField]
	private Sprite DiamondIcon;

	[SerializeField]
	private Sprite CashIcon;
	/// <summary>
	/// Zero until Init runs; OnEnable reloads only for a positive id.
	/// </summary>
	private int m_FurnitureId;

	
	public void Init(int FurnitureId, int PrizeLv)
	{
		this.m_FurnitureId = FurnitureId;
		// Levels other than 4 and 5 leave LevelText as it was.
		if (PrizeLv == 4)
		{
			this.LevelText.text = TextContentMeta.GetText(6068);
		}
		else if (PrizeLv == 5)
		{
			this.LevelText.text = TextContentMeta.GetText(6069);
		}
		this.LoadingGo.SetActive(true);
		this.PrizeImage.gameObject.SetActive(false);
		FurnitureMeta MyFurnitureMeta = FurnitureMeta.Get(FurnitureId);
		// A brand id of 0 means no brand, and a single space is shown instead.
		if (MyFurnitureMeta.FurnitureBrandId != 0)
		{
			// Text longer than 15 characters is cut to 12 and given "..."; for example a
			// 20-character brand shows as 15 characters.
			this.BrandText.text = ((TextContentMeta.GetText(FurnitureClassMeta.Get(MyFurnitureMeta.FurnitureBrandId).ClassNameId).Length <= 15) ? TextContentMeta.GetText(FurnitureClassMeta.Get(MyFurnitureMeta.FurnitureBrandId).ClassNameId) : (TextContentMeta.GetText(FurnitureClassMeta.Get(MyFurnitureMeta.FurnitureBrandId).ClassNameId).Substring(0, 12) + "..."));
		}
		else
		{
			this.BrandText.text = " ";
		}
		this.NameText.text = ((FurnitureNameMeta.GetName(MyFurnitureMeta.FurnitureNameId).Length <= 15) ? FurnitureNameMeta.GetName(MyFurnitureMeta.FurnitureNameId) : (FurnitureNameMeta.GetName(MyFurnitureMeta.FurnitureNameId).Substring(0, 12) + "..."));
		// A dollar price wins when both prices are set. If both are zero, the icon and number keep
		// their earlier values.
		if (MyFurnitureMeta.PriceDollar != 0f)
		{
			this.PrizeIcon.sprite = this.CashIcon;
			this.PrizeNumText.text = MyFurnitureMeta.PriceDollar.ToString();
		}
		else if (MyFurnitureMeta.PriceDiamond != 0f)
		{
			this.PrizeIcon.sprite = this.DiamondIcon;
			this.PrizeNumText.text = MyFurnitureMeta.PriceDiamond.ToString();
		}
		RemoteTextureManager.Instance.AddFuniturePictureTask(FurnitureId, false, this.PrizeImage.gameObject, delegate (Texture2D MyTexture)
		{
			this.PrizeImage.gameObject.SetActive(true);
			this.PrizeImage.texture = MyTexture;
			this.LoadingGo.SetActive(false);
		});
	}
	private void OnEnable()
	{
		// Id 0 means Init has not run, so no picture is requested.
		if (this.m_FurnitureId > 0)
		{
			this.LoadingGo.SetActive(true);
			this.PrizeImage.gameObject.SetActive(false);
			RemoteTextureManager.Instance.AddFuniturePictureTask(this.m_FurnitureId, false, this.PrizeImage.gameObject, delegate (Texture2D MyTexture)
			{
				this.PrizeImage.gameObject.SetActive(true);
				this.PrizeImage.texture = MyTexture;
				this.LoadingGo.SetActive(false);
			});
		}
	}
    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            // Cancels the picture task registered against the picture object while the cell is
            // disabled.
            RemoteTextureManager.Instance.CancelTask(this.PrizeImage.gameObject);
        }
    }
}
