/*
 * Fills a mission-history cell's four text labels from a MissionMeta through protected BaseInit,
 * looking up content tables, and on pointer press sets isMove to false on the
 * MissionHistoryLabelCtrl found above it in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XLua;


[Hotfix(HotfixFlag.Stateless)]
public class MissionHistoryCellBase : MonoBehaviour,IPointerDownHandler
{
    [SerializeField]
    protected Text Name;
    [SerializeField]
    protected Text Info;
    [SerializeField]
    protected Text RoomType;                  //场景
    [SerializeField]
    protected Text Site;                  //地点
    private MissionHistoryLabelCtrl m_MissionHistoryLabelCtrl;
    private void Awake()
    {
        // Looked up once, among this object and its parents; if none has the controller, the field
        // stays null and pointer presses change nothing.
        m_MissionHistoryLabelCtrl = GetComponentInParent<MissionHistoryLabelCtrl>();
    }
    protected void BaseInit(MissionMeta Mission)
    {
        Name.text = MissionContentMeta.Get(Mission.MissionNameId).TextContent;
        Info.text = MissionContentMeta.Get(Mission.MissionBriefId).TextContent;
        // GetText gives an empty string when the id has no row.
        RoomType.text = TextContentMeta.GetText(Mission.SceneTypeId);
        Site.text = TextContentMeta.GetText(Mission.MissionLocationId);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_MissionHistoryLabelCtrl != null)
        {
            m_MissionHistoryLabelCtrl.isMove = false;
        }
    }
}
