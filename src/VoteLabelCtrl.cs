/*
 * Starts the loop view's fast scroll when the label gets a double click; single clicks and higher
 * click counts do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;

[Hotfix]
public class VoteLabelCtrl : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private VoteLoopCtrl MyUILoop;


    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 2)
        {
            MyUILoop.SpeedinessStart();
        }
    }
}
