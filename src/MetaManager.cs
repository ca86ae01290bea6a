/*
 * Loads every game meta table from its text file, once per run unless a reload is asked for. A
 * single lazily created instance holds the loaded flag, and GameGlobal.Awake makes the first call.
 */
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MetaManager
{
    private static MetaManager s_instance;
    private bool m_inited = false;

    /// <summary>
    /// Created on first access and kept for the rest of the run.
    /// </summary>
    public static MetaManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new MetaManager();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Passing reload as true re-reads all 25 tables even after a load. The flag is set only after
    /// the last Reload returns, so if one of them throws, the next call starts again from the first
    /// table.
    /// </summary>
    public void Init(bool reload = false)
    {
        if (m_inited && reload == false) return;

        FaqContentMeta.Reload("Meta/FaqContent.txt");
        FaqTypeMeta.Reload("Meta/FaqType.txt");
        FurnitureBrandMeta.Reload("Meta/FurnitureBrand.txt");
        FurnitureClassMeta.Reload("Meta/FurnitureClass.txt");
        FurnitureMeta.Reload("Meta/Furniture.txt");
        FurnitureNameMeta.Reload("Meta/FurnitureName.txt");
        FurnitureTypeMeta.Reload("Meta/FurnitureType.txt");
        LevelPrizeMeta.Reload("Meta/LevelPrize.txt");
        MissionContentMeta.Reload("Meta/MissionContent.txt");
        MissionMeta.Reload("Meta/Mission.txt");
        MissionPrizeMeta.Reload("Meta/MissionPrize.txt");
        MissionSeriesMeta.Reload("Meta/MissionSeries.txt");
        MissionTargetMeta.Reload("Meta/MissionTarget.txt");
        MissionTypeMeta.Reload("Meta/MissionType.txt");
        MissionIndexMeta.Reload("Meta/MissionIndex.txt");
        NoticeFirstRechargeMeta.Reload("Meta/NoticeFirstRecharge.txt");
        NoticeSignMeta.Reload("Meta/NoticeSign.txt");
        NoticeSignDoubleMeta.Reload("Meta/NoticeSignDouble.txt");
        ShopConvertMeta.Reload("Meta/ShopConvert.txt");
        ShopRechargeMeta.Reload("Meta/ShopRecharge.txt");
        TextContentMeta.Reload("Meta/TextContent.txt");
        TypeIconMeta.Reload("Meta/TypeIcon.txt");
        UtilsConfigMeta.Reload("Meta/UtilsConfig.txt");
        VotePrizeMeta.Reload("Meta/VotePrize.txt");
        FurnitureGuide.Reload("Meta/FurnitureGuide.txt");

        m_inited = true;
    }
}
