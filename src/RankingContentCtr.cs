/*
 * Passes each drag to the outer scroll view and, once per gesture, chooses which of two nested
 * scroll views stays enabled from the direction of the first drag movement. Ending the drag
 * re-enables both views and clears the choice for the next gesture.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class RankingContentCtr : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ScrollRect OutsideSr;

    public ScrollRect InsideSr;

    public bool haveDirection = false;

    public void OnBeginDrag(PointerEventData eventData)
    {
        OutsideSr.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        OutsideSr.OnDrag(eventData);

        if(haveDirection)
        {
            return;
        }

        float angle = Vector2.Angle(eventData.delta, Vector2.up);
        // An angle between 45 and 135 degrees from up means a mostly sideways move, which leaves
        // only the inner view enabled.
        if (Mathf.Abs(angle) > 45 && Mathf.Abs(angle) < 135)
        {
            OutsideSr.enabled = false;
            InsideSr.enabled = true;
        }
        else
        {
            OutsideSr.enabled = true;
            InsideSr.enabled = false;
        }

        haveDirection = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OutsideSr.OnEndDrag(eventData);
        OutsideSr.enabled = true;
        InsideSr.enabled = true;

        haveDirection = false;
    }
}
