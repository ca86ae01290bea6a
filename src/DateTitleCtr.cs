/*
 * Holds the single sticky date title shown over the list and the ordered list of DateCtr headers
 * that have registered with it. Headers enter the list the first time SetDateCtr receives them,
 * and the current header's already-converted text is copied into the title. SetNextDateCtr steps
 * back to the header registered just before a given one, and isEqualsDate tests for the first.
 * SetStayTop and SetHide place the title, and ClearDateList empties the registry so a rebuilt list
 * can register afresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class DateTitleCtr : MonoBehaviour {

    public Text m_DateText; //显示文本
    DateCtr m_DateCtr;  //当前日期脚本
    List<DateCtr> DateList;//日期组
    GameObject m_Date;

    /// <summary>
    /// The list is created when the component object is constructed, before any header can
    /// register.
    /// </summary>
    public DateTitleCtr()
    {
        DateList = new List<DateCtr>();
    }

    /// <summary>
    /// 设置显示文本
    /// </summary>
    /// <param name="DateText"></param>
    void SetDate(string DateText)
    {
        m_DateText.text = DateText;
    }

    /// <summary>
    /// 设置当前日期的脚本,和自己的脚本及其父脚本.
    /// </summary>
    /// <param name="dateCtr"></param>
    public void SetDateCtr(DateCtr dateCtr)
    {
        m_DateCtr = dateCtr;

        // Duplicates are skipped so each header keeps its first registration index, which
        // SetNextDateCtr relies on.
        bool isMatch = false;
        for (int i = 0; i < DateList.Count; i++)
        {
            if (DateList[i].Equals(dateCtr))
            {
                isMatch = true;

            }
        }

        if(!isMatch)
        {
            DateList.Add(dateCtr);
        }

        // Copies the header's displayed text, already converted to "MON dd,yyyy".
        SetDate(m_DateCtr.m_DateText.text);
    }

    public void SetFirstDateCtr()
    {
        if (DateList.Count > 0)
        {
            SetDateCtr(DateList[0]);
        }

    }

    /// <summary>
    /// 传入要设置的父控件
    /// 在DateCtr里移动日期标题，判断父对象是否相同
    /// </summary>
    /// <param name="dateCtr"></param>
    public bool SetNextDateCtr(DateCtr dateCtr)
    {
        for (int i = 0; i < DateList.Count; i++)
        {
            if (DateList[i].Equals(dateCtr))
            {
                if (i > 0)
                {
                    // Switches to the header registered before dateCtr; for the first header
                    // nothing changes and false is returned.
                    SetDateCtr(DateList[i - 1]);
                    return true;
                }
                else
                    return false;
            }
        }

        // A header that never registered leaves the title unchanged.
        return false;
    }

    public bool isEqualsDate(DateCtr dateCtr)
    {
        // Needs at least one registered header; with an empty list DateList[0] throws.
        if (DateList[0].Equals(dateCtr))
        {
            return true;
        }
        return false;

    }

    public void SetDateTitleToTop()
    {
        m_DateCtr.SetDateTop();
    }

    public void SetHide()
    {
        // 86 matches DateCtr's unscaled label height, placing the title one label height above its
        // rest position.
        this.transform.localPosition = new Vector3(0, 86, 0);
    }

    public void SetStayTop()
    {
        // Both the anchored position and the local position are zeroed to return the title to its
        // rest position.
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0); 
        this.transform.localPosition = Vector3.zero;
    }

    public void ClearDateList()
    {
        DateList.Clear();
    }
}
