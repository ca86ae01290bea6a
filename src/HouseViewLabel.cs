/*
 * Positions a slot label and switches its sprite animation frames. Init copies the index and
 * origin from a template, and the label then follows the slot's on-screen movement from that
 * origin.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class HouseViewLabel : MonoBehaviour
{
    public int m_index;
    private UGUISpriteAnimation uguiSpriteAnimation;

    private Vector2 m_originPosition;

    public void Init(HouseViewLabel source)
    {
        m_index = source.m_index;
        m_originPosition = (source.transform as RectTransform).anchoredPosition;
        resetBasePosition();
    }

    public void UpdateImage(bool selected)
    {
        if (uguiSpriteAnimation == null)
        {
            // The animation component is fetched lazily on first use and then kept.
            uguiSpriteAnimation = GetComponent<UGUISpriteAnimation>();
        }
        
        if (TypeIconMeta.IsSlotOptional(m_index))
        {
            // Only TypeIconMeta.IsSlotOptional decides which frame set plays.
            uguiSpriteAnimation.SwitchSpriteFrames(true);
        }
        else
        {
            uguiSpriteAnimation.SwitchSpriteFrames(false);
        }
    }
    
    public void adjustBasePosition(Vector3 slotPosition, Vector3 newPosition, Camera cam)
    {
        // Unlike the bubble, this offset is not halved: a shift of 0.1 on a 1024-wide texture
        // moves the label 102.4 units.
        var adjust = cam.WorldToViewportPoint(newPosition) - cam.WorldToViewportPoint(slotPosition);

        (transform as RectTransform).anchoredPosition = m_originPosition + new Vector2(
            adjust.x * cam.targetTexture.width,
            adjust.y * cam.targetTexture.height
        );
    }
    
    public void resetBasePosition()
    {
        (transform as RectTransform).anchoredPosition = m_originPosition;
    }
}
