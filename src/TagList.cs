/*
 * Manages a row of tags above a furniture list and filters furniture by those tags. A template tag
 * shows the first furniture type. Class tags picked in the right-hand list are cloned from that
 * template into m_tagList. Active class tags are kept packed from index 0, with hidden ones after
 * them, so every scan of m_tagList stops at the first hidden entry. Adding, removing or clearing a
 * tag asks the house view to refresh its furniture lists. GetFurnitureMeta then builds an owned or
 * shop list from the type ids set by SetTypes and the active tags, grouped by id range.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class TagList : MonoBehaviour, IPointerClickHandler
{

    /// <summary>
    /// 这个Prefab是第一个，其他的都是复制的
    /// </summary>
    public TagGrid m_Grid0;

    public GameObject m_TagSelector;

    public ScrollRect m_TagScroll;


    public GameObject m_TagTouchTip;
    public GameObject m_TagClearButton;

    public GameObject m_TagSelectorClose;
    public GameObject m_TargetButton;
    private HouseView m_houseView;
    public HouseView m_view
    {
        get
        {
            return this.m_houseView;
        }
        set
        {
            this.m_houseView = value;
        }
    }

    /// <summary>
    /// Null until SetTypes runs. OnPointerClick opens the selector only once this is non-null, and
    /// GetFurnitureMeta keeps only items whose type id appears in it, so a null here yields an
    /// empty result.
    /// </summary>
    private int[] m_type;


    /// <summary>
    /// TagList自管理的子Tag对象
    /// </summary>
    private List<TagGrid> m_tagList = new List<TagGrid>();

    public TagRightList m_TagRightList;

    private Image m_image;

    /// <summary>
    /// Wires the template to this list and the right list before hiding it, so that every clone
    /// made by Instantiate in AddClassTag inherits the same links.
    /// </summary>
    private void Awake()
    {
        m_Grid0.m_List = this;
        m_Grid0.m_RightList = m_TagRightList;

        m_Grid0.gameObject.SetActive(false);

        m_image = GetComponent<Image>();
    }

    /// <summary>
    /// Closes the selector and stores the types. A non-empty array shows the template with only
    /// type[0]; null or empty hides the template and every class tag.
    /// </summary>
    public void SetTypes(int[] type)
    {
        ShowTagSelector(false);

        m_type = type;

        if (type != null && type.Length > 0)
        {
            m_Grid0.SetTypeTag(type[0]);
            m_Grid0.gameObject.SetActive(true);

            for (int i = 0; i < m_tagList.Count; i++)
            {
                // Hidden class tags never come back here: both RemoveClassTag (id 0) and
                // ClearClassTag (id -1) leave ids at or below zero.
                m_tagList[i].gameObject.SetActive(m_tagList[i].m_Id > 0);
            }
        }
        else
        {
            m_Grid0.gameObject.SetActive(false);

            for (int i = 0; i < m_tagList.Count; i++)
            {
                m_tagList[i].gameObject.SetActive(false);
            }
        }
        
    }

    public void RemoveTypeTag()
    {
        ShowTagSelector(false);
        m_view.SelectSlot(0);
    }
    
    //选择子Tag
    public void AddClassTag(int id)
    {
        //先找空的
        TagGrid target = null;
        // Because active tags are packed, a duplicate id is always met before the first hidden
        // slot. For example, with [A, B, hidden], adding B returns at index 1, while adding C
        // fills index 2.
        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (!m_tagList[i].gameObject.activeSelf)
            {
                target = m_tagList[i];
                break;
            }
            else if (m_tagList[i].m_Id == id)
            {
                return;
            }
        }
        //没空的就复制新的
        if(target == null)
        {
            // No hidden slot is left, so the template is cloned and the list grows by one.
            target = Object.Instantiate(m_Grid0);
            m_tagList.Add(target);
            target.m_List = this;
            target.m_RightList = m_TagRightList;
            target.transform.SetParent(m_Grid0.transform.parent);
            // SetParent keeps world position by default, which can change local scale. Resetting
            // it here keeps clones the same size as the template.
            target.transform.localScale = Vector3.one;
        }

        //激活TagGrid
        target.SetClassTag(id);
        target.gameObject.SetActive(true);

        // This must run before the loop below, which reads whether the view's owned and shop lists
        // came out empty after the refresh.
        m_view.UpdateFurnitureList();

        m_TagTouchTip.SetActive(false);
        m_TagClearButton.SetActive(true);
        // The jump waits a frame so the layout has placed the new tag before the scroll moves.
        StartCoroutine(JumpToScrollEnd());



        // Every tag gets the same flag, which is true only when both the owned and the shop list
        // are empty after the refresh.
        for (int i = 0; i < m_tagList.Count; i++)
        {
            m_tagList[i].SetNullImage(m_view.m_FurnitureListOwned.IsEmpty && m_view.m_FurnitureListShop.IsEmpty);
        }

    }

    private System.Collections.IEnumerator JumpToScrollEnd()
    {
        // Skipping one frame lets the content width include the new tag. A value of 1 is the
        // right-hand end of a horizontal ScrollRect.
        yield return null;
        m_TagScroll.horizontalNormalizedPosition = 1;
    }

    //撤销选择子Tag
    public void RemoveClassTag(int id)
    {

        //找到对应的，向后挤
        for (int i = 0; i < m_tagList.Count; i++)
        {
            // An id at or below zero marks the end of the packed tags, so the scan stops there.
            if (m_tagList[i].m_Id <= 0)
            {
                break;
            }
            if (m_tagList[i].m_Id == id)
            {
                // Each slot copies the next active slot's id, and the last active slot is emptied
                // and hidden. For example, removing A from [A, B, C] gives [B, C, hidden].
                for (int j = i; j < m_tagList.Count; j++)
                {
                    if (j + 1 < m_tagList.Count && m_tagList[j + 1].gameObject.activeSelf)
                    {
                        m_tagList[j].SetClassTag(m_tagList[j + 1].m_Id);
                    }
                    else
                    {
                        //先设为空，然后自己SetActive(false)让出位置
                        m_tagList[j].SetClassTag(0);
                        m_tagList[j].gameObject.SetActive(false);
                        break;
                    }

                }
                break;
            }
        }

        // The touch tip shows exactly when no class tag is left, because the first slot is active
        // whenever any tag is active.
        m_TagTouchTip.SetActive(!m_tagList[0].gameObject.activeSelf);
        m_TagClearButton.SetActive(!m_TagTouchTip.activeSelf);

        m_view.UpdateFurnitureList();


        for (int i = 0; i < m_tagList.Count; i++)
        {
            m_tagList[i].SetNullImage(m_view.m_FurnitureListOwned.IsEmpty && m_view.m_FurnitureListShop.IsEmpty);
        }



    }

    public void ClearClassTag()
    {
        // When the first slot is already hidden, no class tag is active, so the refresh is skipped
        // and only the tip and the clear button are reset.
        if (m_tagList.Count > 0 && m_tagList[0].gameObject.activeSelf)
        {
            for (int i = 0; i < m_tagList.Count; i++)
            {
                // This uses -1 rather than the 0 set by RemoveClassTag. Both values stop the scans
                // that test m_Id against zero.
                m_tagList[i].SetClassTag(-1);
                m_tagList[i].gameObject.SetActive(false);
            }
            m_view.UpdateFurnitureList();
            
            // Asks the right list to rebuild for the id it is already showing, after the class
            // tags have been cleared.
            m_TagRightList.UpdateList(m_TagRightList.m_CurrentId);
        }

        m_TagTouchTip.SetActive(true);
        m_TagClearButton.SetActive(false);
    }


    public void ClearClassTagBtnOnClick()
    {
        MusicManager.Instance.PlayClose();
        ClearClassTag();
    }

    public bool IsClassTagSelected(int id)
    {
        // The scan ends at the first hidden slot, so only the packed active tags are searched.
        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (!m_tagList[i].gameObject.activeSelf)
            {
                return false;
            }
            if (m_tagList[i].m_Id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gathers the active tag ids, sorts them into groups by id range, and then tests each
    /// candidate item against every group that has at least one tag.
    /// </summary>
    public List<FurnitureMeta> GetFurnitureMeta(bool owned, bool shop)
    {
        List<FurnitureMeta> results = new List<FurnitureMeta>();
        Dictionary<int, bool> tagDict = new Dictionary<int, bool>();
        Dictionary<int, bool> brandDict = new Dictionary<int, bool>();
        Dictionary<int, bool> colorDict = new Dictionary<int, bool>();
        Dictionary<int, bool> materialDict = new Dictionary<int, bool>();
        Dictionary<int, bool> patternDict = new Dictionary<int, bool>();
        Dictionary<int, bool> styleDict = new Dictionary<int, bool>();

        bool IsBrand = false;
        bool IsColor = false;
        bool IsMaterial = false;
        bool IsPattern = false;
        bool IsStyle = false;

        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (!m_tagList[i].gameObject.activeSelf)
            {
                break;
            }

            int id = m_tagList[i].m_Id;
            tagDict[id] = true;
            // The bounds are strict, so an id such as 200 goes only into tagDict and sets no group
            // flag.
            if (100 < id && id < 200)
            {
                IsBrand = true;
                brandDict[id] = true;
            }
            else if (200 < id && id < 300)
            {
                IsColor = true;
                colorDict[id] = true;
            }
            else if (300 < id && id < 400)
            {
                IsMaterial = true;
                materialDict[id] = true;
            }
            else if (400 < id && id < 500)
            {
                IsPattern = true;
                patternDict[id] = true;
            }
            else if (500 < id && id < 600)
            {
                IsStyle = true;
                styleDict[id] = true;
            }
        }

        // Passes only when the item's id array holds every selected id of the group. For example,
        // with colours 201 and 203 selected, [201, 202, 203] counts 2 of 2 and passes, while [201]
        // counts 1 and fails.
        System.Func<Dictionary<int, bool>, int[], bool> checkTagType = (Dictionary<int, bool> typeDic, int[] id) =>
        {
            if (typeDic.Count == 0)
            {
                return true;
            }
            else
            {
                int count = 0;
                foreach (var item in typeDic)
                {
                    if (item.Value)
                    {
                        for (int i = 0; i < id.Length; i++)
                        {
                            if (item.Key == id[i])
                            {
                                count++;
                                break;
                            }
                        }
                    }
                }

                if (count == typeDic.Count)
                    return true;
                else
                    return false;
            }
        };
        // Type 1 checks colour, 2 material, 3 pattern and 4 style. Any other type returns false.
        System.Func<int[], int, bool> checkTag = (int[] id, int type) =>
        {
            bool isViable = false;
            switch (type)
            {
                case 1: //颜色标签
                    isViable = checkTagType(colorDict, id);
                    break;
                case 2:
                    isViable = checkTagType(materialDict, id);
                    break;
                case 3:
                    isViable = checkTagType(patternDict, id);
                    break;
                case 4:
                    isViable = checkTagType(styleDict, id);
                    break;
                default:
                    break;
            }
            return isViable;
        };

        // Passes only when exactly one brand tag is selected and the item's brand id is among the
        // selected tags. With two brand tags selected, count is 2, so no item passes.
        System.Func<Dictionary<int, bool>, int, bool> checkBrandTag = (Dictionary<int, bool> brandDic, int id) =>
        {
            if (brandDic.Count == 0)
            {
                return true;
            }
            else
            {
                int count = 0;
                foreach (var item in brandDic)
                {
                    if (item.Value)
                    {
                        count++;
                    }
                }

                if (count == 1 && tagDict.ContainsKey(id))
                    return true;
                else
                    return false;
            }
        };

        IEnumerable<FurnitureMeta> itemList = null;
        if (owned && !shop)
        {
            // Until guide step 3 is finished, the owned list is limited to stock that has a
            // FurnitureGuide entry. Negating the purchase time sorts the newest purchases first,
            // with ties broken by the meta's OrderBy.
            if (!NoviceBootMgr.Instance.IsStepFinished(3))
            {
                itemList = PlayerData.Instance.GetStockAll()
                .Where(Current => isGuideFurniture(Current.itemId))
                .OrderBy(Current => -PurchaseDate(Current))
                .ThenBy(Current => FurnitureMeta.Get(Current.itemId).OrderBy)
                .Select(Current => FurnitureMeta.Get(Current.itemId));
            }
            else
            {
                itemList = PlayerData.Instance.GetStockAll()
                .OrderBy(Current => -PurchaseDate(Current))
                .ThenBy(Current => FurnitureMeta.Get(Current.itemId).OrderBy)
                .Select(Current => FurnitureMeta.Get(Current.itemId));
            }


        }
        else if (shop && !owned)
        {

            // Shop entries appear only after guide step 3. They must be activated, must not have
            // IsPrice set to 1, and their activation date must have been reached. Later activation
            // dates come first.
            if (NoviceBootMgr.Instance.IsStepFinished(3))
            {
                itemList = FurnitureMeta.GetAll()
                .Where(Current => Current.IsActivate == 1 && Current.IsPrice != 1 && isShowDate(Current))
                .OrderBy(Current => -Date(Current))
                .ThenBy(Current => Current.OrderBy);


            }
            else
            {
                // An empty sequence, so the shop list stays empty before step 3.
                itemList = new Dictionary<int, FurnitureMeta>().Values;
            }





        }

        // While a guide is running, the ownership check below is skipped and every item that
        // passes the tag filters is kept.
        if (!NoviceBootMgr.Instance.isDoingGuide)
            foreach (FurnitureMeta item in itemList)
            {
                if (owned || item.IsActivate == 1)
                {
                    if (m_type != null && System.Array.IndexOf(m_type, item.FurnitureTypeId) >= 0)
                    {
                        if (IsBrand && !checkBrandTag(brandDict, item.FurnitureBrandId))
                            continue;
                        if (IsColor && !checkTag(item.FurnitureColorId, 1))
                            continue;
                        if (IsMaterial && !checkTag(item.FurnitureMaterialId, 2))
                            continue;
                        if (IsPattern && !checkTag(item.FurniturePatternId, 3))
                            continue;
                        if (IsStyle && !checkTag(item.FurnitureStyleId, 4))
                            continue;


                        // With both lists requested, items are kept regardless of ownership.
                        // Otherwise an owned list keeps items with a count above 0, and a shop
                        // list keeps items the player has none of.
                        if ((owned && shop) || (PlayerData.Instance.GetInventory(item.FurnitureId).itemCount > 0) == owned)
                        {

                            results.Add(item);


                        }
                    }
                }
            }
        else
            foreach (FurnitureMeta item in itemList)
            {
                if (owned || item.IsActivate == 1)
                {
                    if (m_type != null && System.Array.IndexOf(m_type, item.FurnitureTypeId) >= 0)
                    {
                        if (IsBrand && !checkBrandTag(brandDict, item.FurnitureBrandId))
                            continue;
                        if (IsColor && !checkTag(item.FurnitureColorId, 1))
                            continue;
                        if (IsMaterial && !checkTag(item.FurnitureMaterialId, 2))
                            continue;
                        if (IsPattern && !checkTag(item.FurniturePatternId, 3))
                            continue;
                        if (IsStyle && !checkTag(item.FurnitureStyleId, 4))
                            continue;
                        results.Add(item);
                    }
                }
            }
        return results;
    }

    /// <summary>
    /// ActivateDate is read as year-month-day at UTC midnight. At exactly that moment the elapsed
    /// time is zero, so the item already counts as shown.
    /// </summary>
    private bool isShowDate(FurnitureMeta meta)
    {
        System.DateTime systemTime = NetworkClient.Instance.SystemTime;


        string[] dateParts = meta.ActivateDate.Split('-');
        System.DateTime activateDate = new System.DateTime(
            int.Parse(dateParts[0]),
            int.Parse(dateParts[1]),
            int.Parse(dateParts[2]),
            0, 0, 0,
            System.DateTimeKind.Utc);


        System.TimeSpan elapsed = systemTime.Subtract(activateDate);

        if (elapsed.TotalDays >= 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Gives a sortable number for the activation date. GetFurnitureMeta negates it so that later
    /// dates sort first.
    /// </summary>
    private int Date(FurnitureMeta meta)
    {
        string[] dateParts = meta.ActivateDate.Split('-');
        int year = int.Parse(dateParts[0]);
        int month = int.Parse(dateParts[1]);
        int day = int.Parse(dateParts[2]);
        // yyyymmdd as a number, so "2020-3-5" gives 20200305 as "2020-03-05" does.
        return year * 10000 + month * 100 + day;
    }

    private int PurchaseDate(StockBean stockBean)
    {
        // A null entry gives 0, which after negation sorts after any entry with a positive time.
        if (stockBean != null)
            return (int)stockBean.time;
        return 0;
    }

    private bool isOwned(int FurnitureId)
    {
        return true;
    }

    private bool isGuideFurniture(int FurnitureId)
    {
        FurnitureGuide meta = FurnitureGuide.Get(FurnitureId);
        if (meta != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MusicManager.Instance.PlayPress();
        if (m_TagSelector.activeSelf)
        {
            ShowTagSelector(false);
        }
        else
        {
            // Any non-null m_type, even an empty array from SetTypes, lets the selector open.
            if (m_type != null)
            {
                ShowTagSelector(true);
            }
        }
    }

    public void ShowTagSelector(bool show)
    {
        m_TagSelector.SetActive(show);

        if (show)
        {
            m_image.color = Color.white;
        }
        else
        {
            m_image.color = new Color(234f / 255f, 234f / 255f, 234f / 255f);
        }

        m_TagSelectorClose.SetActive(show);
        // The target button is toggled opposite to the selector only when the view has a target.
        // Otherwise it is left as it is.
        if (!m_view.isNoTarget())
            m_TargetButton.SetActive(!show);


    }
}
