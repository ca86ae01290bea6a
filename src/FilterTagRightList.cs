/*
 * Fills the right-hand list with buttons for one block of class ids, adding every type tag when
 * the block is the 600s, and reusing a pool that starts from m_Button0. Each button's mark is
 * taken from the chip row, so the list must be redrawn after the chips change, as ClearClassTag
 * does. Buttons left over are hidden, and the scroll returns to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FilterTagRightList : MonoBehaviour
{

    public FilterTagRightButton m_Button0;
    public ScrollRect m_Scroll;

    public FilterTagList m_FilterTagList;
    private int m_currentId;

    public int m_CurrentId
    {
        get
        {
            return m_currentId;
        }
        private set
        {
            m_currentId = value;
        }
    }

    /// <summary>
    /// Pooled buttons, never removed. Only the first index entries stay active after an update.
    /// </summary>
    private List<FilterTagRightButton> m_buttonList = new List<FilterTagRightButton>();

    void Start()
    {
        m_buttonList.Add(m_Button0);
        m_Button0.gameObject.SetActive(false);
    }

    public void UpdateFilterList(int startId)
    {
        m_CurrentId = startId;

        List<FurnitureClassMeta> metaList = new List<FurnitureClassMeta>();

        // Probes 99 ids in a row from startId, so a startId of 600 probes 600 to 698, and ids with
        // no meta are skipped.
        for(int i = 0; i < 99; ++i)
        {
            FurnitureClassMeta meta = FurnitureClassMeta.Get(startId + i);
            if(meta != null)
            {
                metaList.Add(meta);
            }
        }

        metaList = metaList.OrderBy((FurnitureClassMeta Current) => { return Current.OrderBy; }).ToList();

        int index = 0;
        for (; index < metaList.Count; index++)
        {
            if (index >= m_buttonList.Count)
            {
                FilterTagRightButton newButton = Instantiate(m_Button0);
                newButton.transform.SetParent(m_Button0.transform.parent);
                newButton.transform.localScale = Vector3.one;
                m_buttonList.Add(newButton);
            }
            m_buttonList[index].gameObject.SetActive(true);
            m_buttonList[index].SetClassTag(metaList[index].FurnitureClassId);
            m_buttonList[index].m_IsSelected = m_FilterTagList.IsClassTagSelected(metaList[index].FurnitureClassId);
        }

        // In the 600 block, type tags fill the buttons after the class buttons, every type from
        // the first.
        if (startId / 100 == 6)
        {
            List<FurnitureTypeMeta> typeList = FurnitureTypeMeta.GetAll().OrderBy((FurnitureTypeMeta Current) => { return Current.OrderBy; }).ToList();

            for (int t = 0; t < typeList.Count; t++, index++)
            {
                if (index >= m_buttonList.Count)
                {
                    FilterTagRightButton newButton = Instantiate(m_Button0);
                    newButton.transform.SetParent(m_Button0.transform.parent);
                    newButton.transform.localScale = Vector3.one;
                    m_buttonList.Add(newButton);
                }
                m_buttonList[index].gameObject.SetActive(true);
                m_buttonList[index].SetTypeTag(typeList[t].FurnitureTypeId);
                m_buttonList[index].m_IsSelected = m_FilterTagList.IsClassTagSelected(typeList[t].FurnitureTypeId);
            }
        }

        // index now counts every button used, so the rest of the pool is hidden.
        for (int i = index; i < m_buttonList.Count; i++)
        {
            m_buttonList[i].gameObject.SetActive(false);
        }

        m_Scroll.StopMovement();
        // A vertical normalized position of 1 is the top of the content.
        m_Scroll.verticalNormalizedPosition = 1;
    }
}
