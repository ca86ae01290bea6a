/*
 * Queues change records and shows them one at a time as a panel that slides from TopLimit to
 * BottomLimit, waits three seconds and slides back up. The end of the slide-up calls StartPopTop,
 * which takes the next record. When the queue is empty, StartPopTop instead hides the controller
 * and may open the level-up panel. CleanAnim runs before each record because the tweens, coroutine
 * and panel reference are shared fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 弹窗顶部管理器
/// </summary>
[XLua.Hotfix]
public class PopTopCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject CurrencyPopGo;
    [SerializeField]
    private GameObject ExpPopGo;
    [SerializeField]
    private GameObject FbLoginPopGo;
    [SerializeField]
    private GameObject FurniturePopGo;
    /// <summary>
    /// 顶部位置
    /// </summary>
    [SerializeField]
    private float TopLimit = 1176f;

    /// <summary>
    /// 底部位置
    /// </summary>
    [SerializeField]
    private float BottomLimit = 960f;

    private RectTransform PopRt;
    private IEnumerator ShowCoroutine;
    private Tweener StartAnim;
    private Tweener EndAnim;

    /// <summary>
    /// 是否是增加经验
    /// </summary>
    private bool IsAddExp;

    private Queue<ChangeClass> PopQueue = new Queue<ChangeClass>();

    /// <summary>
    /// 添加弹窗
    /// </summary>
    /// <param name="PopTop">弹窗数值类</param>
    public void AddPopTop(ChangeClass PopTop)
    {
        // Records are dropped rather than queued until NoviceBootMgr reports step 3 finished.
        if (!NoviceBootMgr.Instance.IsStepFinished(3))
        {
            return;
        }

        PopQueue.Enqueue(PopTop);
        // An active controller is already working through the queue and will reach this record
        // when the current slide-up completes. Only an idle one is started here, and only after
        // activation, because coroutines cannot start on an inactive object.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // Moving it to the end of its parent makes it draw above its siblings.
            transform.SetAsLastSibling();

            StartPopTop();
        }
    }

    /// <summary>
    /// 开始弹窗弹出
    /// </summary>
    public void StartPopTop()
    {
        if (PopQueue.Count > 0)
        {
            CleanAnim();

            ChangeClass PopData = PopQueue.Dequeue();
            ShowCoroutine = ShowPopTop(PopData);
            StartCoroutine(ShowCoroutine);
        }
        else
        {
            CleanAnim();
            gameObject.SetActive(false);

            // Opens the level-up panel after a drained queue that contained experience, beginning
            // at the level after OldLv; clearing the flag keeps it from reopening.
            if (IsAddExp && PlayerData.Instance.OldLv < PlayerData.Instance.Level)
            {
                IsAddExp = false;

                gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<LevelUpPopupMgr>().Init(PlayerData.Instance.OldLv + 1);
            }
        }
    }

    /// <summary>
    /// 清理动画
    /// </summary>
    private void CleanAnim()
    {
        if (StartAnim != null)
        {
            StartAnim.Kill();
            StartAnim = null;
        }
        if (EndAnim != null)
        {
            EndAnim.Kill();
            EndAnim = null;
        }
        if (PopRt != null)
        {
            // A panel left mid-slide is put back at the start height before its reference is
            // dropped.
            PopRt.localPosition = new Vector3(PopRt.localPosition.x, TopLimit, PopRt.localPosition.z);
            PopRt = null;
        }
        if (ShowCoroutine != null)
        {
            StopCoroutine(ShowCoroutine);
            ShowCoroutine = null;
        }
    }

    private IEnumerator ShowPopTop(ChangeClass PopData)
    {
        if (PopData.Type == ChangeType.MONEY || PopData.Type == ChangeType.DIAMOND || PopData.Type == ChangeType.KEY)
        {
            PopRt = CurrencyPopGo.GetComponent<RectTransform>();
            CurrencyPopGo.GetComponent<CurrencyPop>().Init(PopData);
        }
        else if (PopData.Type == ChangeType.EXP)
        {
            IsAddExp = true;

            PopRt = ExpPopGo.GetComponent<RectTransform>();
            ExpPopGo.GetComponent<ExpPop>().Init(PopData);
        }
        else if (PopData.Type == ChangeType.FBLOGIN)
        {
            PopRt = FbLoginPopGo.GetComponent<RectTransform>();
            FbLoginPopGo.GetComponent<FbLoginPop>().Init(PopData);
        }
        else if (PopData.Type == ChangeType.FURNITURE)
        {
            // The furniture panel is only slid; its content is not filled here.
            PopRt = FurniturePopGo.GetComponent<RectTransform>();
        }

        if (PopRt != null)
        {
            PopRt.localPosition = new Vector3(PopRt.localPosition.x, TopLimit, PopRt.localPosition.z);
            // The slide takes half a second, and the true argument snaps positions to whole units.
            StartAnim = PopRt.DOLocalMoveY(BottomLimit, 0.5f, true);
        }

        yield return new WaitForSeconds(3);

        if (PopRt != null)
        {
            // Completion chains to the next record, so the sequence continues without outside
            // calls.
            EndAnim = PopRt.DOLocalMoveY(TopLimit, 0.5f, true).OnComplete(StartPopTop);
        }
    }
}
