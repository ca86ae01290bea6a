/*
 * Controls the map page. Every SkipShow or BackShow calls Init, which re-initialises the site and
 * vote controls and rebinds the vote, check-in and gift buttons to open their panels. The gift
 * button's visibility follows NetworkClient's IsGiftRed flag. Awake subscribes to the red-point
 * event and applies the flag once, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MissionMapMgr : MonoBehaviour, IPanelUIBase
{
    [SerializeField] private MissionMapSiteCtrl SiteCtrl;
    [SerializeField] private MissionMapVoteCtrl VoteCtrl;
    [SerializeField] private Button VoteBtn;
    [SerializeField] private Button SignInBtn;
    [SerializeField] private Button GiftBtn;

    public void SkipShow()
    {
        Init();
    }

    public void SkipHide()
    {
    }

    public void BackShow()
    {
        Init();
    }
    public void BackHide()
    {

    }

    void Awake()
    {
        NetworkClient.Instance.RefreshRedPointEvent += RefreshGiftRed;
        RefreshGiftRed();
    }

    void OnDestroy()
    {
        // The client instance may already be gone during teardown, so the unsubscribe is skipped
        // then.
        if (NetworkClient.Instance != null)
        {
            NetworkClient.Instance.RefreshRedPointEvent -= RefreshGiftRed;
        }

    }

    public void Init()
    {
        SiteCtrl.Init();
        VoteCtrl.Init();

        // Clearing the listeners before adding keeps a single handler per button across repeated
        // shows.
        VoteBtn.onClick.RemoveAllListeners();
        VoteBtn.onClick.AddListener(SkipToVote);

        SignInBtn.onClick.RemoveAllListeners();
        SignInBtn.onClick.AddListener(SkipToSignIn);

        GiftBtn.onClick.RemoveAllListeners();
        GiftBtn.onClick.AddListener(SkipToGift);
    }

    void SkipToVote()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPanel<VoteMgr>();
    }

    void SkipToSignIn()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<CheckinsSystem>();
    }

    private void SkipToGift()
    {
        MusicManager.Instance.PlayPress();
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<GiftPopupMgr>();
    }

    private void RefreshGiftRed()
    {
        // When the flag is false, the gift button is hidden entirely rather than just losing a
        // marker.
        this.GiftBtn.gameObject.SetActive(NetworkClient.Instance.IsGiftRed);
    }

}
