/*
 * Shows one date header in a scrolling list and drives the shared sticky date title as the header
 * scrolls past a fixed anchor. SetDateInfo must run first, because it supplies the anchor and the
 * DateTitleCtr that LateUpdate uses without null checks. Each LateUpdate measures the header's
 * world-space height above or below the anchor. When the header reaches the anchor, it becomes the
 * title's current date and the title snaps to its rest position. While the header is within one
 * label height below the anchor, the title is pushed up just above it. The two flags make each
 * crossing act only once until the header moves back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XLua;

[Hotfix]
public class DateCtr : MonoBehaviour {

    public Text m_DateText;//文本

    /// <summary>
    /// Base height at a 1920-pixel-tall screen; Awake scales it, e.g. a 1080-pixel screen gives
    /// Scale 0.5625 and 48.375.
    /// </summary>
    float LabelHeight = 86; //日期文本高度
    float Scale;    //屏幕比例

    RectTransform m_RT;
    RectTransform m_AnchorPoint;   //触发点

    DateTitleCtr m_DateTitleCtr;    //显示日期
    string m_OldDateText;
    
    /// <summary>
    /// Set false after the header reaches the anchor, so SetStayTop/SetDateCtr run once per
    /// crossing; reset when the header drops below again.
    /// </summary>
    bool isSetTitleUp =true;    //正向属性
    /// <summary>
    /// Set false when the header enters the band below the anchor, so SetNextDateCtr runs once on
    /// entry and once on leaving downward.
    /// </summary>
    bool isSetTitleDown = true;//反向属性

    /// <summary>
    /// 初始化数果，调整大小以迎合屏幕
    /// </summary>
    void Awake()
    {
        m_RT = gameObject.GetComponent<RectTransform>();
        Scale =(float) Screen.height / 1920;
        LabelHeight *= Scale;
    }

    /// <summary>
    /// 设置显示日期参数
    /// </summary>
    /// <param name="DateText">文本内容</param>
    /// <param name="AnchorPoint">触发点</param>
    /// <param name="dateTitleCtr">用于显示的日期</param>
    public void SetDateInfo(string DateText, RectTransform AnchorPoint, DateTitleCtr dateTitleCtr)
    {
        m_OldDateText = DateText;
        m_DateText.text = ConversionDate(DateText);//转换日期格式
        m_AnchorPoint = AnchorPoint;
        m_DateTitleCtr = dateTitleCtr;
    }

    private bool isShowNextDate;

    /// <summary>
    /// 判断是否显示代替上滑的日期
    /// </summary>
    void LateUpdate()
    {
        // Distance >= 0 means this header is level with or above the anchor, so it takes over the
        // title.
        if (isSetTitleUp && GetToAnchorPointDistance() >= 0)//正向属性
        {
            isSetTitleUp = false;
            m_DateTitleCtr.SetStayTop();
            m_DateTitleCtr.SetDateCtr(this);
        }
        else if (GetToAnchorPointDistance() < 0)
        {
            isSetTitleUp = true;
        }

        // The band lies strictly between 0 and -LabelHeight, i.e. the header is still overlapping
        // the title area from below.
        if (GetToAnchorPointDistance() < 0 && GetToAnchorPointDistance() > -LabelHeight)
        {
            bool hasNextDate = true;
            
            if (isSetTitleDown)//反向属性
            {
                isSetTitleDown = false;
                // Switches the title to the header registered before this one; false means this is
                // the first header and there is none.
                hasNextDate=m_DateTitleCtr.SetNextDateCtr(this);
            }

            if (hasNextDate&&!m_DateTitleCtr.isEqualsDate(this))
            {
                // Keeps the title exactly one label height above this header, so it looks pushed
                // upward by the incoming date.
                m_DateTitleCtr.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + LabelHeight, this.transform.position.z);
            }
            else if (m_DateTitleCtr.isEqualsDate(this))
            {
                // For the first registered header there is no earlier date to show, so the title
                // is moved away with SetHide.
                m_DateTitleCtr.SetHide();
            }

        }
        else if (!isSetTitleDown && GetToAnchorPointDistance() <= -LabelHeight)
        {
            isSetTitleDown = true;
            if (!m_DateTitleCtr.isEqualsDate(this)) { m_DateTitleCtr.SetStayTop(); }
            m_DateTitleCtr.SetNextDateCtr(this);
        }
        // Once the header is above the anchor, re-arms the downward transition.
        if (!isSetTitleDown && GetToAnchorPointDistance() > 0)
        {
            isSetTitleDown = true;
        }

    }

    //滚动表至顶端
    public void SetDateTop()
    {
        // The scroll manager is found above the title and the content height above this header.
        m_DateTitleCtr.GetComponentInParent<NewArrivalsMgr>().SetTop(GetComponentInParent<NewArrivalsGridPanelCtr>().ContentHeight);
        MusicManager.Instance.PlayPress();
    }

    /// <summary>
    /// 获取当前的长度与触发点的长度差
    /// </summary>
    /// <returns></returns>
    float GetToAnchorPointDistance()
    {
        // A positive result means this header is above the anchor in world space.
        return m_RT.position.y - m_AnchorPoint.position.y;
    }
    /// <summary>
    /// 把日期格式转换
    /// 例：2017-05-05 => MAY 05，2017
    /// </summary>
    string ConversionDate(string date)
    {
        // Expects "year-month-day" with at least three dash-separated parts; fewer parts throw at
        // split[1] or split[2]. E.g. "2017-05-05" gives "MAY" + " " + "05" + "," + "2017" = "MAY
        // 05,2017".
        var str = new StringBuilder();
        var split = date.Split('-');
        
        switch (split[1])
        {
            case "01":
                str.Append("JAN");
                break;
            case "02":
                str.Append("FEB");
                break;
            case "03":
                str.Append("MAR");
                break;
            case "04":
                str.Append("APR");
                break;
            case "05":
                str.Append("MAY");
                break;
            case "06":
                str.Append("JUNE");
                break;
            case "07":
                str.Append("JULY");
                break;
            case "08":
                str.Append("AUG");
                break;
            case "09":
                str.Append("SEPT");
                break;
            case "10":
                str.Append("OCT");
                break;
            case "11":
                str.Append("NOV");
                break;
            case "12":
                str.Append("DEC");
                break;
            // A month outside 01–12 appends no name, so the result begins with the space.
            default:
                break;
        }

        str.Append(" ");
        str.Append(split[2]);
        str.Append(",");
        str.Append(split[0]);

        return str.ToString();
    }

}
