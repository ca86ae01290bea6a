/*
 * Switches the store panel between three tabs, new arrivals, brands and types, each driven by a
 * toggle, showing one manager and its header images at a time. SkipShow is the entry point: it
 * clears and rebuilds the new-arrivals list and rewires the toggles. Each toggle's interactable
 * flag marks whether its tab is already selected. The active tab is made non-interactable, so the
 * press sound plays only on a real switch, and turning a tab off restores the flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XLua;


[Hotfix]
public class StoreMgr : MonoBehaviour, IPanelUIBase
{
    [SerializeField]
    private Toggle NewArrivalsToggle;
    [SerializeField]
    private Toggle BrandToggle;
    [SerializeField]
    private Toggle TypeToggle;

    [SerializeField]
    private NewArrivalsMgr NewArrivals;
    [SerializeField]
    private BrandMgr Brand;
    [SerializeField]
    private TypeMgr Type;

    [SerializeField]
    private GameObject NewarrivalsImage;
    [SerializeField]
    private GameObject LeftImage;
    [SerializeField]
    private GameObject BrandImage;
    [SerializeField]
    private GameObject TypeImage;

    /// <summary>
    /// False while the new-arrivals tab is off, so scroll inertia is restored only once on return.
    /// </summary>
    private bool isShow = true;

    private void InitToggle()
    {
        // Listeners are removed first because SkipShow can run repeatedly and would otherwise
        // stack handlers.
        NewArrivalsToggle.onValueChanged.RemoveAllListeners();
        BrandToggle.onValueChanged.RemoveAllListeners();
        TypeToggle.onValueChanged.RemoveAllListeners();

        NewArrivalsToggle.onValueChanged.AddListener(OnNewArrivalsToggle);
        BrandToggle.onValueChanged.AddListener(OnBrandToggle);
        TypeToggle.onValueChanged.AddListener(OnTypeToggle);

        // Assigning isOn invokes the handlers only when the value changes. SkipShow has already
        // made the new-arrivals toggle non-interactable, so any call from here skips the press
        // sound.
        NewArrivalsToggle.isOn = true;
        BrandToggle.isOn = false;
        TypeToggle.isOn = false;
    }

    public void OnNewArrivalsToggle(bool isOn)
    {
        if(isOn == false)
        {
            isShow = false;
            NewArrivals.GetComponent<ScrollRect>().inertia = false;
            NewArrivalsToggle.interactable = true;
            return;
        }
        else
        {
            if(isShow == false)
            {
                isShow = true;
                NewArrivals.GetComponent<ScrollRect>().inertia = true;
            }
        }

        if (NewArrivalsToggle.interactable)
        {
            MusicManager.Instance.PlayPress();
        }

        SwitchToggle(StoreToggle.NEWARRIVALS);
        NewArrivalsToggle.interactable = false;
    }

    public void OnBrandToggle(bool isOn)
    {
        if (isOn == false)
        {
            // Tweens the brand list content back to y 0 over 0.1 s, so the list reopens at the
            // top.
            Brand.GetComponent<ScrollRect>().content.DOLocalMoveY(0, 0.1f);
            BrandToggle.interactable = true;
            return;
        }

        if (BrandToggle.interactable)
        {
            MusicManager.Instance.PlayPress();
        }

        // Brand and Type are reinitialised on every selection, whereas new arrivals is built in
        // SkipShow.
        Brand.Init();
        SwitchToggle(StoreToggle.BRAND);
        BrandToggle.interactable = false;
    }

    public void OnTypeToggle(bool isOn)
    {
        if (isOn == false)
        {
            Type.GetComponent<ScrollRect>().content.DOLocalMoveY(0, 0.1f);
            TypeToggle.interactable = true;
            return;
        }

        if (TypeToggle.interactable)
        {
            MusicManager.Instance.PlayPress();
        }

        Type.Init();
        SwitchToggle(StoreToggle.TYPE);
        TypeToggle.interactable = false;
    }

    private void SwitchToggle(StoreToggle ShowToggle)
    {
        // Exactly one manager is active; LeftImage goes with the new-arrivals tab.
        NewArrivals.gameObject.SetActive(ShowToggle == StoreToggle.NEWARRIVALS);
        NewarrivalsImage.SetActive(ShowToggle == StoreToggle.NEWARRIVALS);
        LeftImage.SetActive(ShowToggle == StoreToggle.NEWARRIVALS);

        Brand.gameObject.SetActive(ShowToggle == StoreToggle.BRAND);
        BrandImage.SetActive(ShowToggle == StoreToggle.BRAND);

        Type.gameObject.SetActive(ShowToggle == StoreToggle.TYPE);
        TypeImage.SetActive(ShowToggle == StoreToggle.TYPE);
    }

    public void BackHide()
    {
        
    }

    public void BackShow()
    {
    }

    public void SkipHide()
    {
    }

    public void SkipShow()
    {
        // RemoveAll clears the old panels and lists before InitToggle and Init rebuild them.
        NewArrivals.GetComponent<ScrollRect>().inertia = true;
        NewArrivalsToggle.interactable = false;
        NewArrivals.RemoveAll();
        isShow = true;
        InitToggle();
        NewArrivals.Init();
    }

    enum StoreToggle
    {
        NEWARRIVALS,
        BRAND,
        TYPE
    }
}
