/*
 * A sub-category button on the left panel. Clicking it plays a press sound and asks its owning
 * TagLeftList to select it, and a mark plus a light gray normal tint show when it is selected.
 */
#pragma warning disable 109
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;

///左侧总类Tag下的下一层Tag的Buttion
[Hotfix]
public class TagLeftButton : MonoBehaviour
{
	
	public int m_StartID;
	
	private TagLeftList m_leftlist;
	private Button m_button;
	public GameObject m_SelectMark;

	public TagLeftList m_Leftlist
	{
		get
		{
			return m_leftlist;
		}
		set
		{
			m_leftlist=value;
		}
	}
	
	
	public bool m_IsSelected
	{
		get
		{
			// The selection state is read back from the mark's active state, so no separate flag
			// is stored.
			return m_SelectMark.activeSelf;
		}
		set
		{
			m_SelectMark.SetActive(value);//选中标记
			// The setter fetches the Button itself if Awake has not cached it yet.
			if(m_button==null)
			{
				m_button=GetComponent<Button>();
			}
			var colors = m_button.colors;
			colors.normalColor = value ? (Color)new Color32(234, 234, 234, 255): Color.white;
			m_button.colors = colors;
		}
	}
	
	private void Awake()
	{
		m_button=GetComponent<Button>();
		m_button.onClick.AddListener(OnSelect);
	}
	
	public void OnSelect()
	{
		MusicManager.Instance.PlayPress();
		m_Leftlist.Select(this);
	}
}
