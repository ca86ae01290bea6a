/*
 * Turns player balance changes into queued notices. PopTopMgr subscribes to PlayerData's money,
 * diamond, stamina and experience events, keeps the last seen value of each, and sends a
 * ChangeClass with the gain whenever a value rises. The records go to a PopTopCtrl that is created
 * on first use. FB login and vote events send records without a computed gain.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This is the record passed through the queue; AddNumber stays 0 for records that carry no gain.
/// </summary>
public class ChangeClass
{
    /// <summary>
    /// 类型
    /// </summary>
    public ChangeType Type;
    /// <summary>
    /// 增加的数量
    /// </summary>
    public int AddNumber;
    /// <summary>
    /// 家具ID
    /// </summary>
    public List<int> FurnitureId;
}

/// <summary>
/// 弹窗管理
/// </summary>
public class PopTopMgr : MonoBehaviour
{
    [SerializeField]
    private GameObject PopTopPrefab;

    private PopTopCtrl MyPopTopCtrl;

    private int OldMoney;
    private int OldDiamond;
    private int OldKey;
    private int OldExp;

    /// <summary>
    /// 初始化原数量
    /// </summary>
    private void InitOld()
    {
        OldMoney = PlayerData.Instance.Money;
        OldDiamond = PlayerData.Instance.Diamond;
        OldKey = PlayerData.Instance.Stamina;
        OldExp = PlayerData.Instance.Exp;
    }

    private void ChangeMoney()
    {
        AddPopTop(PlayerData.Instance.Money, ref OldMoney, ChangeType.MONEY);
    }

    private void ChangeDiamond()
    {
        AddPopTop(PlayerData.Instance.Diamond, ref OldDiamond, ChangeType.DIAMOND);
    }

    private void ChangeKey()
    {
        AddPopTop(PlayerData.Instance.Stamina, ref OldKey, ChangeType.KEY);
    }

    private void ChangeExp()
    {
        AddPopTop(PlayerData.Instance.Exp, ref OldExp, ChangeType.EXP);
    }

    private void AddPopTop(int NewValue, ref int OldValue, ChangeType ThisType)
    {
        // Only rises make a notice: going from 100 to 150 queues a gain of 50, while a later drop
        // to 120 queues nothing.
        if (NewValue > OldValue)
        {
            ChangeClass ChangeData = new ChangeClass();
            ChangeData.Type = ThisType;
            ChangeData.AddNumber = NewValue - OldValue;

            GetPopTopCtrl().AddPopTop(ChangeData);
        }

        // The stored value is updated on every call, so after a drop the next gain is measured
        // from the lower value.
        OldValue = NewValue;
    }

    /// <summary>
    /// FB登录
    /// </summary>
    private void FbLogin()
    {
        ChangeClass ChangeData = new ChangeClass();
        ChangeData.Type = ChangeType.FBLOGIN;

        GetPopTopCtrl().AddPopTop(ChangeData);
    }

    /// <summary>
    /// 用于投票通过，增加火柴
    /// </summary>
    public void VoteAddKeyZero()
    {
        ChangeClass ChangeData = new ChangeClass();
        ChangeData.Type = ChangeType.KEY;
        // Zero selects the key notice's alternate message in CurrencyPop.
        ChangeData.AddNumber = 0;

        GetPopTopCtrl().AddPopTop(ChangeData);
    }

    /// <summary>
    /// 获取弹窗顶部管理器
    /// </summary>
    /// <returns>管理器</returns>
    private PopTopCtrl GetPopTopCtrl()
    {
        if (MyPopTopCtrl == null)
        {
            GameObject PopTop = Instantiate(PopTopPrefab, transform);
            MyPopTopCtrl = PopTop.GetComponent<PopTopCtrl>();
            // The controller is created inactive so its first AddPopTop finds it idle and starts
            // showing.
            PopTop.SetActive(false);
        }

        return MyPopTopCtrl;
    }

    #region Unity回调

    private void Awake()
    {
        PlayerData.Instance.OnMoneyChange += ChangeMoney;
        PlayerData.Instance.OnDiamondChange += ChangeDiamond;
        PlayerData.Instance.OnStaminaChange += ChangeKey;
        PlayerData.Instance.OnExpChange += ChangeExp;
        MainUI.FbLoginEvent += FbLogin;

        // The snapshot is taken here so that later changes are measured from the values present
        // when this component woke.
        InitOld();
    }

    private void OnDestroy()
    {
        // Unsubscribing stops PlayerData and MainUI from calling into this object after it is
        // destroyed.
        PlayerData.Instance.OnMoneyChange -= ChangeMoney;
        PlayerData.Instance.OnDiamondChange -= ChangeDiamond;
        PlayerData.Instance.OnStaminaChange -= ChangeKey;
        PlayerData.Instance.OnExpChange -= ChangeExp;
        MainUI.FbLoginEvent -= FbLogin;
    }

    #endregion
}
