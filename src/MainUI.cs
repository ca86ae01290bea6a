/*
 * Drives the main menu screen. It shows one of several main pages with its tab mark, stacks the
 * panels opened over it so Back or Escape can return through them, and opens popups outside that
 * stack. Currency, stamina and red-dot markers are refreshed from PlayerData and NetworkClient
 * events, which are subscribed in Start and removed in OnDestroy. Entering a mission loads a
 * HouseView with input disabled until its load callback runs, and a static flag set by the novice
 * guide blocks page changes and Back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class MainUI : MonoBehaviour
{
	public GameObject[] m_MainPage;
	public GameObject[] m_PageSelectMark;
	public GameObject m_BackButton;
	public GameObject m_TabBar;
	public Transform m_PopupRoot;
	public Transform m_PanelRoot;

	public Text m_Star;
	public Text m_Money;
	public Text m_Diamond;
	public Text m_Key;
    public GameObject[] CircleOfFriendsRed;
    public GameObject[] SelfDesignBlogRed;

    public HouseView m_HouseView;

    public GameObject addTexture;

    //UI栈的集合
	private List<GameObject> m_uiStack = new List<GameObject>();

    private EventSystem m_eventSystem;

    public delegate void FbLoginEventHandler();
    public static event FbLoginEventHandler FbLoginEvent;

    /// <summary>
    /// Shared by all instances. While it is false, GotoMainPage and NavigationBack only show a
    /// hint, and JudgeStep sets it false for novice step 3.
    /// </summary>
    public static bool CanGotoOtherPage = true;

    /// <summary>
    /// m_MainPage indexes passed to GotoMainPage.
    /// </summary>
    public static class PanelType
    {
        public const int RankSystem = 3;
    }

    // Use this for initialization
    void Start ()
    {
		// Page 2 opens first, and JudgeStep ties its novice check to this index.
		GotoMainPage( 2 );

        PlayerData.Instance.OnStarChange += new PlayerData.ChangedEventHandler(UpdateStar);
        PlayerData.Instance.OnMoneyChange += new PlayerData.ChangedEventHandler(UpdateMoney);
        PlayerData.Instance.OnDiamondChange += new PlayerData.ChangedEventHandler(UpdateDiamond);
        PlayerData.Instance.OnStaminaChange += new PlayerData.ChangedEventHandler(UpdateStamina);
        NetworkClient.Instance.RefreshRedPointEvent += new NetworkClient.RefreshRedPointEventHandler(RefreshRedPoint);

        // Fills the labels now so they show current values without waiting for a change event.
        UpdateStar();
        UpdateMoney();
        UpdateDiamond();
        UpdateStamina();
        RefreshRedPoint();

        m_eventSystem = EventSystem.current;

        // The static FbLoginEvent fires only when FBTools holds a non-empty LoginFbId and at least
        // one handler is subscribed.
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId) && FbLoginEvent != null)
            FbLoginEvent();

        PurchaserMgr.Instance.AgainVerify();
        LoginPopup();

        Resources.UnloadUnusedAssets();
        Debug.Log("MainUI UnloadUnusedAssets");
    }

	// Called when the MonoBehaviour will be destroyed
	void OnDestroy ()
	{
		// Removing a newly built delegate works because delegates to the same method on the same
		// target compare equal.
		PlayerData.Instance.OnStarChange	-= new PlayerData.ChangedEventHandler(UpdateStar);
		PlayerData.Instance.OnMoneyChange	-= new PlayerData.ChangedEventHandler(UpdateMoney);
		PlayerData.Instance.OnDiamondChange	-= new PlayerData.ChangedEventHandler(UpdateDiamond);
		PlayerData.Instance.OnStaminaChange	-= new PlayerData.ChangedEventHandler(UpdateStamina);
        if (NetworkClient.Instance != null)
            NetworkClient.Instance.RefreshRedPointEvent -= new NetworkClient.RefreshRedPointEventHandler(RefreshRedPoint);
    }

	void Update ()
	{
		// Escape acts as Back only while the back button is shown, and it does nothing if any
		// child of m_PopupRoot is active.
		if ( Input.GetKeyUp (KeyCode.Escape) && m_BackButton.activeSelf)
		{
			for ( int i = 0; i < m_PopupRoot.childCount; ++i)
			{
				if ( m_PopupRoot.GetChild(i).gameObject.activeSelf )
				{
					return;
				}
			}
			NavigationBack();
		}
    }

	void UpdateStar()
	{
		// Star is stored in hundredths, so 1234 shows as 12.34.
		m_Star.text = (PlayerData.Instance.Star / 100f).ToString("F2");
    }

	void UpdateMoney()
	{
		m_Money.text = string.Format("{0:N0}",PlayerData.Instance.Money);
		UpdateFontSize();
    }

	void UpdateDiamond()
	{
		m_Diamond.text = string.Format("{0:N0}",PlayerData.Instance.Diamond);
		UpdateFontSize();
    }

	void UpdateStamina()
	{
		// Shows current over maximum, for example 5/30, with the limit taken from UtilsConfig row
		// 1.
		m_Key.text = string.Format("{0:N0}",PlayerData.Instance.Stamina) + "/" + UtilsConfigMeta.Get(1).PowerLimit;
    }

	void UpdateFontSize()
	{
		// Counts raw digits with no group separators. Money 12345678 (8 digits) plus Diamond
		// 1234567 (7 digits) makes 15, so all four labels drop to size 36.
		if ((PlayerData.Instance.Money.ToString().Length + PlayerData.Instance.Diamond.ToString().Length) > 14)
		{
			m_Star.fontSize = 36;
			m_Money.fontSize = 36;
			m_Diamond.fontSize = 36;
			m_Key.fontSize = 36;
		}
		else
		{
			m_Star.fontSize = 38;
			m_Money.fontSize = 38;
			m_Diamond.fontSize = 38;
			m_Key.fontSize = 38;
		}
    }

	/*
		@ 进入对应主页
		@ 入参 ： int 枚举值
	*/
	public void GotoMainPage( int index )
	{
        if (!CanGotoOtherPage)
        {
            LightHintMgr.Instance.ShowPopup(PromptData.AchieveFoream);
            return;
        }

        MusicManager.Instance.PlayPress();
		//清空当前栈，并隐藏当前活动面板
		for ( int i = 0; i < m_uiStack.Count; ++i )
		{
            if (m_uiStack[i].activeSelf)
            {
                m_uiStack[i].SetActive(false);
                m_uiStack[i].GetComponent<IPanelUIBase>().BackHide();
            }
		}
		m_uiStack.Clear();

		// Null slots are skipped, and an index outside the array hides every page and leaves the
		// stack empty.
		for ( int i = 0; i < m_MainPage.Length; ++i)
		{
			if ( m_MainPage[i] != null)
			{
				if ( i == index)
				{
					m_MainPage[i].SetActive(true);
					m_MainPage[i].GetComponent<IPanelUIBase>().SkipShow();
				}
				else
				{
					m_MainPage[i].SetActive(false);
				}
			}
		}

		//设置页签状态
		for ( int i = 0; i < m_PageSelectMark.Length; ++i)
		{
			if ( m_PageSelectMark[i] != null)
			{
				m_PageSelectMark[i].SetActive( i == index ? true : false );
			}
		}

		if ( index >= 0 && index < m_MainPage.Length && m_MainPage[index] != null )
		{
		    //加入UI栈
		    m_uiStack.Add( m_MainPage[index]);
		}

		ShowBackButton(false);
		ShowTabBar(true);

        // Runs after WaitForEndOfFrame, once the frame showing the new page has finished.
        StartCoroutine(JudgeStep(index));
    }

    IEnumerator JudgeStep(int index)
    {
        yield return new WaitForEndOfFrame();
        // The step 3 popup appears only on page 2, when step 3 is unfinished and the stored step2
        // value is at least 1, and page changes are then locked.
        if (index == 2 && !NoviceBootMgr.Instance.IsStepFinished(3) && PlayerPrefs.GetFloat("step2") >= 1)
        {
            CanGotoOtherPage = false;
            NoviceBootMgr.Instance.ShowPopup(3);
        }
    }

    public void ShowBackButton( bool show )
	{
		m_BackButton.SetActive(show);
	}

	public void ShowTabBar( bool show )
	{
		m_TabBar.SetActive(show);
	}

	/*
		UI导航的返回协议
	*/
	public void NavigationBack()
	{
        if (!CanGotoOtherPage)
        {
            LightHintMgr.Instance.ShowPopup(PromptData.AchieveFoream);
            return;
        }
        MusicManager.Instance.PlayClose();
		//如果UI栈数大于1个，那么执行返回
		if (m_uiStack.Count > 1)
		{
			ShowBackButton( m_uiStack.Count > 2 );
			ShowTabBar(true);
			m_uiStack[m_uiStack.Count - 1].SetActive(false);
			m_uiStack[m_uiStack.Count - 1].GetComponent<IPanelUIBase>().BackHide();
			m_uiStack[m_uiStack.Count - 2].SetActive(true);
			m_uiStack[m_uiStack.Count - 2].GetComponent<IPanelUIBase>().BackShow();
			m_uiStack.RemoveAt(m_uiStack.Count - 1);
		}
	}

	public T ShowPanel<T>() where T : MonoBehaviour
	{
        // Searches the whole MainUI hierarchy, including inactive objects, and takes the first
        // match. A match outside m_PanelRoot is returned without being shown or stacked, and null
        // comes back when there is no match.
        T panel = GetComponentInChildren<T>(true);
		if ( panel != null && panel.transform.IsChildOf(m_PanelRoot) )
		{
			//展示返回按钮
			ShowBackButton(true);
			ShowTabBar(true);
			//将面板激活
			panel.gameObject.SetActive(true);
			panel.gameObject.GetComponent<IPanelUIBase>().SkipShow();
			//将面板的Transform移到最后
			panel.transform.SetAsLastSibling();
			// A panel already on top is shown again where it is, not hidden as the old top and
			// pushed a second time.
			if ( m_uiStack.Count > 0 && m_uiStack[m_uiStack.Count - 1] == panel.gameObject )
			{
				return panel;
			}
			//将其他所有面板关闭
			if ( m_uiStack.Count > 0 )
			{
				m_uiStack[m_uiStack.Count - 1].SetActive(false);
				m_uiStack[m_uiStack.Count - 1].GetComponent<IPanelUIBase>().SkipHide();
			}
			//将panel加入Stack
			m_uiStack.Add(panel.gameObject);
		}
		return panel;
	}

    /// <summary>
    /// Unlike ShowPanel&lt;T&gt;, this always hides the current top and pushes the panel, and it
    /// hides the back button when guideMission is true.
    /// </summary>
    public void ShowPanel(GameObject panel, bool guideMission = false)
    {
        if (panel != null && panel.transform.IsChildOf(m_PanelRoot))
        {
            //将其他所有面板关闭
            if (m_uiStack.Count > 0)
            {
                m_uiStack[m_uiStack.Count - 1].SetActive(false);
                m_uiStack[m_uiStack.Count - 1].GetComponent<IPanelUIBase>().SkipHide();
            }
            //展示返回按钮
            ShowBackButton(!guideMission);
            ShowTabBar(true);
            //将面板激活
            panel.SetActive(true);
            panel.GetComponent<IPanelUIBase>().SkipShow();
            //将panel加入Stack
            m_uiStack.Add(panel);
        }
    }

    /*
		展示活动面板
		活动面板：除去Popup，其余均属于活动面板
		在通过活动面板进入活动面板时，将保存当前活动面板
	*/
    public void EnterMission(int missionId)
    {
        // The initial design mission also shows novice popup 1 and ends the loading screen before
        // the room loads.
        if (missionId == DesignEnteredPanel.Init_Design_Missionid)
        {
            NoviceBootMgr.Instance.ShowPopup(1);
            addTexture.SetActive(false);
            LoadingCtrl.Instance.EndLoading();
        }

        // The view is active but scaled to zero, and input is off while Init loads, so nothing can
        // be seen or clicked until the callback runs.
        m_HouseView.gameObject.SetActive(true);
        m_HouseView.transform.localScale = Vector3.zero;
        m_eventSystem.enabled = false;
        if (!m_HouseView.isRightExit)
        {
            m_HouseView.UpdateHouseView();
        }
        m_HouseView.Init(missionId, (success) =>
        {
            // Input comes back in both outcomes. On failure the view is deactivated and never
            // stacked.
            m_eventSystem.enabled = true;
            if (success)
            {
                ShowPanel(m_HouseView.gameObject, missionId == DesignEnteredPanel.Init_Design_Missionid);
                m_HouseView.transform.localScale = Vector3.one;
                if (missionId == DesignEnteredPanel.Init_Design_Missionid)
                {
                    CoverMainPage.Instance.gameObject.SetActive(false);
                }
            }
            else
            {
                m_HouseView.gameObject.SetActive(false);
                Debug.Log("房间下载失败");
            }
        });
    }

    /*
		展示一个弹出窗口
		弹出窗口特点是屏蔽下方的Click事件
		并独立于ActivityPanel之外
		弹出窗口的数量不计数到UI栈中
	*/
    public T ShowPopupPanel<T>() where T : MonoBehaviour
	{
       // Only children of m_PopupRoot are searched, including inactive ones. Popups never go on
       // m_uiStack, so NavigationBack does not close them.
       T panel = m_PopupRoot.GetComponentInChildren<T>(true);
		if ( panel != null && panel.transform.IsChildOf(m_PopupRoot) )
		{
			panel.gameObject.SetActive(true);
			panel.transform.SetAsLastSibling();
		}
		return panel;
	}

    public void ShowPopupPanel(GameObject panel)
    {
        if (panel != null && panel.transform.IsChildOf(m_PopupRoot))
        {
            panel.gameObject.SetActive(true);
            panel.transform.SetAsLastSibling();
        }
    }

    public void HidePopupPanel(GameObject panel)
    {
        if (panel != null && panel.transform.IsChildOf(m_PopupRoot))
        {
            panel.gameObject.SetActive(false);
        }
    }

    /*
	 * 展示充值弹出窗口
	 */
    public void ShowPayPopup()
    {
        MusicManager.Instance.PlayPress();
        ShowPopupPanel<PayPopupMgr>();
    }

    /*
	 * 展示新手引导弹出窗口
	 */ 
    public void ShowHelpPopup()
    {
        MusicManager.Instance.PlayPress();
        // Init is called on the result directly, so a HelpMgr must exist under m_PopupRoot.
        ShowPopupPanel<HelpMgr>().Init();
    }

    private void LoginPopup()
    {
        // Until the stored step2 value reaches 1, the initial design mission opens instead of the
        // gift and check-in popups.
        if(PlayerPrefs.GetFloat("step2") < 1)
        {
            EnterMission(DesignEnteredPanel.Init_Design_Missionid);

            return;
        }

        if (NoviceBootMgr.Instance.IsStepFinished(3))
        {
            if (NetworkClient.Instance.IsGiftRed)
            {
                ShowPopupPanel<GiftPopupMgr>();
            }
            // Signs is indexed by day of month minus one, so on the 1st index 0 is checked, and a
            // 0 there opens the check-in popup.
            if (PlayerData.Instance.Signs[NetworkClient.Instance.SystemTime.Day - 1] == 0)
            {
                ShowPopupPanel<CheckinsSystem>();
            }
        }
    }

    private void RefreshRedPoint()
    {
        foreach (var item in CircleOfFriendsRed)
        {
            // Each friends-circle marker shows if either friends flag is set, and each blog marker
            // shows if the mail or bind flag is set.
            item.SetActive(NetworkClient.Instance.IsFriendsCircle || NetworkClient.Instance.IsSystemFriendsCircle);
        }
        foreach (var item in SelfDesignBlogRed)
        {
            item.SetActive(NetworkClient.Instance.IsMailRed || NetworkClient.Instance.IsBindRed);
        }
    }
}
