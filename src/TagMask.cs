/*
 * Each frame, shows its own Image only while the scroll content is wider than the viewport, and
 * keeps that image's colour matched to the background image's colour.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class TagMask : MonoBehaviour
{

    public ScrollRect m_Scroll;

    public Image m_Background;
    private Image m_image;

    private void Start()
    {
        m_image = GetComponent<Image>();
    }

    private void Update()
    {
        float width = m_Scroll.content.rect.width;
        bool active = width > m_Scroll.viewport.rect.width;

        if (active != m_image.enabled)
        {
            m_image.enabled = active;
        }

        m_image.color = m_Background.color;
        
    }

}
