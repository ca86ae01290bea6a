/*
 * Recycles a fixed pool of cell RectTransforms across a longer data list while the content scrolls
 * horizontally. InitUILoop creates up to MaxNumber cells for the first items. The subclass must
 * then call BaseUpdate every frame. When the content's local x passes RightLimit or LeftLimit, it
 * moves the cell at one end of the pool to the other end, shifts the content by that cell's width,
 * and has CreateCellFunc rebind the cell to the next or previous item. CellPointer is the data
 * index shown in slot 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;

[Hotfix]
public abstract class UILoopHorizontal<T> : MonoBehaviour
{
    //右边界
    public float RightLimit;
    //左边界
    public float LeftLimit;
    public float StartLimit = 0f;
    /// <summary>
    /// Number of cell objects kept alive. InitUILoop lowers it to the list length when the list is
    /// shorter, and the lowered value stays for later calls.
    /// </summary>
    public int MaxNumber = 0;
    public float RollSpeed;
    [SerializeField]
    private RectTransform ContentRt;
    private List<T> MyCellList = null;
    private RectTransform[] ShowCellRt = null;
    private int CellPointer = 0;
    private bool IsStartLoop = false;
    private bool IsSpeedinessRight = false;
    private bool IsSpeedinessLeft = false;
    private Func<RectTransform, bool> SpeedinessFunc = null;
    public bool startMove = true;

    protected abstract RectTransform CreateCellFunc(T CellData, RectTransform ParentRt, RectTransform LowCellRt);
    protected abstract void CleanCellFunc(RectTransform ParentRt);
    protected abstract void AddCellFunc(List<T> CellList);

    protected void InitUILoop(List<T> CellList)
    {

        if (startMove)
        {
            ContentRt.anchoredPosition = new Vector2(0, ContentRt.anchoredPosition.y);
        }

        MyCellList = CellList;
        // The array is sized before MaxNumber is clamped, so it can hold extra null slots, which
        // no code here reads.
        ShowCellRt = new RectTransform[MaxNumber];
        CellPointer = 0;

        if (MaxNumber > MyCellList.Count)
        {
            MaxNumber = MyCellList.Count;
        }

        for (int i = 0; i < MaxNumber; i++)
        {
            ShowCellRt[i] = CreateCellFunc(MyCellList[i], ContentRt, null);
        }

        IsStartLoop = true;
    }

    /// <summary>
    /// True moves slot 0 to the back: it becomes the last sibling, and the content moves right by
    /// its width to offset the change. False does the mirror image, moving the last slot to the
    /// front and the content left.
    /// </summary>
    private void ShowCellLoop(bool IsRight)
    {
        if (IsRight)
        {
            RectTransform FirstRt = ShowCellRt[0];

            for (int i = 0; i < MaxNumber - 1; i++)
            {
                ShowCellRt[i] = ShowCellRt[i + 1];
            }
            ShowCellRt[MaxNumber - 1] = FirstRt;

            FirstRt.SetParent(ContentRt);
            FirstRt.SetAsLastSibling();
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x + FirstRt.sizeDelta.x, ContentRt.localPosition.y, ContentRt.localPosition.z);
        }
        else
        {
            RectTransform EndRt = ShowCellRt[MaxNumber - 1];

            for (int i = MaxNumber - 1; i > 0; i--)
            {
                ShowCellRt[i] = ShowCellRt[i - 1];
            }
            ShowCellRt[0] = EndRt;

            EndRt.SetParent(ContentRt);
            EndRt.SetAsFirstSibling();
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x - EndRt.sizeDelta.x, ContentRt.localPosition.y, ContentRt.localPosition.z);
        }
    }

    public void SpeedinessUp(Func<RectTransform, bool> Callback)
    {
        SpeedinessFunc = null;
        SpeedinessFunc = Callback;
        IsSpeedinessRight = true;
    }

    public void SpeedinessDown(Func<RectTransform, bool> Callback)
    {
        SpeedinessFunc = null;
        SpeedinessFunc = Callback;
        IsSpeedinessLeft = true;
    }

    protected void BaseUpdate()
    {
        if (!IsStartLoop)
        {
            return;
        }

        // Past RightLimit the window steps back one item while CellPointer is above 0, and slot 0
        // is rebound to MyCellList[CellPointer]. The EventSystem is switched off during the rebind
        // and on again afterwards.
        if (ContentRt.localPosition.x > RightLimit)
        {
            if (CellPointer > 0)
            {
                EventSystem eventSystem = EventSystem.current;

                if (eventSystem != null)
                {
                    eventSystem.enabled = false;
                }

                CellPointer--;
                ShowCellLoop(false);
                ShowCellRt[0] = CreateCellFunc(MyCellList[CellPointer], ContentRt, ShowCellRt[0]);
                ShowCellRt[0].SetAsFirstSibling();

                if (eventSystem != null)
                {
                    eventSystem.enabled = true;
                }
            }
            else if (ContentRt.localPosition.x <= StartLimit)
            {
                IsSpeedinessLeft = false;
            }
        }
        else if (ContentRt.localPosition.x < LeftLimit)
        {
            // Past LeftLimit the window advances only while data lies beyond it. With MaxNumber 5
            // and 12 items, pointer 0 shows items 0 to 4; one step makes it 1 and rebinds the last
            // slot to item 5, and the pointer stops at 7.
            if (CellPointer + MaxNumber < MyCellList.Count)
            {
                EventSystem eventSystem = EventSystem.current;

                if (eventSystem != null)
                {
                    eventSystem.enabled = false;
                }

                CellPointer++;
                ShowCellLoop(true);
                ShowCellRt[MaxNumber - 1] = CreateCellFunc(MyCellList[CellPointer + MaxNumber - 1], ContentRt, ShowCellRt[MaxNumber - 1]);
                ShowCellRt[MaxNumber - 1].SetAsLastSibling();

                if (eventSystem != null)
                {
                    eventSystem.enabled = true;
                }

                // More data is requested once fewer than five items remain past the window. With
                // 12 items and MaxNumber 5, that is when CellPointer exceeds 2.
                if (CellPointer > MyCellList.Count - MaxNumber - 5)
                {
                    AddCellFunc(MyCellList);
                }
            }
        }

        // Speedy scrolls move RollSpeed per call, not scaled by time, and stop once the callback
        // returns true. Both directions share one callback, so setting one replaces the other's.
        if (IsSpeedinessRight)
        {
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x + RollSpeed, ContentRt.localPosition.y, ContentRt.localPosition.z);

            if (SpeedinessFunc != null)
            {
                IsSpeedinessRight = !SpeedinessFunc(ContentRt);
            }
        }

        if (IsSpeedinessLeft)
        {
            ContentRt.localPosition = new Vector3(ContentRt.localPosition.x - RollSpeed, ContentRt.localPosition.y, ContentRt.localPosition.z);

            if (SpeedinessFunc != null)
            {
                IsSpeedinessLeft = !SpeedinessFunc(ContentRt);
            }
        }
    }

    protected void BaseOnEnable()
    {

    }

    /// <summary>
    /// Disabling clears the cells through the subclass, and BaseOnEnable does nothing in return.
    /// </summary>
    protected void BaseOnDisable()
    {
        CleanCellFunc(ContentRt);
    }
}
