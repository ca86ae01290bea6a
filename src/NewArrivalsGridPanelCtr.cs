/*
 * Keeps one date group's grid lined up with its date title while the list scrolls. UpdateList
 * stores the group's date, the spacer elements above and below the list and the title anchor, then
 * passes the date, anchor and title to DateCtr. Each LateUpdate compares the grid's height with
 * the anchor's. Depending on how many children the grid holds, it shifts 86 units between the
 * grid's top padding and the spacer on that side.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;

/*
- UpdateList(currentDate, topCube, bottomCube, anchorRT, m_DateTitleCtr) 
  - 刷新数据list
    - currentDate
      - 目前set字段
    - topCube
      - 当前item与top之间隔开的cube（LayoutElement）
    - bottomCube
      - 当前item与bottom之间隔开的cube（LayoutElement）
    - anchorRT
      - titleCtr的RT
    - m_DateTitleCtr
      - titleCtr，传入titleCtr方便临近item获取到自己的中心点位置
*/  

[Hotfix(HotfixFlag.Stateless)]
public class NewArrivalsGridPanelCtr : MonoBehaviour
{
    [SerializeField]
    private DateCtr m_dateCtr;                 // 控制时间内容显示

    private RectTransform m_RectTransform;
    private GridLayoutGroup m_GridLayoutGroup;

    public string currentDate { get; set; }                          // 当前set字段
    private LayoutElement m_topCube;                    // 当前滚动列表顶部的cube节点（空白节点，方便控制当前item顶部空白）
    private LayoutElement m_bottomCube;                 // 当前滚动列表底部的cube节点（空白节点，方便控制当前item底部空白）
    private RectTransform m_anchorRT;                   // 当前dateCtr对应的主节点
    public float ContentHeight { get; set; }                         // content的高度
    /// <summary>
    /// Paired flags record which padding state each side was last in, so each spacer changes by 86
    /// only once per switch.
    /// </summary>
    private bool isTopAdd = false;                      
    private bool isTopSub = false;                      
    private bool isBottomAdd = false;                   
    private bool isBottomSub = false;                   

    void Awake()
    {
        m_RectTransform = gameObject.GetComponent<RectTransform>();
        m_GridLayoutGroup = gameObject.GetComponent<GridLayoutGroup>();
    }

    // 刷新列表
    public void UpdateList(string currentDate, LayoutElement topCube, LayoutElement bottomCube, RectTransform anchorRT, DateTitleCtr m_DateTitleCtr)
    {
        // UpdateList must run before the first LateUpdate, which reads the anchor and spacers
        // stored here.
        this.currentDate = currentDate;
        m_topCube = topCube;
        m_bottomCube = bottomCube;
        m_anchorRT = anchorRT;
        m_dateCtr.SetDateInfo(currentDate, anchorRT, m_DateTitleCtr);
    }

    // lateUpdate方便前一个更新执行，之后执行自己这一条
    void LateUpdate()
    {
        // 如果上边线超越'锚链接'
        if (m_RectTransform.position.y > m_anchorRT.position.y)
        {
            // With more than one child, the grid gets 86 top padding, and the top spacer shrinks
            // by 86 if this side was last unpadded. Trace: the grid is padded with isTopSub set,
            // then only one child remains. The padding drops to 0, the spacer grows by 86 and
            // isTopSub clears, so later frames in the same state change nothing.
            if (m_RectTransform.childCount > 1)
            {
                isTopSub = true;
                // 网格顶部留出86
                m_GridLayoutGroup.padding.top = 86;
                if (isTopAdd)
                {
                    // 顶部方块减少86
                    isTopAdd = false;
                    m_topCube.preferredHeight -= 86;
                }
            }
            else
            {
                isTopAdd = true;
                // 横向网格复位
                m_GridLayoutGroup.padding.top = 0;
                if (isTopSub)
                {
                    // 顶部方块添加86
                    isTopSub = false;
                    m_topCube.preferredHeight += 86;
                }
            }
        }
        else
        {
            // Same switching as above, but when the grid is at or below the anchor it adjusts the
            // bottom spacer.
            if (m_RectTransform.childCount > 1)
            {
                isBottomSub = true;
                // 网格顶部留出86
                m_GridLayoutGroup.padding.top = 86;
                if (isBottomAdd)
                {
                    // 底部方块减少86
                    isBottomAdd = false;
                    m_bottomCube.preferredHeight -= 86;
                }
            }
            else
            {
                isBottomAdd = true;
                // 横向网格复位
                m_GridLayoutGroup.padding.top = 0;
                if (isBottomSub)
                {
                    // 底部方块添加86
                    isBottomSub = false;
                    m_bottomCube.preferredHeight += 86;
                }
            }
        }
    }
}
