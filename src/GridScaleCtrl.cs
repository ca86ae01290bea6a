/*
 * On wake, sets a grid layout's constraint count to WidthCount when a reference rect is wider than
 * LimitWidth.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[XLua.Hotfix ( HotfixFlag.Stateless)]
public class GridScaleCtrl : MonoBehaviour
{
    public int WidthCount;

    public GridLayoutGroup MyGlg;

    public RectTransform WidthCtrlRt;


    private int WaitFps;

    private float LimitWidth = 1200;

    


    void Awake()
    {
        // Checked once only, so later resizes never change the count.
        if(WidthCtrlRt.sizeDelta.x> LimitWidth)
        {
            MyGlg.constraintCount = WidthCount;
        }
    }

} 
