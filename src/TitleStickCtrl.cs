/*
 * Coordinates an outer and an inner ScrollRect under one drag. Every drag event is forwarded to
 * the outer ScrollRect, and during the drag one of the two is enabled based on the outer content
 * position, the inner content position and the drag direction. While the outer content sits below
 * OutRtLimit the outer scrolls and the inner content is pinned at InRtLimit; both are re-enabled
 * when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class TitleStickCtrl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public float OutRtLimit;
    public float InRtLimit;
    public ScrollRect OutsideSr;
    public ScrollRect InsideSr;
    public RectTransform OutsideContentRt;
    public RectTransform InsideContentRt;

    public void OnBeginDrag(PointerEventData eventData)
    {
        OutsideSr.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        OutsideSr.OnDrag(eventData);

        // Vector2.Angle is unsigned, from 0 to 180, so under 90 means the drag moves upward.
        float angle = Vector2.Angle(eventData.delta, Vector2.up);

        // Until the outer content reaches its limit the outer takes the drag, and the inner
        // content is held at its resting height.
        if (OutsideContentRt.localPosition.y < OutRtLimit)
        {
            OutsideSr.enabled = true;
            InsideSr.enabled = false;

            InsideContentRt.localPosition = new Vector3(InsideContentRt.localPosition.x, InRtLimit,
                InsideContentRt.localPosition.z);
        }
        else
        {
            // Inner content already past its rest keeps the drag in the inner list so it can
            // scroll back.
            if (InsideContentRt.localPosition.y > InRtLimit)
            {
                OutsideSr.enabled = false;
                InsideSr.enabled = true;
            }
            else if (angle > -90 && angle < 90)
            {
                OutsideSr.enabled = false;
                InsideSr.enabled = true;
            }
            else
            {
                OutsideSr.enabled = true;
                InsideSr.enabled = false;

                InsideContentRt.localPosition = new Vector3(InsideContentRt.localPosition.x, InRtLimit,
                    InsideContentRt.localPosition.z);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OutsideSr.OnEndDrag(eventData);

        // Enabling both again leaves the next gesture to start from a neutral state.
        OutsideSr.enabled = true;
        InsideSr.enabled = true;
    }
}
