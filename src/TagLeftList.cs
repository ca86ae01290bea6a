/*
 * Keeps a group of sub-category buttons in single selection and passes the chosen button's start
 * id to the right list. Start gives each button its back reference, and every enable resets the
 * panel.
 */
#pragma warning disable 109
using UnityEngine;
using XLua;

///左侧总类Tag下的下一层Tag按钮
[Hotfix]
public class TagLeftList : MonoBehaviour
{
	
	public TagLeftButton[] m_ButtonList;//左侧下一层Tag的Buttion数组
	public TagRightList m_RightList;
	public UnityEngine.UI.ScrollRect m_Scroll;
	
	private void Start()
	{
		for(int i=0;i<m_ButtonList.Length;++i)
		{
			m_ButtonList[i].m_Leftlist=this;//将左侧Tag按钮的Buttion的列表设置为自身
		}
	}
	
	private void OnEnable()
	{
		// On each enable the panel hides the item list, clears every mark and scrolls to the top,
		// since a normalized position of 1 is the top edge.
		m_RightList.gameObject.SetActive(false);
		for(int i=0;i<m_ButtonList.Length;++i)
		{
			m_ButtonList[i].m_IsSelected=false;
		}
		m_Scroll.verticalNormalizedPosition=1.0f;
	}

	//选中某个总类Tag下某个下一层Tag按钮
	public void Select(TagLeftButton button)
	{
		m_RightList.gameObject.SetActive(true);
		//赋值下一层Tag的物品列表
		m_RightList.UpdateList(button.m_StartID);
		// Only the button that was just chosen ends up marked.
		for(int i=0;i<m_ButtonList.Length;++i)
		{
			m_ButtonList[i].m_IsSelected=m_ButtonList[i]==button;
		}
	}
}
