/*
 * Drives a three-state buy button by cross-fading the CanvasGroup alpha of three stages:
 * buy-in-game, purchase and owned. A click on BuyInGame fades that stage out and fades Purchase
 * in. A click on Purchase checks the player's money and diamonds against the furniture's prices,
 * then either opens a top-up popup or sends a purchase request. A successful reply applies
 * rewards, fades Purchase out, shows Owned, refreshes the parent FitmentInfoMgr's count and fades
 * back to BuyInGame. Each stage starts the next as a nested coroutine, so the chain runs until
 * StopAllCoroutines, which the click handlers and ResetBuyBtn call first.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// Marks the class for XLua hotfix injection, so Lua code can replace its methods at runtime.
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class BuyButtonCtr : MonoBehaviour
{
    [SerializeField]
    private GameObject BuyInGame;
    [SerializeField]
    private GameObject Purchase;
    [SerializeField]
    private GameObject Owned;

    /// <summary>
    /// Fade and pause durations are in seconds. Each fade uses speed = 1 / duration, so 0.2 gives a
    /// rate of 5 alpha per second.
    /// </summary>
    private float ShowBuyInGameTime = 0.2f;
    private float HideBuyInGameTime = 0.2f;
    private float BuyInGameWaitTime = 0.2f;
    private float ShowPurchaseTime = 0.2f;
    private float HidePurchaseTime = 0.2f;
    private float PurchaseWaitTime = 0.2f;
    private float ShowOwnedTime = 0.2f;
    private float HideOwnedTime = 0.2f;
    /// <summary>
    /// How long Owned stays fully visible before the count refresh and fade-out.
    /// </summary>
    private float OwnedWaitTime = 0.4f;

    private CanvasGroup BuyInGameCG;
    private CanvasGroup PurchaseCG;
    private CanvasGroup OwnedCG;
    /// <summary>
    /// Holds the last parsed purchase reply. Awake creates it so that it is non-null before the
    /// first reply arrives.
    /// </summary>
    private DealInfoBack dealInfoReceive;

    private void Awake()
    {
        BuyInGameCG = BuyInGame.GetComponent<CanvasGroup>();
        PurchaseCG = Purchase.GetComponent<CanvasGroup>();
        OwnedCG = Owned.GetComponent<CanvasGroup>();
        dealInfoReceive = new DealInfoBack();
        // RemoveAllListeners clears only listeners added at runtime, so each button ends up with a
        // single runtime handler from this script.
        BuyInGame.GetComponent<Button>().onClick.RemoveAllListeners();
        BuyInGame.GetComponent<Button>().onClick.AddListener(BuyInGameBtnOnClick);
        Purchase.GetComponent<Button>().onClick.RemoveAllListeners();
        Purchase.GetComponent<Button>().onClick.AddListener(PurchaseBtnOnClick);
    }

    /// <summary>
    /// Stops any running fade chain, then shows BuyInGame fully opaque and clickable, with Purchase
    /// and Owned hidden.
    /// </summary>
    public void ResetBuyBtn()
    {
        StopAllCoroutines();
        BuyInGameCG.alpha = 1f;
        BuyInGame.GetComponent<Button>().interactable = true;
        BuyInGame.SetActive(true);
        Purchase.SetActive(false);
        Owned.SetActive(false);
    }

    private void BuyFitment(int ShopId, int ShopType, string UserId, string FaceName)
    {
        DealInfoReceive dealInfo = new DealInfoReceive { shopId = ShopId, shopType = ShopType };
        string json = JsonUtility.ToJson(dealInfo);
        // The reply is handled asynchronously by BuyFitmentSuccess.
        NetworkClient.Instance.NetworkRequest(UserId, FaceName, json, BuyFitmentSuccess);
    }

    private void BuyFitmentSuccess(BackBean ReceiveData)
    {
        // On a failed request nothing changes, so the Purchase button stays non-interactable as
        // PurchaseButtonDown left it.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
        {
            return;
        }
        dealInfoReceive = JsonUtility.FromJson<DealInfoBack>(ReceiveData.backStr);
        // Rewards are applied before the sender count is refreshed and the fade to Owned starts.
        PlayerData.Instance.ReceiveRewardBackdata(dealInfoReceive.addReward, dealInfoReceive.delReward);
        GetComponentInParent<FitmentInfoMgr>().UpdateSenderCount();
        StartCoroutine(HidePurchase());
    }

    private void BuyInGameBtnOnClick()
    {
        // Stopping first keeps an already running fade chain from animating alongside the new one.
        StopAllCoroutines();
        StartCoroutine(BuyInGameButtonDown());
        MusicManager.Instance.PlayPress();
    }

    private void PurchaseBtnOnClick()
    {
        StopAllCoroutines();
        StartCoroutine(PurchaseButtonDown());
        MusicManager.Instance.PlayPress();
    }

    private IEnumerator ShowBuyInGame()
    {
        float time = 0f;
        float speed = 1f / ShowBuyInGameTime;
        BuyInGame.SetActive(true);
        while (true)
        {
            if (time < ShowBuyInGameTime)
            {
                // Alpha ramps linearly from 0. With a 0.2 s duration and speed 5, time 0.1 gives
                // alpha 0.5. Time grows by frame delta, while each step waits for a fixed update.
                BuyInGameCG.alpha = time * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // Once the fade is complete, this branch re-asserts full alpha and interactability
                // every frame and never finishes on its own.
                BuyInGameCG.alpha = 1f;
                BuyInGame.GetComponent<Button>().interactable = true;
                yield return null;
            }
        }
    }

    private IEnumerator BuyInGameButtonDown()
    {
        MusicManager.Instance.PlayPress();
        // The button is disabled at once so that a second click can't restart the sequence during
        // the wait.
        BuyInGame.GetComponent<Button>().interactable = false;
        yield return new WaitForSeconds(BuyInGameWaitTime);
        yield return StartCoroutine(HideBuyInGame());
    }

    private IEnumerator HideBuyInGame()
    {
        float time = 0f;
        float speed = 1f / HideBuyInGameTime;
        BuyInGame.GetComponent<Button>().interactable = false;
        while (true)
        {
            if (time < HideBuyInGameTime)
            {
                // Reverse ramp: at time 0.05 the alpha is (0.2 - 0.05) * 5 = 0.75.
                BuyInGameCG.alpha = (HideBuyInGameTime - time) * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                BuyInGame.SetActive(false);
                // Alpha is restored after deactivation so the object is opaque when next enabled.
                // Purchase starts from 0 before its fade-in.
                BuyInGameCG.alpha = 1f;
                PurchaseCG.alpha = 0f;
                // This coroutine waits here while ShowPurchase runs. ShowPurchase loops forever,
                // so the chain ends only through StopAllCoroutines.
                yield return StartCoroutine(ShowPurchase());
            }
        }
    }

    private IEnumerator ShowPurchase()
    {
        float time = 0f;
        float speed = 1f / ShowPurchaseTime;
        Purchase.SetActive(true);
        while (true)
        {
            if (time < ShowPurchaseTime)
            {
                PurchaseCG.alpha = time * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                PurchaseCG.alpha = 1f;
                Purchase.GetComponent<Button>().interactable = true;
                yield return null;
            }
        }
    }

    private IEnumerator PurchaseButtonDown()
    {
        MusicManager.Instance.PlayPress();
        FitmentInfoMgr fitmentInfo = GetComponentInParent<FitmentInfoMgr>();
        FurnitureMeta meta = FurnitureMeta.Get(fitmentInfo.m_FurnitureId);
        float money = PlayerData.Instance.Money;
        float diamond = PlayerData.Instance.Diamond;
        // Cash is checked before diamonds, so when both are short the popup leads to the cash tab.
        if (money < meta.PriceDollar1)
        {
            // The last argument is a callback that opens the pay panel through the parent MainUI
            // with the cash toggle on.
            PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnCashToggle(true);
            });
        }
        else if (diamond < meta.PriceDiamond1)
        {
            PopupMgr.Instance.ShowPopup(6001, 3008, 5006, 5005, null, () =>
            {
                GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnDiamondsToggle(true);
            });
        }
        else
        {
            // The request is sent only when both currencies suffice. Purchase stays disabled until
            // the reply starts HidePurchase.
            BuyFitment(fitmentInfo.m_FurnitureId, 2, PlayerData.Instance.UserId.ToString(), "buy_some");
            Purchase.GetComponent<Button>().interactable = false;
        }
        // Yields once, so this coroutine ends right after the checks. The network callback drives
        // the rest.
        yield return null;
    }

    private IEnumerator HidePurchase()
    {
        float time = 0f;
        float speed = 1f / HidePurchaseTime;
        Purchase.GetComponent<Button>().interactable = false;
        while (true)
        {
            if (time < HidePurchaseTime)
            {
                PurchaseCG.alpha = (HidePurchaseTime - time) * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // Same hand-off pattern as HideBuyInGame: deactivate, restore alpha, and start the
                // next stage from alpha 0.
                Purchase.SetActive(false);
                PurchaseCG.alpha = 1f;
                OwnedCG.alpha = 0f;
                yield return StartCoroutine(ShowOwned());
            }
        }
    }

    private IEnumerator ShowOwned()
    {
        float time = 0f;
        float speed = 1f / ShowOwnedTime;
        Owned.SetActive(true);
        while (true)
        {
            if (time < ShowOwnedTime)
            {
                OwnedCG.alpha = time * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                OwnedCG.alpha = 1f;
                // With Owned fully shown, CloseOwned pauses, refreshes the count and then fades
                // back to BuyInGame.
                yield return StartCoroutine(CloseOwned());
            }
        }
    }

    private IEnumerator CloseOwned()
    {
        yield return new WaitForSeconds(OwnedWaitTime);
        FitmentInfoMgr fitmentInfo = GetComponentInParent<FitmentInfoMgr>();
        // The count refreshes while Owned is still fully visible, before it fades out.
        fitmentInfo.UpdateCount();
        yield return StartCoroutine(HideOwned());
    }

    private IEnumerator HideOwned()
    {
        float time = 0f;
        float speed = 1f / HideOwnedTime;
        while (true)
        {
            if (time < ShowOwnedTime)
            {
                OwnedCG.alpha = (HideOwnedTime - time) * speed;
                time += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            else
            {
                Owned.SetActive(false);
                OwnedCG.alpha = 1f;
                // Fading BuyInGame back in completes the cycle, ready for the next purchase.
                yield return StartCoroutine(ShowBuyInGame());
            }
        }
    }
}
