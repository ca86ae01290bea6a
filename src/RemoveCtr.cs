/*
 * Detects horizontal swipes on a read mail row. Drag movement is sampled once every offsetTime. A
 * left swipe slides BtnRT to x = -180, and a right swipe slides it back to 0. Left swipes and
 * unclear motion tell MailsMgr, so only one row stays slid open.
 */
using UnityEngine;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class RemoveCtr : MonoBehaviour {

    [SerializeField]
    private RectTransform BtnRT;
    [SerializeField]
    private float m_Speed = 0.5f;
    private Vector2 touchFirst = Vector2.zero;
    private Vector2 touchSecond = Vector2.zero;
    private enum slideVector
    { 
        nullVector,
        up,
        down,
        left,
        right
    }
    private slideVector currentVector;

    private float timer;
    public float offsetTime = 0.1f;
    public float SlidingDistance = 30f;
    private float Scale;

    private void Awake()
    {
        // Converts the rect size to screen pixels against a 1920-pixel-high reference. For
        // example, a 1080-high screen gives 0.5625.
        Scale = Screen.height / (1920f);
        if (BtnRT == null)
        {
            Debug.LogError("未指明Btn");  
            return;
        }
    }


    void OnGUI()
    {
        // Only read mails can be swiped, which matches RemoveMail deleting only read mails.
        if (gameObject.GetComponent<MailCtr>().isRead)
        {
            if (Event.current.type == EventType.MouseDown && isCurrentBtn(Input.mousePosition))
            {
                // The GUI mouse position has y growing downward. The hit test uses
                // Input.mousePosition instead.
                touchFirst = Event.current.mousePosition;
            }
            if (Event.current.type == EventType.MouseDrag && isCurrentBtn(Input.mousePosition))
            {
                touchSecond = Event.current.mousePosition;
                // Direction is judged once per offsetTime interval of drag events, not on every
                // event.
                timer += Time.deltaTime;
                if (timer > offsetTime)
                {
                    touchSecond = Event.current.mousePosition;
                    Vector2 offset = touchFirst - touchSecond;
                    float x = offset.x;
                    float y = offset.y;
                    // offset is the start point minus the current point, so moving left makes x
                    // positive. Example with SlidingDistance 30: a drag 50 left and 5 down gives
                    // (50, -5), and since -5 + 30 < 50 and -5 > -80 this is a left swipe. A drag
                    // 50 right gives (-50, 0), which meets the right-swipe test.
                    if (y + SlidingDistance < x && y > -x - SlidingDistance)
                    {
                        // Further left movement in the same press does not restart the tween.
                        if (currentVector == slideVector.left)
                        {
                            //当前为左滑状态，不再执行滑动方法
                            return;
                        }
                        //左滑
                        BtnRT.transform.DOLocalMoveX(-180, m_Speed);
                        currentVector = slideVector.left;
                        // Lets MailsMgr slide a different open row back.
                        gameObject.GetComponentInParent<MailsMgr>().ResetLastRemoveBtn(BtnRT, m_Speed);
                    }
                    else if (y > x + SlidingDistance && y < -x - SlidingDistance)
                    {
                        if (currentVector == slideVector.right)
                        {
                            return;
                        }
                        BtnRT.transform.DOLocalMoveX(0, m_Speed);
                        currentVector = slideVector.right;
                        //右滑

                    }
                    else
                    {
                        // Unclear or mostly vertical motion closes whichever button MailsMgr last
                        // recorded, including this row's own.
                        gameObject.GetComponentInParent<MailsMgr>().ResetLastRemoveBtn(null, m_Speed);
                    }
                    // The next interval is measured from the current point.
                    timer = 0;
                    touchFirst = touchSecond;
                }
            }
            if (Event.current.type == EventType.MouseUp)
            {
                // Releasing clears the direction, so the next press can slide again.
                currentVector = slideVector.nullVector;
                  
            }
        }
    }
    /// <summary>
    /// Tests the point against a box of the scaled rect size centred on the row's position.
    /// </summary>
    private bool isCurrentBtn(Vector3 TouchPoint)
    {
        float w = (this.gameObject.GetComponent<RectTransform>().rect.width)*Scale;
        float h = (this.gameObject.GetComponent<RectTransform>().rect.height)*Scale;
        if (TouchPoint.x > this.transform.position.x - w / 2 && TouchPoint.x < this.transform.position.x + w / 2 && TouchPoint.y > this.transform.position.y - h / 2 && TouchPoint.y < this.transform.position.y + h / 2)
        {
          
            return true;
        }
        return false;
    }
    
}
