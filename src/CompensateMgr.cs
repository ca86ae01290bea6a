/*
 * Builds the compensation list for a mail from its JSON reward. Init clears the old entries and
 * then adds one grid cell for each positive diamond, cash and power amount. It also adds a cell
 * for each stock item that has furniture metadata and a positive id and count. It shows the area
 * only when at least one cell was made, so each call rebuilds everything from scratch.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CompensateMgr : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Compensate;
    [SerializeField]
    private RectTransform m_CompensateParent;
    [SerializeField]
    private FurnitureRewardGridCtr m_FurnitureCompensateGridCtr;
    [SerializeField]
    private OtherRewardGridCtr m_OtherCompensateGridCtr;

    /// <summary>
    /// Init resets this, and each created cell raises it by one; it alone decides whether the
    /// compensation area is shown.
    /// </summary>
    private int compensateCount;

    public void Init(MailBean mailBean)
    {
        compensateCount = 0;
        // Unity's Destroy is deferred to the end of the frame, so the old children stay in place
        // until then; new cells are appended after them.
        for (int i = m_CompensateParent.childCount - 1; i >= 0; i--)
        {
            GameObject go = m_CompensateParent.GetChild(i).gameObject;
            Destroy(go);
        }
        RewardBean rewardBean = JsonUtility.FromJson<RewardBean>(mailBean.reward);
        // Type codes 0, 1 and 2 tell OtherRewardGridCtr which currency to show; zero or negative
        // amounts add nothing.
        CreateOtherCompensateCtr(0, rewardBean.diamond);
        CreateOtherCompensateCtr(1, rewardBean.cash);
        CreateOtherCompensateCtr(2, rewardBean.power);
        for (int i = 0; i < rewardBean.stocks.Length; i++)
        {
            CreateFurnitureCompensateCtr(rewardBean.stocks[i].itemId, rewardBean.stocks[i].itemCount);
        }
        // compensateCount counts the entries created, so a reward with every amount zero hides
        // the compensation area.
        m_Compensate.SetActive((compensateCount > 0));
    }

    /// <summary>
    /// An id with no metadata is dropped before the id and count check; an id with metadata still
    /// needs a positive id and count to get a cell.
    /// </summary>
    private void CreateFurnitureCompensateCtr(int FurnitureId, int Number)
    {
        FurnitureMeta meta = FurnitureMeta.Get(FurnitureId);
        if (meta == null)
        {
            return;
        }

        if (FurnitureId > 0 && Number > 0)
        {
            // Instantiate copies the template's state, so the clone's scale is reset to one and
            // the clone activated. SetAsLastSibling keeps the cells in creation order: diamond,
            // cash, power, then stocks in array order.
            FurnitureRewardGridCtr RewardGridCtr = Instantiate(m_FurnitureCompensateGridCtr, m_CompensateParent);
            RewardGridCtr.transform.localScale = Vector3.one;
            RewardGridCtr.gameObject.SetActive(true);
            RewardGridCtr.Init(FurnitureId, Number);
            RewardGridCtr.transform.SetAsLastSibling();
            compensateCount++;
        }
    }

    private void CreateOtherCompensateCtr(int RewardType, int RewardNumber)
    {
        if (RewardNumber > 0)
        {
            // Same steps as for furniture cells, so currency cells always come before stock cells.
            OtherRewardGridCtr RewardGridCtr = Instantiate(m_OtherCompensateGridCtr, m_CompensateParent);
            RewardGridCtr.transform.localScale = Vector3.one;
            RewardGridCtr.gameObject.SetActive(true);
            RewardGridCtr.Init(RewardType, RewardNumber);
            RewardGridCtr.transform.SetAsLastSibling();
            compensateCount++;
        }
    }
}
