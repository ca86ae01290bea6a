/*
 * Keeps a fixed pool of at most RowNum × ColumnNum cell views for a longer data list, reusing them
 * as the content scrolls. Two LayoutElement spacers, TopCube and BottomCube, take the place of the
 * rows that are off the window, so the content keeps its scroll length. A subclass calls
 * InitUILoop and then BaseUpdate each frame. BaseUpdate runs any auto-scroll first, then
 * ShowCellLoop, which moves whole rows of views between the ends and rebinds them through
 * CreateCellFunc. At the end of the data it asks AddCellFunc for more, once until the list grows.
 * RemoveCell drops one item and rebinds the views around it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[Hotfix]
public abstract class UILoopPlus<T> : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The pool holds RowNum × ColumnNum views, capped at the data count.
    /// </summary>
    public int RowNum;
    public int ColumnNum;
    /// <summary>
    /// Replaces ColumnNum in InitUILoop when the screen's height/width ratio is under 1.5. For
    /// example, 1080/1920 gives 0.56, so WideColumnNum is used.
    /// </summary>
    public int WideColumnNum;
    /// <summary>
    /// Auto-scroll speed in content units per second.
    /// </summary>
    float RollSpeed;
    /// <summary>
    /// Number of live views. It can only shrink below RowNum × ColumnNum through the data cap or
    /// RemoveCell.
    /// </summary>
    int MaxCount;
    [SerializeField]
    RectTransform ContentRt;
    [SerializeField]
    LayoutElement TopCube;
    [SerializeField]
    LayoutElement BottomCube;
    List<T> MyCellList;
    /// <summary>
    /// Views in display order: ShowCellRt[i] shows MyCellList[CellPointer + i].
    /// </summary>
    RectTransform[] ShowCellRt;
    /// <summary>
    /// Data index of the first view. Scrolling moves it by whole rows of ColumnNum.
    /// </summary>
    int CellPointer;
    bool IsStartLoop;
    bool IsSpeedinessUp;
    bool IsSpeedinessDown;
    /// <summary>
    /// List count when AddCellFunc was last called. A larger count re-arms IsAdd.
    /// </summary>
    int OldCellCount;
    public float RollTime = 1;
    public float MinSpeed = 5000;
    /// <summary>
    /// Target offset of the current auto-scroll.
    /// </summary>
    float SpeedinessPos;
    /// <summary>
    /// Set by a subclass while a request for more data is pending; UpdateShowTime is its timer.
    /// </summary>
    public bool UpdateShow;
    public float UpdateShowTime;

    [SerializeField]
    Direction MyDirection = Direction.Vertical;
    enum Direction
    {
        Horizontal,
        Vertical
    }
    bool IsAdd = true;

    /// <summary>
    /// The offset grows as content scrolls forward on either axis, so the horizontal x is negated
    /// when read and when written.
    /// </summary>
    float ContentRtAnchoredPos
    {
        get
        {
            if (MyDirection == Direction.Vertical)
            {
                return ContentRt.anchoredPosition.y;
            }
            else
            {
                return -ContentRt.anchoredPosition.x;
            }
        }
        set
        {
            if (MyDirection == Direction.Vertical)
            {
                ContentRt.anchoredPosition = new Vector2(ContentRt.anchoredPosition.x, value);
            }
            else
            {
                ContentRt.anchoredPosition = new Vector2(-value, ContentRt.anchoredPosition.y);
            }
        }
    }

    /// <summary>
    /// Size of the top spacer along the scroll axis, standing in for the rows scrolled off above.
    /// </summary>
    float TopCubeSize
    {
        get
        {
            return MyDirection == Direction.Vertical ? TopCube.preferredHeight : TopCube.preferredWidth;
        }
        set
        {
            if (MyDirection == Direction.Vertical)
            {
                TopCube.preferredHeight = value;
            }
            else
            {
                TopCube.preferredWidth = value;
            }
        }
    }
    /// <summary>
    /// Size of the bottom spacer, standing in for the data rows below the last view.
    /// </summary>
    float BottomCubeSize
    {
        get
        {
            return MyDirection == Direction.Vertical ? BottomCube.preferredHeight : BottomCube.preferredWidth;
        }
        set
        {
            if (MyDirection == Direction.Vertical)
            {
                BottomCube.preferredHeight = value;
            }
            else
            {
                BottomCube.preferredWidth = value;
            }
        }
    }
    public bool UseSetRectTrans = true;
    /// <summary>
    /// Spacers are reset before the views are created. CellList must not be null. For example,
    /// RowNum 5, ColumnNum 2 and 7 items give MaxCount 7.
    /// </summary>
    protected void InitUILoop(List<T> CellList)
    {
        // When false, the content keeps its current offset.
        if (UseSetRectTrans)
        {
            ContentRtAnchoredPos = 0;
        }
        TopCubeSize = 0;
        BottomCubeSize = 0;
        if ((float)Screen.height / Screen.width < 1.5f)
        {
            ColumnNum = WideColumnNum;
        }
        MyCellList = CellList;
        MaxCount = RowNum * ColumnNum;
        CellPointer = 0;
        if (MaxCount > MyCellList.Count)
        {
            MaxCount = MyCellList.Count;
        }
        ShowCellRt = new RectTransform[MaxCount];
        for (int i = 0; i < MaxCount; i++)
        {
            ShowCellRt[i] = CreateCellFunc(MyCellList[i], ContentRt, null);
        }
        IsStartLoop = true;
    }
    /// <summary>
    /// Sets one direction flag, or neither if the content is already at StopPos. SpeedinessLoop
    /// then moves the offset each frame.
    /// </summary>
    public void SpeedinessStart(float StopPos = 0)
    {
        SpeedinessPos = StopPos;
        if (ContentRtAnchoredPos > StopPos)
        {
            // Speed is the distance over RollTime, but never below MinSpeed. For example, 3000 to
            // 0 with RollTime 1 gives 3000, which is raised to 5000, so the scroll ends in 0.6 s.
            RollSpeed = (ContentRtAnchoredPos - StopPos) / RollTime < MinSpeed ? MinSpeed : (ContentRtAnchoredPos - StopPos) / RollTime;
            IsSpeedinessDown = true;
        }
        else if (ContentRtAnchoredPos < StopPos)
        {
            RollSpeed = (StopPos - ContentRtAnchoredPos) / RollTime < MinSpeed ? MinSpeed : (StopPos - ContentRtAnchoredPos) / RollTime;
            IsSpeedinessUp = true;
        }
    }
    /// <summary>
    /// Auto-scrolls to StopPos, as SpeedinessStart does.
    /// </summary>
    public void SpeedinessExecute(float StopPos)
    {
        SpeedinessStart(StopPos);
    }
    public void SpeedinessStop()
    {
        IsSpeedinessUp = false;
        IsSpeedinessDown = false;
    }
    public void RemoveCell(RectTransform ReCellRt)
    {
        int FindPointer = 0;
        for (; FindPointer < MaxCount; FindPointer++)
        {
            if (ReCellRt == ShowCellRt[FindPointer])
            {
                break;
            }
        }
        // More data lies past the window. The views after the removed one shift up, and the
        // removed view is reused for the next item at the end.
        if (CellPointer + MaxCount < MyCellList.Count)
        {
            for (int i = FindPointer; i < MaxCount - 1; i++)
            {
                ShowCellRt[i] = ShowCellRt[i + 1];
            }
            MyCellList.RemoveAt(CellPointer + FindPointer);
            // The bottom spacer gains the removed size and loses the new cell's size. The layout
            // is rebuilt first so that size is measured after binding.
            BottomCubeSize += GetPreferredSize(ReCellRt);
            ShowCellRt[MaxCount - 1] = CreateCellFunc(MyCellList[CellPointer + MaxCount - 1], ContentRt, ReCellRt);
            ShowCellRt[MaxCount - 1].SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(ShowCellRt[MaxCount - 1]);
            BottomCubeSize -= GetPreferredSize(ShowCellRt[MaxCount - 1]);
        }
        else
        {
            // At the end of the data with rows scrolled off above, the views of a one-column list
            // shift down instead. The freed view shows the item before the window, so the top
            // spacer and CellPointer shrink. A grid keeps its rows, so CellPointer stays a multiple
            // of ColumnNum.
            if (CellPointer > 0 && ColumnNum == 1)
            {
                for (int i = FindPointer; i > 0; i--)
                {
                    ShowCellRt[i] = ShowCellRt[i - 1];
                }
                MyCellList.RemoveAt(CellPointer + FindPointer);
                TopCubeSize += GetPreferredSize(ReCellRt);
                ShowCellRt[0] = CreateCellFunc(MyCellList[CellPointer - 1], ContentRt, ReCellRt);
                ShowCellRt[0].SetAsFirstSibling();
                LayoutRebuilder.ForceRebuildLayoutImmediate(ShowCellRt[0]);
                TopCubeSize -= GetPreferredSize(ShowCellRt[0]);
                CellPointer--;
            }
            else
            {

                // The whole list fits in the window, or a grid is at the end of its data, so the
                // freed view is hidden at the end and the window shrinks by one.
                for (int i = FindPointer; i < MaxCount - 1; i++)
                {
                    ShowCellRt[i] = ShowCellRt[i + 1];
                }
                MyCellList.RemoveAt(CellPointer + FindPointer);
                ShowCellRt[MaxCount - 1] = ReCellRt;
                ShowCellRt[MaxCount - 1].SetAsLastSibling();
                ShowCellRt[MaxCount - 1].gameObject.SetActive(false);
                MaxCount--;
            }
        }
    }
    public void CleanCell()
    {
        CleanCellFunc(ContentRt);
        // BaseUpdate does nothing from here until InitUILoop runs again.
        IsStartLoop = false;
    }
    protected void BaseUpdate()
    {
        // Before InitUILoop, MyCellList and ShowCellRt are still unset.
        if (!IsStartLoop)
        {
            return;
        }
        SpeedinessLoop();
        ShowCellLoop();
    }
    private void ShowCellLoop()
    {
        // The list has grown since the last AddCellFunc, so requesting more is allowed again.
        if (MyCellList.Count > OldCellCount && !IsAdd)
        {
            IsAdd = true;
        }
        // A row moves from the top to the end once the offset past the top spacer exceeds the
        // first cells of the first three rows. That leaves a buffer of rows above the view. The
        // loop runs only when more than two rows of views exist.
        while (ShowCellRt.Length > 2 * ColumnNum && ContentRtAnchoredPos - TopCubeSize > GetPreferredSize(ShowCellRt[0], ShowCellRt[ColumnNum], ShowCellRt[2 * ColumnNum]))
        {
            if (CellPointer + MaxCount < MyCellList.Count)
            {
                // CellPointer moves first, so the rotated last row binds to CellPointer + i.
                CellPointer += ColumnNum;
                ShowCellLoop(true);
                for (int i = MaxCount - ColumnNum; i < MaxCount; i++)
                {
                    if (CellPointer + i < MyCellList.Count)
                    {
                        ShowCellRt[i] = CreateCellFunc(MyCellList[CellPointer + i], ContentRt, ShowCellRt[i]);
                        ShowCellRt[i].SetAsLastSibling();
                        LayoutRebuilder.ForceRebuildLayoutImmediate(ShowCellRt[i]);
                    }
                    else
                    {
                        Destroy(ShowCellRt[i].gameObject);
                    }
                }
                // Takes the height of the new last row off the bottom spacer, once per row, and
                // clamps it at zero. The spacer can then never go negative when rows differ in size.
                BottomCubeSize = BottomCubeSize - GetPreferredSize(ShowCellRt[MaxCount - ColumnNum]) > 0 ? BottomCubeSize - GetPreferredSize(ShowCellRt[MaxCount - ColumnNum]) : 0;
            }
            else
            {
                if (IsAdd)
                {
                    IsAdd = false;
                    OldCellCount = MyCellList.Count;
                    // Called once; IsAdd stays false until the list count exceeds OldCellCount.
                    AddCellFunc(MyCellList);
                }
                break;
            }
        }
        // Scrolling back: once the offset inside the view area falls below the first row's size,
        // the last row is moved to the front.
        while (ShowCellRt.Length > 0 && ContentRtAnchoredPos - TopCubeSize < GetPreferredSize(ShowCellRt[0]))
        {
            if (CellPointer > 0)
            {
                CellPointer -= ColumnNum;
                ShowCellLoop(false);
                // Columns run in reverse with SetAsFirstSibling, so column 0 ends up first among
                // the siblings.
                for (int i = ColumnNum - 1; i >= 0; i--)
                {
                    ShowCellRt[i] = CreateCellFunc(MyCellList[CellPointer + i], ContentRt, ShowCellRt[i]);
                    ShowCellRt[i].SetAsFirstSibling();
                    LayoutRebuilder.ForceRebuildLayoutImmediate(ShowCellRt[i]);//计算布局
                }
                TopCubeSize = TopCubeSize - GetPreferredSize(ShowCellRt[0]) > 0 ? TopCubeSize - GetPreferredSize(ShowCellRt[0]) : 0;
            }
            else
            {
                // Already at the first data row with the offset at or below 0, so a downward
                // auto-scroll ends here.
                if (ContentRtAnchoredPos <= 0)
                {
                    IsSpeedinessDown = false;
                }
                break;
            }
        }
    }
    /// <summary>
    /// Rotates one row of ColumnNum views. Forward moves the first row to the end and adds its size
    /// to the top spacer. Backward moves the last row to the front and adds its size to the bottom
    /// spacer. A row is measured by its first cell.
    /// </summary>
    private void ShowCellLoop(bool IsUp)
    {
        if (IsUp)
        {
            RectTransform[] TopCellRt = new RectTransform[ColumnNum];
            for (int i = 0; i < ColumnNum; i++)
            {
                TopCellRt[i] = ShowCellRt[i];
            }
            for (int i = 0; i <= MaxCount - ColumnNum - 1; i++)
            {
                ShowCellRt[i] = ShowCellRt[i + ColumnNum];
            }
            for (int i = 0; i < ColumnNum; i++)
            {
                ShowCellRt[MaxCount - ColumnNum + i] = TopCellRt[i];
            }
            TopCubeSize += GetPreferredSize(TopCellRt[0]);
        }
        else
        {
            RectTransform[] BottomCellRt = new RectTransform[ColumnNum];
            for (int i = 0; i < ColumnNum; i++)
            {
                BottomCellRt[i] = ShowCellRt[MaxCount - ColumnNum + i];
            }
            for (int i = MaxCount - 1; i >= ColumnNum; i--)
            {
                ShowCellRt[i] = ShowCellRt[i - ColumnNum];
            }
            for (int i = ColumnNum - 1; i >= 0; i--)
            {
                ShowCellRt[i] = BottomCellRt[i];
            }
            BottomCubeSize += GetPreferredSize(BottomCellRt[0]);
        }
    }
    /// <summary>
    /// Sums the preferred heights of the given views, or their widths for a horizontal list.
    /// </summary>
    private float GetPreferredSize(params RectTransform[] RtArray)
    {
        float Size = 0;
        foreach (var Rt in RtArray)
        {
            Size += MyDirection == Direction.Vertical ? LayoutUtility.GetPreferredHeight(Rt) : LayoutUtility.GetPreferredWidth(Rt);
        }
        return Size;
    }
    /// <summary>
    /// Moves the offset by RollSpeed × deltaTime. For example, 5000 × 0.02 s moves it 100 per
    /// frame. It clamps at SpeedinessPos, which ends the scroll.
    /// </summary>
    private void SpeedinessLoop()
    {
        if (IsSpeedinessUp)
        {
            ContentRtAnchoredPos += RollSpeed * Time.deltaTime;
            if (ContentRtAnchoredPos > SpeedinessPos)
            {
                ContentRtAnchoredPos = SpeedinessPos;
                IsSpeedinessUp = false;
            }
        }
        else if (IsSpeedinessDown)
        {
            ContentRtAnchoredPos -= RollSpeed * Time.deltaTime;
            if (ContentRtAnchoredPos < SpeedinessPos)
            {
                ContentRtAnchoredPos = SpeedinessPos;
                IsSpeedinessDown = false;
            }
        }
    }

    /// <summary>
    /// Touching or starting a drag cancels any auto-scroll, so the user's input controls the
    /// position.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        SpeedinessStop();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        SpeedinessStop();
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// LowCellRt is null when InitUILoop creates a view, otherwise the view to reuse. The returned
    /// view is stored in ShowCellRt.
    /// </summary>
    protected abstract RectTransform CreateCellFunc(T CellData, RectTransform ParentRt, RectTransform LowCellRt);
    protected abstract void CleanCellFunc(RectTransform ParentRt);
    protected abstract void AddCellFunc(List<T> CellList);
}
