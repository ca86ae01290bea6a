/*
 * On click, moves ContentRt in world space by the vertical gap between AnchorRt and TopRt over
 * half a second, bringing the anchor level with TopRt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ClickToTopPlus : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private RectTransform ContentRt;
    [SerializeField]
    private RectTransform AnchorRt;
    [SerializeField]
    private RectTransform TopRt;

    public void OnPointerClick(PointerEventData eventData)
    {
        float offset = AnchorRt.position.y - TopRt.position.y;

        ContentRt.DOMoveY(ContentRt.position.y + offset, 0.5f);
    }
}
