/*
 * Swaps a button's normal icon for its selected icon while the pointer is held down, and swaps
 * back on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;


[Hotfix]
public class TypeButtonCtr : MonoBehaviour , IPointerDownHandler, IPointerUpHandler {

    [SerializeField] private GameObject m_Icon;
    [SerializeField] private GameObject m_SelectIcon;

    public void OnPointerDown(PointerEventData eventData)
    {
        m_Icon.SetActive(false);
        m_SelectIcon.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_Icon.SetActive(true);
        m_SelectIcon.SetActive(false);
    }
}
