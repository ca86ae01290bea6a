/*
 * Drives a vertical ScrollRect whose content holds a shop list, a split and an owned list. Each
 * frame it picks which marker to show from the scroll position, shows a placeholder when no owned
 * child is active, and may raise guide popup 9. SelectPage jumps to the top for page 0, otherwise
 * to the owned section. Start caches the ScrollRect, so it must run before Update or SelectPage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FurnitureScroll : MonoBehaviour {
	public GameObject m_MarkOwned;
	public GameObject m_MarkShop;
	public GameObject m_Nofurniture;
	public RectTransform m_OwnedList;
	public RectTransform m_ShopList;
	public RectTransform m_Split;
	ScrollRect m_scroll;
	float m_NofurnitureHeight;

	void Start() {
		m_scroll = GetComponent<ScrollRect>();
		m_NofurnitureHeight = m_Nofurniture.GetComponent<RectTransform>().rect.height;
	}
	
	void Update() {
		var h = (m_scroll.transform as RectTransform).rect.height;
		var c = m_scroll.content.rect.height;
		// With h=400, c=1000, placeholder 100 and position 1, t = 600 + 300 = 900; pastShop holds
		// when this exceeds the shop list's height.
		var t = m_scroll.verticalNormalizedPosition * (c - h) + h * (1- m_NofurnitureHeight/h);
		var pastShop = t > m_ShopList.rect.height;

		m_MarkOwned.SetActive(pastShop);
		m_MarkShop.SetActive(!pastShop);

		m_Nofurniture.SetActive(isNoOwnedGrid());

		if (isNoOwnedGrid() && !NoviceBootMgr.Instance.isDoingGuide && PlayerPrefs.GetFloat("step3") >= 2)
		{
			NoviceBootMgr.Instance.ShowPopup(9);
		}
	}
	
	public void SelectPage(int page) {
		MusicManager.Instance.PlayPress();
		
		if (page == 0) {
			m_scroll.verticalNormalizedPosition = 1;
			return;
		}
		
		var h = (m_scroll.transform as RectTransform).rect.height;
		var c = m_scroll.content.rect.height;
		// With h=400, c=1000, shop 800 and split 50, t = 450/600 = 0.75, clamped into 0..1.
		var t = (m_ShopList.rect.height - h + m_Split.rect.height)/(c - h);
		
		m_scroll.verticalNormalizedPosition = Mathf.Clamp01(t);
	}

	bool isNoOwnedGrid() {
		for (int i = 0; i < m_OwnedList.childCount; i++) {
			if (m_OwnedList.GetChild(i).gameObject.activeSelf)
				return false;
		}
		return true;
	}
}
