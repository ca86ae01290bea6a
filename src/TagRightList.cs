/*
 * Fills a scrolling column of class-tag buttons from FurnitureClassMeta entries whose ids follow a
 * start id. Start makes the hidden template button the first pooled entry. UpdateList then reuses
 * or clones pooled buttons for the found entries, marks each by asking m_TagList, hides the rest
 * and scrolls back to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using XLua;


[Hotfix(HotfixFlag.Stateless)]
public class TagRightList : MonoBehaviour
{
    public TagRightButton m_Button0;
    public ScrollRect m_Scroll;
    /// <summary>
    /// Button pool: index 0 is m_Button0, added in Start. Clones are appended as needed and are
    /// never destroyed.
    /// </summary>
    List<TagRightButton> m_buttonList = new List<TagRightButton>();
    public TagList m_TagList;

    public int m_CurrentId { get; private set; }
    // Use this for initialization
    void Start()
    {
        m_buttonList.Add(m_Button0);
        m_Button0.gameObject.SetActive(false);
    }

    public void UpdateList(int startId)
    {
        m_CurrentId = startId;
        List<FurnitureClassMeta> list = new List<FurnitureClassMeta>();
        // Probes 99 consecutive ids. With startId 200 it looks up 200 through 298 and skips ids
        // that have no entry.
        for (int i = 0; i < 99; i++)
        {
            FurnitureClassMeta tag = FurnitureClassMeta.Get(startId + i);
            if (tag != null)
            {
                list.Add(tag);
            }
        }
        list = list.OrderBy(Current => Current.OrderBy).ToList();
        for (int i = 0; i < list.Count; i++)
        {

            if (i >= m_buttonList.Count)
            {
                // Clones copy the template's hidden state, so the SetActive below is still needed.
                TagRightButton newButton = UnityEngine.Object.Instantiate(m_Button0);
                newButton.transform.SetParent(m_Button0.transform.parent);
                newButton.transform.localScale = Vector3.one;
                m_buttonList.Add(newButton);
            }
            m_buttonList[i].gameObject.SetActive(true);
            m_buttonList[i].SetClassTag(list[i].FurnitureClassId);
            m_buttonList[i].m_IsSelected = m_TagList.IsClassTagSelected(list[i].FurnitureClassId);
        }
        for (int i = list.Count; i < m_buttonList.Count; i++)
        {
            m_buttonList[i].gameObject.SetActive(false);
        }
        m_Scroll.StopMovement();
        m_Scroll.verticalNormalizedPosition = 1.0f;
    }
}
