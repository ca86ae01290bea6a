/*
 * Keeps the row of selected filter chips and turns it into the filtered furniture list. Chips are
 * pooled, with m_Grid0 both slot 0 and the template for clones, and active chips always sit in a
 * gap-free prefix of m_tagList that later scans stop at. Add and remove calls from the right-hand
 * buttons edit that prefix, then ask m_view to rebuild its list and mark each chip after slot 0
 * with the empty-result state. GetFurnitureMeta reads the active chip ids, sorts them into groups
 * by hundreds range, and returns the furniture that passes every group that has a selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;
using UnityEngine.EventSystems;
using DG.Tweening;

[Hotfix(HotfixFlag.Stateless)]
public class FilterTagList : MonoBehaviour, IPointerClickHandler
{
    public FilterTagGrid m_Grid0;
    public GameObject m_TagSelector;
    public ScrollRect m_TagScroll;
    public GameObject m_TagTouchTip;
    public GameObject m_TagClearButton;

    /// <summary>
    /// Must be assigned before any add, remove or partial clear, since those call
    /// UpdateFurnitureList and read filterFurnitureList through it.
    /// </summary>
    public FilterMgr m_view
    {
        get;
        set;
    }

    public FilterTagRightList m_FilterRightList;

    public List<FilterTagGrid> m_tagList = new List<FilterTagGrid>();

    private int[] m_type;

    private UnityEngine.UI.Image m_image;

    private enum TypeDict
    {
        COLOR = 0,
        MATERIAL = 1,
        PATTERN = 2,
        STYLE = 3,
    }

    /// <summary>
    /// Turns the template chip into slot 0, hidden until a tag is added. Clearing listeners first
    /// keeps one ClearButtonDown handler even if Awake runs on a reused object.
    /// </summary>
    private void Awake()
    {
        m_Grid0.m_FilterList = this;
        m_Grid0.m_FilterRightList = m_FilterRightList;
        m_Grid0.gameObject.SetActive(false);
        m_tagList.Add(m_Grid0);
        m_image = GetComponent<Image>();
        m_TagClearButton.GetComponent<Button>().onClick.RemoveAllListeners();
        m_TagClearButton.GetComponent<Button>().onClick.AddListener(ClearButtonDown);
    }

    /// <summary>
    /// Scans the prefix for the first inactive slot and returns early if the id is already shown
    /// before it, so duplicates are ignored. When every slot is active, the template is cloned
    /// under the same parent, with its scale reset to one.
    /// </summary>
    public void AddClassTag(int id)
    {
        FilterTagGrid noActiveGrid = null;
        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (!m_tagList[i].gameObject.activeSelf)
            {
                noActiveGrid = m_tagList[i];
                break;
            }
            else if (m_tagList[i].m_Id == id)
            {
                return;
            }
        }

        if (noActiveGrid == null)
        {
            noActiveGrid = Instantiate(m_Grid0);
            m_tagList.Add(noActiveGrid);
            noActiveGrid.m_FilterList = this;
            noActiveGrid.m_FilterRightList = m_FilterRightList;
            noActiveGrid.transform.SetParent(m_Grid0.transform.parent);
            noActiveGrid.transform.localScale = Vector3.one;
        }

        noActiveGrid.SetClassTag(id);
        noActiveGrid.gameObject.SetActive(true);

        // The clear button appears only when the new tag is not the FilterMgr's FirstId, and the
        // touch tip always shows in the opposite state.
        m_TagClearButton.SetActive(GetComponentInParent<FilterMgr>().FirstId != id);
        m_TagTouchTip.SetActive(!m_TagClearButton.activeSelf);

        m_view.UpdateFurnitureList();

        // The scroll jump waits one frame so the layout can first widen the content for the new
        // chip.
        StartCoroutine(JumpToScrollEnd());
        for (int i = 1; i < m_tagList.Count; i++)
        {
            m_tagList[i].SetNullImage(m_view.filterFurnitureList.IsEmpty);
        }
    }

    /// <summary>
    /// Removing shifts each later active id one slot left and then hides the last active slot, with
    /// id 0, so the prefix stays unbroken. With A, B, C active, removing B gives slot 1 the id C
    /// and hides slot 2. An id not found changes no chip, but the tip, button and list are still
    /// refreshed.
    /// </summary>
    public void RemoveClassTag(int id)
    {
        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (m_tagList[i].m_Id == id)
            {
                for (int j = i; j < m_tagList.Count; j++)
                {
                    if (j + 1 < m_tagList.Count && m_tagList[j + 1].gameObject.activeSelf)
                    {
                        m_tagList[j].SetClassTag(m_tagList[j + 1].m_Id);
                    }
                    else
                    {
                        m_tagList[j].SetClassTag(0);
                        m_tagList[j].gameObject.SetActive(false);
                        break;
                    }
                }

                break;
            }
        }

        // The tip shows when only the slot-0 chip is left, or no second slot was ever made.
        m_TagTouchTip.SetActive(m_tagList.Count < 2 || !m_tagList[1].gameObject.activeSelf);
        m_TagClearButton.SetActive(!m_TagTouchTip.activeSelf);

        m_view.UpdateFurnitureList();
        for (int i = 1; i < m_tagList.Count; i++)
        {
            m_tagList[i].SetNullImage(m_view.filterFurnitureList.IsEmpty);
        }
    }

    public void RemoveTypeTag()
    {
    }

    /// <summary>
    /// Setting the position to 1 scrolls to the right end, where the newest chip sits.
    /// </summary>
    IEnumerator JumpToScrollEnd()
    {
        yield return null;
        m_TagScroll.horizontalNormalizedPosition = 1;
    }

    /// <summary>
    /// Does nothing to the chips unless slot 0 is active. A full clear hides every slot with id -1
    /// and does not refresh the furniture list. A partial clear keeps slot 0 and rebuilds the list.
    /// Both cases redraw the right list with its current start id, so the selection marks follow
    /// the chips.
    /// </summary>
    public void ClearClassTag(bool ClearAllTag = true)
    {
        if (m_tagList.Count > 0 && m_tagList[0].gameObject.activeSelf)
        {
            int i = 0;
            if (ClearAllTag)
                i = 0;
            else
                i = 1;
            for (; i < m_tagList.Count; i++)
            {
                m_tagList[i].SetClassTag(-1);
                m_tagList[i].gameObject.SetActive(false);
            }

            if (!ClearAllTag)
                m_view.UpdateFurnitureList();
        }

        m_FilterRightList.UpdateFilterList(m_FilterRightList.m_CurrentId);
        m_TagTouchTip.SetActive(true);
        m_TagClearButton.SetActive(false);
    }

    private void ClearButtonDown()
    {
        ClearClassTag(false);
        MusicManager.Instance.PlayClose();
    }


    /// <summary>
    /// Returns false at the first inactive slot, since no active chip can come after it.
    /// </summary>
    public bool IsClassTagSelected(int id)
    {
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
    /// Every active chip id goes into tagDict. Ids from 101 to 199 are brands, 201 to 299 colors,
    /// 301 to 399 materials, 401 to 499 patterns, 501 to 599 styles, and 601 to 699 types. Each
    /// bound is exclusive, so ids such as 200 join no group.
    /// </summary>
    public List<FurnitureMeta> GetFurnitureMeta()
    {
        Dictionary<int, bool> tagDict = new Dictionary<int, bool>();
        Dictionary<int, bool> brandDict = new Dictionary<int, bool>();
        Dictionary<int, bool> typeDict = new Dictionary<int, bool>();
        Dictionary<int, bool> colorDict = new Dictionary<int, bool>();
        Dictionary<int, bool> materialDict = new Dictionary<int, bool>();
        Dictionary<int, bool> patternDict = new Dictionary<int, bool>();
        Dictionary<int, bool> styleDict = new Dictionary<int, bool>();

        bool isBrand = false;
        bool isType = false;
        bool isColor = false;
        bool isMaterial = false;
        bool isPattern = false;
        bool isStyle = false;

        for (int i = 0; i < m_tagList.Count; i++)
        {
            if (!m_tagList[i].gameObject.activeSelf)
                break;

            int id = m_tagList[i].m_Id;

            tagDict[id] = true;

            if (id > 100 && id < 200)
            {
                isBrand = true;
                brandDict[id] = true;
            }
            else if (id > 200 && id < 300)
            {
                isColor = true;
                colorDict[id] = true;
            }
            else if (id > 300 && id < 400)
            {
                isMaterial = true;
                materialDict[id] = true;
            }
            else if (id > 400 && id < 500)
            {
                isPattern = true;
                patternDict[id] = true;
            }
            else if (id > 500 && id < 600)
            {
                isStyle = true;
                styleDict[id] = true;
            }
            else if (id > 600 && id < 700)
            {
                isType = true;
                typeDict[id] = true;
            }
        }

        // Every selected tag of the group must appear in the item's id array. With colors 201 and
        // 203 selected, an item with [201, 203, 205] passes and one with [201] fails. An empty
        // group passes everything.
        Func<Dictionary<int, bool>, int[], bool> checkTagType = (typeDic, id) =>
        {
            if (typeDic.Count == 0)
            {
                return true;
            }
            int SelectCount = 0;
            foreach (var item in typeDic)
            {
                if (item.Value)
                {
                    for (int i = 0; i < id.Length; i++)
                    {
                        if (item.Key == id[i])
                        {
                            SelectCount++;
                            break;
                        }
                    }
                    
                }
            }
            if (SelectCount == typeDic.Count)
            {
                return true;
            }
            return false;
        };
        // Used for brand and for type. It passes only when exactly one tag of the group is
        // selected and the item's single id is among the chip ids.
        Func<Dictionary<int, bool>, int, bool> checkTagBrand = (brandDic, id) =>
         {
             if (brandDic.Count == 0)
             {
                 return true;
             }

             int count = 0;
             foreach (var item in brandDic)
             {
                 if (item.Value)
                 {
                     count += 1;
                 }
             }

             if (count == 1 && tagDict.ContainsKey(id))
             {
                 return true;
             }

             return false;
         };
        // Maps the enum to its group dictionary. Any other value gives false.
        Func<int[], TypeDict, bool> checkTagGroup = (id, type) =>
        {
            bool isOK = false;
            switch (type)
            {
                case TypeDict.COLOR:
                    isOK = checkTagType(colorDict, id);
                    break;
                    case TypeDict.MATERIAL:
                    isOK = checkTagType(materialDict, id);
                    break;
                    case TypeDict.PATTERN:
                    isOK = checkTagType(patternDict, id);
                    break;
                    case TypeDict.STYLE:
                    isOK = checkTagType(styleDict, id);
                    break;
                default:
                    break;
            }

            return isOK;
        };

        List<FurnitureMeta> list = new List<FurnitureMeta>();
        // The date gate runs first, so items whose activation date is still ahead never reach the
        // tag checks.
        List<FurnitureMeta> metalist = FurnitureMeta.GetAll().Where((FurnitureMeta Current) =>
        {
            return isShowDate(Current);
        }).ToList();

        foreach (FurnitureMeta current in metalist)
        {
            if (current.IsActivate != 1)
            {
                continue;
            }

            // Each group is tested only if it has a selection, so an item is kept when it passes
            // every group that has one.
            if (!isBrand || (checkTagBrand(brandDict, current.FurnitureBrandId)))
            {
                if (!isType || (checkTagBrand(typeDict, current.FurnitureTypeId)))
                {
                    if (!isColor || checkTagGroup(current.FurnitureColorId, TypeDict.COLOR))
                    {
                        if (!isMaterial || checkTagGroup(current.FurnitureMaterialId, TypeDict.MATERIAL))
                        {
                            if (!isPattern || checkTagGroup(current.FurniturePatternId, TypeDict.PATTERN))
                            {
                                if (!isStyle || checkTagGroup(current.FurnitureStyleId, TypeDict.STYLE))
                                {
                                    list.Add(current);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Drops priced items (IsPrice == 1), then sorts by the negated Date number so newer
        // activation dates come first, then by OrderBy ascending.
        list = list.Where((FurnitureMeta Current) => { return Current.IsActivate == 1 && Current.IsPrice != 1; }).OrderBy((FurnitureMeta Current) => { return -Date(Current); }).ThenBy((FurnitureMeta Current) => { return Current.OrderBy; }).ToList();

        return list;
    }

    /// <summary>
    /// ActivateDate is split on '-' into year, month and day, read as midnight UTC. The item shows
    /// once the server time is at or past that moment.
    /// </summary>
    private bool isShowDate(FurnitureMeta meta)
    {
        DateTime now = NetworkClient.Instance.SystemTime;

        var arr = meta.ActivateDate.Split('-');

        DateTime activateDate = new DateTime(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), 0, 0, 0, DateTimeKind.Utc);
        TimeSpan elapsed = now.Subtract(activateDate);
        if (elapsed.TotalDays >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// yyyymmdd as a number, whether month and day are written with one digit or two.
    /// </summary>
    private int Date(FurnitureMeta meta)
    {
        var arr = meta.ActivateDate.Split('-');
        return int.Parse(arr[0]) * 10000 + int.Parse(arr[1]) * 100 + int.Parse(arr[2]);
    }

    /// <summary>
    /// Tapping the row shows the tag selector when it is hidden and hides it when it is shown.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_TagSelector.activeSelf)
        {
            ShowTagSelector(false);
        }
        else
        {
            ShowTagSelector(true);
        }
    }

    public void ShowTagSelector(bool show)
    {
        m_TagSelector.SetActive(show);
    }
}
