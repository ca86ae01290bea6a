/*
 * Shows a long list in a scrolled content rect by reusing a fixed pool of cell RectTransforms. A
 * subclass calls InitUILoop with its data, which builds up to MaxNumber rows of LineNum cells,
 * then calls BaseUpdate each frame. When the content's local y passes TopLimit or BottomLimit, one
 * row moves from one end of ShowCellRt to the other and is refilled through CreateCellFunc from
 * the data at CellPointer. The content is then shifted by that row's height to keep the view in
 * place. SpeedinessUp or SpeedinessDown push the content by RollSpeed each update until their
 * callback returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public abstract class UILoop<T> : MonoBehaviour
{
    public int LineNum = 1;
    public float RollSpeed = 50f;
    public float TopLimit;
    public float BottomLimit;
    public float StartLimit;
    public int MaxNumber = 0;
    /// <summary>
    /// Pool size, MaxNumber * LineNum, capped at the list length.
    /// </summary>
    private int MaxCount = 0;
    [SerializeField]
    private RectTransform ContentRt;
    [SerializeField]
    private GridLayoutGroup GridGroup;
    private List<T> MyCellList;
    private RectTransform[] ShowCellRt;
    /// <summary>
    /// Index in MyCellList of the data shown by ShowCellRt[0]; it moves by LineNum per row
    /// rotation.
    /// </summary>
    private int CellPointer = 0;
    private bool IsStartLoop = false;
    private bool IsSpeedinessUp = false;
    private bool IsSpeedinessDown = false;
    private Func<RectTransform, bool> SpeedinessFunc;
    public bool UseSetRectTrans = true;

    protected abstract RectTransform CreateCellFunc(T CellData, RectTransform ParentRt, RectTransform LowCellRt);
    protected abstract void CleanCellFunc(RectTransform ParentRt);
    protected abstract void AddCellFunc(List<T> CellList);

    protected void InitUILoop(List<T> CellList)
    {
        if (UseSetRectTrans) ContentRt.anchoredPosition = new Vector2(0f, ContentRt.anchoredPosition.y);
        // With a grid, LineNum becomes the whole number of cells that fit across the width, e.g.
        // width 500 and cell width 120 give 4.
        if (GridGroup != null) LineNum = Mathf.FloorToInt(ContentRt.rect.width / GridGroup.cellSize.x);

        MyCellList = CellList;
        MaxCount = MaxNumber * LineNum;
        // The array is sized before the cap below, so with a short list the trailing slots stay
        // null, which ShowCellLoop checks for.
        ShowCellRt = new RectTransform[MaxCount];

        CellPointer = 0;
        if (MaxCount > MyCellList.Count)
        {
            MaxCount = MyCellList.Count;
        }
        for (int i = 0; i < MaxCount; i++)
        {
            ShowCellRt[i] = CreateCellFunc(MyCellList[i], ContentRt, null);
        }
        IsStartLoop = true;
    }

    public void SpeedinessUp(Func<RectTransform, bool> Callback)
    {
        SpeedinessFunc = null;
        SpeedinessFunc = Callback;
        IsSpeedinessUp = true;
    }

    public void SpeedinessDown(Func<RectTransform, bool> Callback)
    {
        SpeedinessFunc = null;
        SpeedinessFunc = Callback;
        IsSpeedinessDown = true;
    }

    /// <summary>
    /// Rotates ShowCellRt by one row. Going up with LineNum 2 and MaxCount 6, [a b c d e f] becomes
    /// [c d e f a b]. The moved cells become the last siblings so the layout order matches the
    /// array. The content y then drops by the moved cell's height. ValidRt[0] is read for that
    /// height.
    /// </summary>
    private void ShowCellLoop(bool IsUp)
    {
        if (IsUp)
        {
            RectTransform[] ValidRt = new RectTransform[LineNum];
            for (int i = 0; i < LineNum; i++)
            {
                ValidRt[i] = ShowCellRt[i];
            }
            for (int i = 0; i <= MaxCount - LineNum - 1; i++)
            {
                ShowCellRt[i] = ShowCellRt[i + LineNum];
            }
            for (int i = 0; i < LineNum; i++)
            {
                ShowCellRt[MaxCount - LineNum + i] = ValidRt[i];
                if (ValidRt[i] != null)
                {
                    ValidRt[i].SetParent(ContentRt);
                    ValidRt[i].SetAsLastSibling();
                }
            }
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x, ContentRt.localPosition.y - ValidRt[0].sizeDelta.y, ContentRt.localPosition.z);
        } 
        else
        {
            // Going down, the last row moves to the front and becomes the first siblings, and the
            // content y rises by one cell height.
            RectTransform[] ValidRt = new RectTransform[LineNum];
            for (int i = 0; i < LineNum; i++)
            {
                ValidRt[i] = ShowCellRt[MaxCount - LineNum + i];
            }
            for (int i = MaxCount - 1; i >= LineNum; i--)
            {
                ShowCellRt[i] = ShowCellRt[i - LineNum];
            }
            for (int i = LineNum - 1; i >= 0; i--)
            {
                ShowCellRt[i] = ValidRt[i];
                if (ValidRt[i] != null)
                {
                    ValidRt[i].SetParent(ContentRt);
                    ValidRt[i].SetAsFirstSibling();
                }
            }
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x, ContentRt.localPosition.y + ValidRt[0].sizeDelta.y, ContentRt.localPosition.z);
        }
    }

    protected void BaseUpdate()
    {
        if (!IsStartLoop) return;

        if (ContentRt.localPosition.y < BottomLimit)
        {
            // Scroll back one row only while earlier data exists; the new first row is filled from
            // CellPointer after it drops by LineNum.
            if (CellPointer > 0)
            {
                // Input events stay off while the cells are rebuilt and come back on afterwards.
                EventSystem eventSystem = EventSystem.current;
                if (eventSystem != null)
                {
                    eventSystem.enabled = false;
                }
                CellPointer -= LineNum;
                ShowCellLoop(false);
                for (int i = LineNum - 1; i >= 0; i--)
                {
                    // The recycled transform is passed as LowCellRt, and CreateCellFunc's return
                    // value replaces it in the slot.
                    ShowCellRt[i] = CreateCellFunc(MyCellList[CellPointer + i], ContentRt, ShowCellRt[i]);
                    ShowCellRt[i].SetAsFirstSibling();
                }
                if (eventSystem != null)
                {
                    eventSystem.enabled = true;
                }
            }
            else
            {
                // At the start of the data, a downward auto-scroll stops once y reaches
                // StartLimit.
                if(ContentRt.localPosition.y <= StartLimit)IsSpeedinessDown = false;
            }
        } 
        else if ((ContentRt.localPosition.y > TopLimit) && (CellPointer + MaxCount < MyCellList.Count))
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null)
            {
                eventSystem.enabled = false;
            }
            CellPointer += LineNum;
            ShowCellLoop(true);
            for (int i = MaxCount - LineNum; i < MaxCount; i++)
            {
                // The last row can be partial. With 19 items, LineNum 2 and MaxCount 6,
                // CellPointer moves from 12 to 14. Slot 4 gets item 18, and slot 5 (index 19) has
                // its GameObject destroyed.
                if (CellPointer + i < MyCellList.Count)
                {
                    ShowCellRt[i] = CreateCellFunc(MyCellList[CellPointer + i], ContentRt, ShowCellRt[i]);
                    ShowCellRt[i].SetAsLastSibling();
                }
                else
                {
                    Destroy(ShowCellRt[i].gameObject);
                }
            }
            if (eventSystem != null)
            {
                eventSystem.enabled = true;
            }
            //检查MyCellList剩余个数少于5个时添加
            if(CellPointer > MyCellList.Count - MaxCount - 5) AddCellFunc(MyCellList);
        }

        // Auto-scroll runs after any row swap, and only one direction moves per frame.
        if (IsSpeedinessUp)
        {
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x, ContentRt.localPosition.y + RollSpeed, ContentRt.localPosition.z);
            if (SpeedinessFunc != null) IsSpeedinessUp = !SpeedinessFunc(ContentRt);
        }
        else if (IsSpeedinessDown)
        {
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x, ContentRt.localPosition.y - RollSpeed, ContentRt.localPosition.z);
            if (SpeedinessFunc != null) IsSpeedinessDown = !SpeedinessFunc(ContentRt);
        }
    }

    protected void BaseOnDisable()
    {
        CleanCellFunc(ContentRt);
    }
}
