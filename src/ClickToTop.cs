/*
 * Clicking this element tweens Content's local Y to TopLimit over half a second, snapping
 * positions to whole pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using XLua;

[Hotfix]
public class ClickToTop : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private RectTransform Content;

    [SerializeField]
    private float TopLimit = 1280;

    public void OnPointerClick(PointerEventData eventData)
    {
        Content.DOLocalMoveY(TopLimit, 0.5f, true);
    }
}
