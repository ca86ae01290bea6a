/*
 * Shows a popup listing required and optional furniture with money and diamond totals, and lets
 * the items be paid for one at a time or all together. Init resets the running totals, seeds each
 * grid pool with its template and fills it through InitList, which sums prices as it goes. BuyOne
 * and BuyFitmentSuccess lower or zero those totals and refresh the view. Once nothing is left to
 * pay, the popup hides and calls FinishMission on the HouseView. LateUpdate redraws the totals
 * every frame against the player's balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class UnPurchasedItems : MonoBehaviour
{
    public UnPurchasedItemsGrid m_RequireGrid;
    public GameObject m_RequireMoneyText;
    public GameObject m_RequireDiamondText;
    public GameObject m_NoRequireItemsGrid;
    public GameObject m_RequireItemsGridList;

    public UnPurchasedItemsGrid m_OptionalGrid;
    public GameObject m_OptionalMoneyText;
    public GameObject m_OptionalDiamondText;
    public GameObject m_NoOptionalItemsGrid;
    public GameObject m_OptionalItemsGridList;

    /// <summary>
    /// Grid pools for the two sections. Index 0 is the scene template, and InitList appends clones
    /// that are reused across Init calls.
    /// </summary>
    List<UnPurchasedItemsGrid> m_requireList = new List<UnPurchasedItemsGrid>();
    List<UnPurchasedItemsGrid> m_optionalList = new List<UnPurchasedItemsGrid>();

    public GameObject m_BuyMoney;
    public GameObject m_BuyMoneyRed;
    public GameObject m_BuyMoneyTotal;

    public GameObject m_BuyDiamond;
    public GameObject m_BuyDiamondRed;
    public GameObject m_BuyDiamondTotal;

    public Button m_BuyAll;
    public Button m_BackBtn;

    /// <summary>
    /// Per-section subtotals shown beside each section. BuyOne lowers the subtotal of whichever
    /// section holds the grid.
    /// </summary>
    float m_RequireMoney;
    float m_RequireDiamond;
    float m_OptionalMoney;
    float m_OptionalDiamond;

    /// <summary>
    /// Combined totals across both sections. They decide affordability, whether Buy All may send
    /// its request, and when the popup closes.
    /// </summary>
    float m_money;
    float m_diamond;

    HouseView m_view;

    /// <summary>
    /// Runs every frame, so the buttons and total colors follow changes to the player's money and
    /// diamonds while the popup is open.
    /// </summary>
    void LateUpdate()
    {
        UpdateMoney();
    }

    public void Init(List<int> requireId, List<int> optionalId, HouseView view)
    {
        // Replace turns literal backslash-n sequences in the text into real line breaks.
        // UpdateBack may change this text afterwards.
        m_BackBtn.GetComponentInChildren<Text>().text = TextContentMeta.GetText(5065).Replace("\\n", "\n");
        m_view = view;
        m_RequireMoney = 0;
        m_RequireDiamond = 0;
        m_OptionalMoney = 0;
        m_OptionalDiamond = 0;
        m_money = 0;
        m_diamond = 0;
        // Only the first Init seeds the pool with the template. Later calls reuse the grids that
        // already exist.
        if (m_requireList.Count == 0)
        {
            m_requireList.Add(m_RequireGrid);
        }
        // Type 0 adds to the required subtotals and type 1 to the optional ones. Both add to the
        // combined totals.
        InitList(m_requireList, requireId, 0);
        if (m_optionalList.Count == 0)
        {
            m_optionalList.Add(m_OptionalGrid);
        }
        InitList(m_optionalList, optionalId, 1);
        UpdateMoney();
        UpdateBack();
    }

    private void InitList(List<UnPurchasedItemsGrid> list, List<int> idList, int type)
    {
        // newidlist keeps each distinct id once, in first-seen order, and counter records how
        // often it occurred. For [3, 3, 7] this gives [3, 7] and {3: 2, 7: 1}, so prices below are
        // added once per newidlist entry.
        List<int> newidlist = new List<int>();
        Dictionary<int, int> counter = new Dictionary<int, int>();
        foreach (int _id in idList)
        {
            if (!newidlist.Contains(_id))
            {
                counter[_id] = 1;
                newidlist.Add(_id);
            }
            else
            {
                counter[_id] += 1;
            }
        }

        foreach (KeyValuePair<int, int> _kv in counter)
        {
            if (_kv.Value > 5)
            {
                newidlist.Add(_kv.Key);
            }
        }

        
        // i is declared outside the loop because the hiding pass below starts where filling
        // stopped.
        int i = 0;
        for (; i < newidlist.Count; i++)
        {
            int id = newidlist[i];
            FurnitureMeta furnitureMeta = FurnitureMeta.Get(id);

            m_money += furnitureMeta.PriceDollar1;
            m_diamond += furnitureMeta.PriceDiamond1;
            if (type == 0)
            {
                m_RequireMoney += furnitureMeta.PriceDollar1;
                m_RequireDiamond += furnitureMeta.PriceDiamond1;
            }
            else if (type == 1)
            {
                m_OptionalMoney += furnitureMeta.PriceDollar1;
                m_OptionalDiamond += furnitureMeta.PriceDiamond1;
            }
            UnPurchasedItemsGrid grid = null;
            // Reuses a pooled grid when one exists. Otherwise it clones the template under the
            // same parent, so the clone joins the same layout.
            if (i < list.Count)
            {
                grid = list[i];
            }
            else
            {
                grid = Instantiate(list[0], list[0].transform.parent);
                list.Add(grid);
            }
            grid.gameObject.SetActive(true);
            grid.Init(this, id);
        }
        // Hides grids left over from an earlier, longer fill. With 5 pooled grids and 3 ids, grids
        // 3 and 4 are hidden.
        for (int j = i; j < list.Count; j++)
        {
            list[j].gameObject.SetActive(false);
        }
        UpdateNoGridText();
    }

    /// <summary>
    /// Shows m_BuyMoney or m_BuyDiamond when the combined total fits the player's balance and the
    /// matching Red object otherwise, and tints the total text to match. All totals use the N0
    /// format, which rounds to whole numbers with group separators, so 12500 reads as 12,500 in a
    /// comma-grouping culture. A section or combined total is hidden unless it is positive.
    /// </summary>
    private void UpdateMoney()
    {
        m_BuyMoney.SetActive(m_money <= PlayerData.Instance.Money);
        m_BuyMoneyRed.SetActive(!m_BuyMoney.activeSelf);
        m_BuyMoneyTotal.GetComponentInChildren<Text>().text = m_money.ToString("N0");
        if (m_money > PlayerData.Instance.Money)
        {
            m_BuyMoneyTotal.GetComponentInChildren<Text>().color = new Color(1, 0.45098f, 0.45098f, 1);
        }
        else
        {
            m_BuyMoneyTotal.GetComponentInChildren<Text>().color = new Color(0.35686f, 0.537255f, 0.67058f, 1);
        }
        m_BuyDiamond.SetActive(m_diamond <= PlayerData.Instance.Diamond);
        m_BuyDiamondRed.SetActive(!m_BuyDiamond.activeSelf);
        m_BuyDiamondTotal.GetComponentInChildren<Text>().text = m_diamond.ToString("N0");
        if (m_diamond > PlayerData.Instance.Diamond)
        {
            m_BuyDiamondTotal.GetComponentInChildren<Text>().color = new Color(1, 0.45098f, 0.45098f, 1);
        }
        else
        {
            m_BuyDiamondTotal.GetComponentInChildren<Text>().color = new Color(0.35686f, 0.537255f, 0.67058f, 1);
        }

        m_RequireMoneyText.GetComponentInChildren<Text>().text = m_RequireMoney.ToString("N0");
        m_RequireDiamondText.GetComponentInChildren<Text>().text = m_RequireDiamond.ToString("N0");
        m_OptionalMoneyText.GetComponentInChildren<Text>().text = m_OptionalMoney.ToString("N0");
        m_OptionalDiamondText.GetComponentInChildren<Text>().text = m_OptionalDiamond.ToString("N0");

        m_RequireMoneyText.SetActive(m_RequireMoney > 0);
        m_RequireDiamondText.SetActive(m_RequireDiamond > 0);
        m_OptionalMoneyText.SetActive(m_OptionalMoney > 0);
        m_OptionalDiamondText.SetActive(m_OptionalDiamond > 0);

        m_BuyDiamondTotal.SetActive(m_diamond > 0);
        m_BuyMoneyTotal.SetActive(m_money > 0);
        // When both totals are zero, every total would be hidden, so the diamond button and its
        // total are forced visible.
        if (m_diamond <= 0 && m_money <= 0)
        {
            m_BuyDiamond.SetActive(true);
            m_BuyDiamondTotal.SetActive(true);
        }
    }

    /// <summary>
    /// Changes the back-button text only when no required grid is active. Otherwise the text set in
    /// Init stays.
    /// </summary>
    private void UpdateBack()
    {
        if (GetListCount(m_requireList) <= 0)
        {
            m_BackBtn.GetComponentInChildren<Text>().text = TextContentMeta.GetText(5066).Replace("\\n", "\n");
        }
    }

    /// <summary>
    /// Each loop only checks whether any grid in the pool is active and stops at the first one, so
    /// each count ends at 0 or 1. A section with no active grid shows its placeholder object and
    /// hides its grid list.
    /// </summary>
    private void UpdateNoGridText()
    {
        int requireCount = 0;
        for (int i = 0; i < m_requireList.Count; i++)
        {
            if (m_requireList[i].gameObject.activeSelf)
            {
                requireCount++;
                break;
            }
        }
        int optionalCount = 0;
        for (int i = 0; i < m_optionalList.Count; i++)
        {
            if (m_optionalList[i].gameObject.activeSelf)
            {
                optionalCount++;
                break;
            }
        }

        m_NoRequireItemsGrid.SetActive(requireCount == 0);
        m_NoOptionalItemsGrid.SetActive(optionalCount == 0);
        m_RequireItemsGridList.SetActive(!m_NoRequireItemsGrid.activeSelf);
        m_OptionalItemsGridList.SetActive(!m_NoOptionalItemsGrid.activeSelf);
    }

    public void Close()
    {
        MusicManager.Instance.PlayClose();
        GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }

    /// <summary>
    /// Subtracts the prices of the grid's item from the combined totals, after asking the view to
    /// refresh its furniture list.
    /// </summary>
    public void BuyOne(UnPurchasedItemsGrid grid)
    {
        m_view.UpdateFurnitureList();
        FurnitureMeta furnitureMeta = FurnitureMeta.Get(grid.m_id);
        
        m_money -= furnitureMeta.PriceDollar1;
        m_diamond -= furnitureMeta.PriceDiamond1;
        // Zero or below in both currencies counts as fully paid. All grids are hidden, every total
        // is zeroed, the views are refreshed, and the popup hides before FinishMission is called.
        if (m_money <= 0 && m_diamond <= 0)
        {
            ClearList();
            m_money = 0;
            m_diamond = 0;
            m_RequireMoney = 0;
            m_RequireDiamond = 0;
            m_OptionalMoney = 0;
            m_OptionalDiamond = 0;
            UpdateMoney();
            UpdateBack();

            m_view.UpdateSlotList();
            m_view.UpdateFurnitureList();
            GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
            m_view.FinishMission();
            return;
        }
        else
        {
            // Equals finds which pool holds the grid, so that only that section's subtotal
            // shrinks.
            foreach (UnPurchasedItemsGrid item in m_requireList)
            {
                if (item.Equals(grid))
                {
                    m_RequireMoney -= furnitureMeta.PriceDollar1;
                    m_RequireDiamond -= furnitureMeta.PriceDiamond1;
                    break;
                }
            }
            foreach (UnPurchasedItemsGrid item in m_optionalList)
            {
                if (item.Equals(grid))
                {
                    m_OptionalMoney -= furnitureMeta.PriceDollar1;
                    m_OptionalDiamond -= furnitureMeta.PriceDiamond1;
                    break;
                }
            }
            UpdateNoGridText();
            UpdateMoney();
            UpdateBack();
            m_view.UpdateSlotList();
            m_view.UpdateFurnitureList();
        }
    }

    private int GetListCount(List<UnPurchasedItemsGrid> ItemList)
    {
        int count = 0;
        for (int i = 0; i < ItemList.Count; i++)
        {
            if (ItemList[i].gameObject.activeSelf)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Hides every grid in both pools. The totals are left for the caller to reset.
    /// </summary>
    public void ClearList()
    {
        for (int i = 0; i < m_requireList.Count; i++)
        {
            m_requireList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < m_optionalList.Count; i++)
        {
            m_optionalList[i].gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Serializes the shop type and ids to JSON and sends them through NetworkClient under the
	/// given request name. BuyFitmentSuccess handles the reply.
	/// </summary>
	private void BuyFitment(int ShopType, List<long> Ids, string UserId, string FaceName)
	{
        DealInfoReceive receiveData = new DealInfoReceive()
        {
            shopType = ShopType,
            ids = Ids
        };
		string senddata = JsonUtility.ToJson(receiveData);
		NetworkClient.Instance.NetworkRequest(UserId, FaceName, senddata, BuyFitmentSuccess);
    }

    private void BuyFitmentSuccess(BackBean ReceiveData)
    {
        // A failed request returns without touching totals or grids, so the popup stays open
        // unchanged.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }
        DealInfoBack _buyReceivedata = JsonUtility.FromJson<DealInfoBack>(ReceiveData.backStr);

        // Applies the reply's reward additions and deductions to PlayerData, then resets and
        // closes the popup much as BuyOne does once everything is paid.
        PlayerData.Instance.ReceiveRewardBackdata(_buyReceivedata.addReward, _buyReceivedata.delReward);
        UpdateNoGridText();
        ClearList();
        m_money = 0;
        m_diamond = 0;
        m_RequireMoney = 0;
        m_RequireDiamond = 0;
        m_OptionalMoney = 0;
        m_OptionalDiamond = 0;
        UpdateMoney();
        UpdateBack();

        m_view.UpdateSlotList();
        m_view.UpdateFurnitureList();
        GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        m_view.FinishMission();
    }

    /// <summary>
    /// Checks diamonds before money, so when both are short only the diamond popup appears. Its
    /// confirm action opens the pay panel on the diamond tab, and a money shortfall opens it on the
    /// cash tab instead.
    /// </summary>
    public void BuyAll()
    {
        MusicManager.Instance.PlayPress();
        if (m_diamond > PlayerData.Instance.Diamond)
        {

            GameObject _popup = PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnDiamondsToggle(true);
            });
        }
        else if (m_money > PlayerData.Instance.Money)
        {
            GameObject _popup = PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnCashToggle(true);
            });
        }
        else
        {
            // Collects the ids of active grids from both sections in pool order. If none are
            // active, no request is sent.
            List<long> Ids = new List<long>();
            for (int i = 0; i < m_requireList.Count; i++)
            {
                if (m_requireList[i].gameObject.activeSelf)
                {
                    long _g = m_requireList[i].m_id;
                    Ids.Add(_g);
                }
            }
            for (int i = 0; i < m_optionalList.Count; i++)
            {
                if (m_optionalList[i].gameObject.activeSelf)
                {
                    long _g = m_optionalList[i].m_id;
                    Ids.Add(_g);
                }
            }
            if (Ids.Count > 0)
            {
                BuyFitment(4, Ids, PlayerData.Instance.UserId.ToString(), "buy_some");
            }
            else
            {
                return;
            }
        }

    }

    /// <summary>
    /// If any required grid is still active, the popup only closes. Otherwise it also clears the
    /// view's pending optional purchases and continues finishing the mission.
    /// </summary>
    public void Continue()
    {
        MusicManager.Instance.PlayPress();
        for (int i = 0; i < m_requireList.Count; i++)
        {
            if (m_requireList[i].gameObject.activeSelf)
            {
                GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
                return;
            }
        }
        GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
        m_view.ClearNeadPurchaseOptional();
        m_view.ContinueFinishMission();
    }
}
