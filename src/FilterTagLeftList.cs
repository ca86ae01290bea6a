/*
 * Drives the left column of category buttons. Each time the column is enabled it hides the right
 * list, clears every selection and scrolls to the top. Select shows the right list filled for the
 * chosen button's start id and marks only that button as selected.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class FilterTagLeftList : MonoBehaviour
{
    public FilterTagLeftButton[] m_ButtonList;
    public FilterTagRightList m_RightList;
    public ScrollRect m_Scroll;

    private void Start()
    {
        for (int i = 0; i < m_ButtonList.Length; i++)
        {
            // Links each button back to this list so its clicks can reach Select.
            m_ButtonList[i].m_Leftlist = this;
        }
    }

    private void OnEnable()
    {
        m_RightList.gameObject.SetActive(false);
        for (int i = 0; i < m_ButtonList.Length; i++)
        {
            m_ButtonList[i].m_IsSelected = false;
        }
        // A vertical position of 1 is the top of the scroll view.
        m_Scroll.verticalNormalizedPosition = 1f;
    }

    public void Select(FilterTagLeftButton button)
    {
        m_RightList.gameObject.SetActive(true);
        m_RightList.UpdateFilterList(button.m_StartID);
        for (int i = 0; i < m_ButtonList.Length; i++)
        {
            // Reference comparison, so exactly the button passed in ends up selected and all
            // others are cleared.
            m_ButtonList[i].m_IsSelected = m_ButtonList[i] == button;
        }
    }
}
