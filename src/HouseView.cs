/*
 * Runs a house design screen for one mission. It downloads the mission's house asset bundle, sets
 * up the furniture slots and their bubbles, and renders the house through the bundle's own camera
 * into a RenderTexture shown in a RawImage. The player picks a slot with SelectSlot and then a
 * piece with SelectFurniture. Furniture bundles load one at a time through a queue and are cached
 * as prefabs, then instantiated and pushed toward the slot's alignment side by box casts, after
 * which mission conditions are recounted. Placed copies per furniture id are subtracted from
 * inventory to flag pieces that still need buying. Init must run first, because m_slot exists only
 * after InitOnHouseReady; UpdateHouseView saves the layout per mission and user to a JSON file,
 * which LoadDesignState replays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using DG.Tweening;
using XLua;

/// <summary>
/// The Hotfix attribute is XLua's marker that lets methods of this class be replaced from Lua at
/// runtime.
/// </summary>
[Hotfix]
public class HouseView : MonoBehaviour, IPanelUIBase
{
    /// <summary>
    /// When above zero, Start calls Init with this mission id and no finish callback.
    /// </summary>
    public int m_TestMissionId;
    /// <summary>
    /// When set, and GameGlobal.EnableCacheWWW is also on, the first furniture download goes
    /// through WWWFileCache instead of a plain WWW request.
    /// </summary>
    public bool m_FurnitureCache;

    /// <summary>
    /// House Top Section
    /// </summary>
    public RawImage m_HouseViewImage;

    // adjust ui position with bubbles
    public RectTransform m_HouseUI;
    /// <summary>
    /// Template cloned once per matched slot under m_HouseUI; UpdateHouseView destroys every other
    /// child of m_HouseUI but keeps this one and m_Lable0.
    /// </summary>
    public HouseViewBubble m_Bubble0;
    /// <summary>
    /// Template for purchase labels, cloned per slot that has a matching HouseViewLabel in the
    /// house's bubble canvas.
    /// </summary>
    public HouseViewLabel m_Lable0;

    /// <summary>
    /// House Bottom Section
    /// </summary>

    // mission info

    public Text m_MissionInfo;

    /// <summary>
    /// Active only when the mission has at least one real condition (see isNoTarget); its child
    /// Text shows "met/total", e.g. "1/2".
    /// </summary>
    public GameObject m_MissionProgress;

    /// <summary>
    /// Shown by UpdateMissionProgress only when every counted condition is met and every
    /// non-optional slot holds a loaded piece.
    /// </summary>
    public GameObject m_ButtonFinish;

    // furniture list
    public GameObject m_FurnitureList;

    /// <summary>
    /// Its content is tweened to the top when an empty slot is selected, and its normalized
    /// position is set by ScrollToFurnitureCo.
    /// </summary>
    public ScrollRect m_FurnitureListScroll;
    /// <summary>
    /// Owned list shows per-id counts from GetFurnitureCount, refreshed after each selection
    /// change.
    /// </summary>
    public FurnitureList m_FurnitureListOwned;
    public FurnitureList m_FurnitureListShop;
    /// <summary>
    /// Shown instead of the scroll view when both the owned and the shop list are empty.
    /// </summary>
    public GameObject m_FurnitureNotFound;

    // type icons
    public TagList m_TagList;

    // furniture view
    public GameObject m_ButtonShow;

    // task describing
    public GameObject m_DescProgress;

    public LayoutElement m_DescProgressHead;

    public LayoutElement m_DescProgressBottom;

    /// <summary>
    /// Indexed in step with the mission's Condition array; separator i - 1 sits before description
    /// i and is toggled with it.
    /// </summary>
    public ConditionDesc[] m_ConditionDesc;
    public GameObject[] m_ConditionSeparator;

    public GameObject m_ButtonEnterBottom;

    /// <summary>
    /// Shadow objects are shown and hide objects hidden while novice step 3 is unfinished; Init
    /// sets the reverse once that step is done.
    /// </summary>
    public GameObject[] m_ShadowArray;
    public GameObject[] m_HideArray;

    // timer
    public MissionCountDownCtrl m_CountDownCtrl;

    // class ---------------------------------------------------------------------------------------
    private class Slot
    {
        /// <summary>
        /// Per-index runtime state of one furniture slot, built in InitOnHouseReady and kept in
        /// m_slot until UpdateHouseView drops it.
        /// </summary>
        public HouseViewBubble m_bubble;
        public HouseViewLabel m_label;
        public FurnitureSlot m_slot;
        /// <summary>
        /// Instantiated furniture, created without a parent, so it must be destroyed on its own; it
        /// is null while its bundle is still loading.
        /// </summary>
        public GameObject m_furniture;
        /// <summary>
        /// Icon table entry for this slot index; PremiseIconId names another slot this one stands
        /// on, and TypesId lists the accepted furniture types.
        /// </summary>
        public TypeIconMeta.TypeIconSlot m_slotMeta;
        public bool NoShadow;
        /// <summary>
        /// Set as soon as a piece is picked, before its object exists, so meta set with m_furniture
        /// null means a load is pending.
        /// </summary>
        public FurnitureMeta m_furnitureMeta;
        /// <summary>
        /// True when the player had no spare copy of the piece when it was placed; UpdateSlotList
        /// clears it once inventory covers all placed copies.
        /// </summary>
        public bool m_needPurchase;
    }

    /// <summary>
    /// Queued furniture request made while another bundle load is running; taken from the front of
    /// m_loadingTaskList when that load ends.
    /// </summary>
    private class LoadingTask
    {
        public int m_slot;
        public FurnitureMeta m_meta;
    }

    /// <summary>
    /// Slot index and furniture id pair stored in the save file; the constructor reads
    /// s.m_furnitureMeta, so only slots with a piece may be passed in, as SaveDesignState ensures.
    /// </summary>
    [System.Serializable]
    private class SaveSlot
    {
        public int m_index;
        public int m_furnitureId;

        public SaveSlot(Slot s)
        {
            m_index = s.m_slot.m_index;
            m_furnitureId = s.m_furnitureMeta.FurnitureId;
        }
    }

    /// <summary>
    /// One saved layout, keyed by mission id and user id joined as strings, e.g. mission 12 and
    /// user 345 give "12345".
    /// </summary>
    [System.Serializable]
    private class SaveState
    {
        public string m_missionAndUserId;
        public SaveSlot[] m_slot;
    }

    /// <summary>
    /// Wrapper needed because Unity's JsonUtility cannot serialize a bare List at the top level,
    /// only an object holding one.
    /// </summary>
    [System.Serializable]
    public class Serialization<T>
    {
        [SerializeField]
        List<T> target;

        public Serialization(List<T> target)
        {
            this.target = target;
        }

        public List<T> ToList() { return target; }
    }

    // local attribute -----------------------------------------------------------------------------

    // web
    WWW m_houseWWW;
    /// <summary>
    /// Running house download; Init stops it before starting a new one.
    /// </summary>
    Coroutine m_houseCoroutine;

    // object
    GameObject m_houseObject;
    /// <summary>
    /// Active FurnitureSlot children of the house in hierarchy order. m_slot, keyed by slot index,
    /// can hold fewer entries, because slots missing from the icon table and duplicate indices are
    /// skipped.
    /// </summary>
    FurnitureSlot[] m_furnitureSlot;
    Dictionary<int, Slot> m_slot;

	//render
	RenderTexture m_rt;

    //mission
    MissionMeta m_missionMeta;
    /// <summary>
    /// Optional component on the house object; when its MissionScene is longer than 3 characters it
    /// replaces the mission's scene name for icon meta and bubbles.
    /// </summary>
    HomeSceneConfig hConfig;
    
    //HouseViewHint
    [SerializeField] GameObject maskPanel;

    /// <summary>
    /// FIFO queue of pending furniture loads; only one loadBuddleCo runs at a time, and
    /// m_loadingCoroutine is null when none is running.
    /// </summary>
    List<LoadingTask> m_loadingTaskList = new List<LoadingTask>();
    Coroutine m_loadingCoroutine;
    WWW m_www;
    /// <summary>
    /// Slot index of the running furniture download, reset to 0 when that load ends or fails.
    /// </summary>
    int m_currentLoadingSlot;

    /// <summary>
    /// Loaded furniture prefabs by furniture id, so picking the same piece again skips the
    /// download; m_furniturePrefabCacheIdList records insertion order for eviction.
    /// </summary>
    Dictionary<int, GameObject> m_furniturePrefabCache = new Dictionary<int, GameObject>();
    List<int> m_furniturePrefabCacheIdList = new List<int>();
    
    /// <summary>
    /// Met count per mission condition, filled by UpdateMissionProgress and passed to
    /// MissionPlayDetail.
    /// </summary>
    int[] m_conditionCount;
    bool m_conditionFinish;
    bool m_requireSlotFinish;
    /// <summary>
    /// Placed copies per furniture id, counting slots whose meta is set, including pieces still
    /// loading; GetFurnitureCount subtracts it from inventory.
    /// </summary>
    Dictionary<int, int> m_furnitureCount;

    /// <summary>
    /// Raised by one for each furniture object created, reset by Init and UpdateHouseView;
    /// FinishMission sends it for the first design mission.
    /// </summary>
    public int count { get; private set; }

    public int missionId { get; private set; }

    /// <summary>
    /// Cleared by SkipShow and set again by BackHide, which also tears the house down.
    /// </summary>
    public bool isRightExit { get; private set; }
    
    /// <summary>
    /// Camera found inside the house; kept disabled and rendered only on demand by UpdateView.
    /// </summary>
    public Camera m_camera { get; private set; }
    [SerializeField] GameObject finger;

    private void Awake()
    {
        count = 0;
        isRightExit = true;
    }

    public void SkipShow()
    {
        isRightExit = false;
    }

    public void SkipHide()
    {
    }

    /// <summary>
    /// Hides the tab bar again when the panel is shown after going back to it.
    /// </summary>
    public void BackShow()
    {
        this.GetComponentInParent<MainUI>().ShowTabBar(false);
    }

    public void BackHide()
    {
        isRightExit = true;
        UpdateHouseView();
    }

    void Start()
    {
        if (m_TestMissionId > 0)
        {
            Init(m_TestMissionId, null);
        }
    }

    /// <summary>
    /// Tears the house down. SaveDesignState must come first because it reads m_slot and
    /// m_missionMeta, which are cleared below.
    /// </summary>
    public void UpdateHouseView()
    {
        count = 0;

        SaveDesignState();

        // Stops the house load, the furniture load and any pending UpView, so nothing touches the
        // objects destroyed below.
        StopAllCoroutines();
        m_houseCoroutine = null;

        if (m_houseObject != null)
        {
            GameObject.Destroy(m_houseObject);
            m_houseObject = null;
        }

        m_furnitureSlot = null;
        if (m_slot != null)
        {
            // Furniture instances live at scene root, not under the house, so destroying the house
            // would leave them behind.
            foreach (var s in m_slot.Values)
            {
                if (s.m_furniture != null)
                {
                    GameObject.Destroy(s.m_furniture);
                }
            }

            m_slot = null;
        }

        m_missionMeta = null;

        m_HouseViewImage.texture = null;

        m_loadingTaskList.Clear();

        if (m_www != null)
        {
            m_www.Dispose();
            m_www = null;
        }
        m_currentLoadingSlot = 0;

        // Destroy is deferred to the end of the frame, so childCount stays stable while this loop
        // runs by index.
        for (int i = 0; i < m_HouseUI.childCount; i++)
        {
            var child = m_HouseUI.GetChild(i).gameObject;
            if (child != m_Bubble0.gameObject &&
                child != m_Lable0.gameObject)
            {
                GameObject.Destroy(child);
            }
        }
    }

    /// <summary>
    /// Starts a new house for the mission. If novice step 3 is unfinished, the meta of the first
    /// design mission is used whatever id is passed, while the missionId property keeps the
    /// argument.
    /// </summary>
    public void Init(int missionId, System.Action<bool> finishCallback)
    {
        if (missionId == DesignEnteredPanel.Init_Design_Missionid)
        {
            maskPanel.SetActive(true);
        }
        else
        {
            maskPanel.SetActive(false);
        }


        this.missionId = missionId;
        count = 0;
        m_TagList.m_view = this;
        m_TagList.gameObject.SetActive(false);
        m_TagList.m_TagSelector.SetActive(false);
        m_TagList.ClearClassTag();
        m_FurnitureList.SetActive(false);

        if (NoviceBootMgr.Instance.IsStepFinished(3) == false)
        {
            m_missionMeta = MissionMeta.Get(DesignEnteredPanel.Init_Design_Missionid);
            for (int i = 0; i < m_ShadowArray.Length; i++)
            {
                m_ShadowArray[i].SetActive(true);
            }

            for (int i = 0; i < m_HideArray.Length; i++)
            {
                m_HideArray[i].SetActive(false);
            }

        }
        else
        {
            m_missionMeta = MissionMeta.Get(missionId);
            for (int i = 0; i < m_ShadowArray.Length; i++)
            {
                m_ShadowArray[i].SetActive(false);
            }

            for (int i = 0; i < m_HideArray.Length; i++)
            {
                m_HideArray[i].SetActive(true);
            }
        }
        // isNoTarget reads m_missionMeta, so it must run after the branch above assigns it.
        m_MissionProgress.SetActive(!isNoTarget());

        if (m_houseCoroutine != null)
        {
            StopCoroutine(m_houseCoroutine);
        }

        // The coroutine runs until its first yield before returning, which comes before
        // InitOnHouseReady, so the arrays allocated below exist before they are used.
        m_houseCoroutine = StartCoroutine(loadHouseCo(finishCallback));

        m_conditionCount = new int[m_missionMeta.Condition.Length];
        m_furnitureCount = new Dictionary<int, int>();

        m_CountDownCtrl.Init(missionId);
    }

    /// <summary>
    /// True when no condition has a non-empty id list with a positive first id; e.g. conditions
    /// [[0], []] give true and [[0], [701]] give false. The loop stops at the first real one, so
    /// the count is only 0 or 1.
    /// </summary>
    public bool isNoTarget()
    {
        int count = 0;

        for (int i = 0; i < m_missionMeta.Condition.Length; i++)
        {
            if (m_missionMeta.Condition[i].ConditionId.Length > 0 &&
                m_missionMeta.Condition[i].ConditionId[0] > 0)
            {
                count++;
                break;
            }
        }

        return count <= 0;
    }

    /// <summary>
    /// Clears a slot's pick in one of three ways. The selected slot goes through
    /// SelectFurniture(0). The slot being downloaded has its request and coroutine stopped and the
    /// next queued task started. Any other slot loses its queued tasks and placed object. Needs
    /// m_slot.
    /// </summary>
    internal void CancelLoadFurniture(int slotIndex)
    {
        if (CurrentSlot == slotIndex)
        {
            SelectFurniture(0);
        }
        else if (m_currentLoadingSlot == slotIndex)
        {
            Slot s = null;
            if (m_slot.TryGetValue(slotIndex, out s))
            {
                m_loadingTaskList.RemoveAll(x => x.m_slot == slotIndex);
                if (m_www != null)
                {
                    m_www.Dispose();
                    m_www = null;
                }
                if (m_loadingCoroutine != null)
                {
                    StopCoroutine(m_loadingCoroutine);
                    m_loadingCoroutine = null;
                }
                if (s.m_furniture != null)
                {
                    s.m_furniture.SetActive(false);
                    Destroy(s.m_furniture);
                    s.m_furniture = null;
                }
                s.m_furnitureMeta = null;

                UpdateBuddleImage();

                // The stopped coroutine never reaches its own hand-off to the queue, so the next
                // task has to be started here.
                if (m_loadingTaskList.Count > 0)
                {
                    m_loadingCoroutine = StartCoroutine(loadBuddleCo(m_loadingTaskList[0].m_slot, m_loadingTaskList[0].m_meta));
                    m_loadingTaskList.RemoveAt(0);
                }
            }
        }
        else
        {
            m_loadingTaskList.RemoveAll(x => x.m_slot == slotIndex);
            Slot s = null;
            if (m_slot.TryGetValue(slotIndex, out s))
            {
                if (s.m_furniture != null)
                {
                    s.m_furniture.SetActive(false);
                    Destroy(s.m_furniture);
                    s.m_furniture = null;
                }
                s.m_furnitureMeta = null;

                UpdateBuddleImage();
            }
        }
    }

    /// <summary>
    /// Runs once the house object exists: sets the mission title, collects slots and the bubble
    /// canvas, clones bubbles and labels into screen UI, hooks up the camera, then places furniture
    /// and replays the saved layout.
    /// </summary>
    void InitOnHouseReady()
    {

        // Slots are about to be rebuilt, so any furniture download left over from the previous
        // house is dropped.
        if (m_www != null)
        {
            m_www.Dispose();
            m_www = null;
        }
        if (m_loadingCoroutine != null)
        {
            StopCoroutine(m_loadingCoroutine);
            m_loadingCoroutine = null;
        }

        var houseTransform = m_houseObject.transform;

        // set mission info
        var target = MissionTargetMeta.Get(m_missionMeta.TargetId);
        m_MissionInfo.text = (target != null) ? target.TargetName : string.Empty;

        // Titles longer than 35 characters keep the first 35 plus "...", e.g. a 40-character title
        // becomes 35 characters and the ellipsis.
        if(m_MissionInfo.text.Length>35)
        {
            m_MissionInfo.text = m_MissionInfo.text.Remove(35, m_MissionInfo.text.Length - 35) + "...";
        }

        // find working canvas
        Transform bubbleRoot = null;
        var slotList = new List<FurnitureSlot>();
        // Only direct children are scanned. Canvas children are hidden until one holding a
        // HouseViewBubble is found; after that, other canvases are treated like ordinary children
        // and become slots if active with a FurnitureSlot.
        for (var i = 0; i < houseTransform.childCount; i++)
        {
            var child = houseTransform.GetChild(i);
            if (bubbleRoot == null &&
                child.GetComponent<Canvas>() != null)
            {
                var bubble = child.GetComponentInChildren<HouseViewBubble>();
                if (bubble != null)
                {
                    bubbleRoot = bubble.transform.parent;
                }
                // The canvas only supplies bubble and label positions that are copied into
                // m_HouseUI, so it is hidden in the rendered house.
                child.gameObject.SetActive(false);
            }
            else if (child.gameObject.activeSelf)
            {
                var furnitureSlot = child.GetComponent<FurnitureSlot>();
                if (furnitureSlot != null)
                {
                    slotList.Add(furnitureSlot);
                }
            }
        }

        // A house with no bubble canvas is dropped, so the load reports failure.
        if (bubbleRoot == null)
        {
            GameObject.Destroy(m_houseObject);
            m_houseObject = null;
            return;
        }

        // load
        m_furnitureSlot = slotList.ToArray();
        m_slot = new Dictionary<int, Slot>();
        // The icon table must hold this scene, since its result is used without a null check when
        // building slots.
        var iconMeta = TypeIconMeta.GetFirstScene(m_missionMeta.MissionScene);

        if(hConfig != null && hConfig.MissionScene != null && hConfig.MissionScene.Length > 3) {
            Debug.Log("Warning!!! Home Scene Config is: " + hConfig.MissionScene);
            iconMeta = TypeIconMeta.GetFirstScene(hConfig.MissionScene);
        }


        foreach (var furnitureSlot in m_furnitureSlot)
        {
            var s = new Slot();
            s.m_slot = furnitureSlot;
            s.m_slotMeta = iconMeta.GetSlot(furnitureSlot.m_index);
            s.NoShadow = furnitureSlot.NoShadow;

            // A slot the icon table lacks is left out: it gets no bubble and takes no furniture.
            if (s.m_slotMeta == null) {
                Debug.Log("Warning!!! Type Icon Meta is Null and index is: " + furnitureSlot.m_index);
                continue;
            }

            // On a duplicate index the first FurnitureSlot keeps the entry and later ones are only
            // logged, so they never get a bubble or furniture.
            if (!m_slot.ContainsKey(furnitureSlot.m_index)){
                m_slot.Add(furnitureSlot.m_index, s);
            }else {
                m_slot.TryGetValue(furnitureSlot.m_index, out Slot slot);
                Debug.LogError($"Warning!!! FurnitureSlot Index 冲突 {furnitureSlot.m_index} {furnitureSlot.gameObject.name} {slot?.m_slot.gameObject.name }");
            }
        }

        // prepare bubble
        foreach (var source in bubbleRoot.GetComponentsInChildren<HouseViewBubble>(true))
        {
            Slot slot = null;
            if (m_slot.TryGetValue(source.m_index, out slot))
            {
                // The clone is initialised from the source bubble with the same scene name chosen
                // for the icon table above.
                var bubble = GameObject.Instantiate<HouseViewBubble>(m_Bubble0, m_HouseUI);
                if (hConfig != null &&
                hConfig.MissionScene != null &&
                hConfig.MissionScene.Length > 3)
                {
                    bubble.Init(source, this, hConfig.MissionScene);
                }
                else
                {
                    bubble.Init(source, this, m_missionMeta.MissionScene);
                }
                bubble.gameObject.SetActive(true);
                slot.m_bubble = bubble;
            }
        }

        // prepare label
        foreach (var source in bubbleRoot.GetComponentsInChildren<HouseViewLabel>(true))
        {
            Slot slot = null;
            if (m_slot.TryGetValue(source.m_index, out slot))
            {
                var label = GameObject.Instantiate<HouseViewLabel>(m_Lable0, m_HouseUI);
                label.Init(source);
                slot.m_label = label;
            }
            else
            {
                Debug.Log("Warning !!! Can't not find label in Furniture id is:" + source.m_index);
            }
        }

        // render camera
        m_camera = houseTransform.GetComponentInChildren<Camera>();
        var audioListener = m_camera.GetComponent<AudioListener>();
        if (audioListener != null)
        {
            audioListener.enabled = false;
        }
        m_camera.enabled = false;

        var layout = m_HouseViewImage.GetComponent<LayoutElement>();
        // The RenderTexture is created on the first house only and reused afterwards, sized from
        // the RawImage's preferred layout size with a 24-bit depth buffer and 8x anti-aliasing.
        if (m_rt == null)
        {
            m_rt = new RenderTexture((int)layout.preferredWidth, (int)layout.preferredHeight, 24);
            m_rt.antiAliasing = 8;
        }
        m_HouseViewImage.texture = m_rt;
        m_camera.targetTexture = m_rt;

        // Furniture is placed and drawn before LoadDesignState replays saved picks through
        // SelectSlot and SelectFurniture, which need m_slot, m_camera and the render target ready.
        ShowFurnitureUI(true);
        UpdateFurniturePlace();
        StartCoroutine(UpView());

        UpdateMissionProgress();

        LoadDesignState();
    }

    /// <summary>
    /// Waits until the end of the frame so positions set this frame are in place before the one-off
    /// render.
    /// </summary>
    IEnumerator UpView()
    {
        yield return new WaitForEndOfFrame();
        UpdateView();
    }

    /// <summary>
    /// Enabling, rendering and disabling the camera draws exactly one frame into m_rt, then bubble
    /// images are refreshed.
    /// </summary>
    void UpdateView()
    {
        if (m_camera != null)
        {
            m_camera.enabled = true;
            m_camera.Render();
            m_camera.enabled = false;
        }
        UpdateBuddleImage();
    }

    /// <summary>
    /// Index of the selected slot; values with no m_slot entry, such as the -1 used by
    /// LoadDesignState, mean no slot is selected.
    /// </summary>
    public int CurrentSlot { get; private set; }

    /// <summary>
    /// Selecting a known slot opens the tag and furniture lists filtered to the types of the slot's
    /// bubble; an unknown index closes them and clears the tags. Bubble images and progress are
    /// refreshed in both cases.
    /// </summary>
    public void SelectSlot(int index)
    {
        Slot slot = null;

        CurrentSlot = index;
        if (m_slot.TryGetValue(index, out slot))
        {
            m_FurnitureList.SetActive(true);
            m_TagList.gameObject.SetActive(true);
            m_TagList.SetTypes(slot.m_bubble.m_type);
            UpdateFurnitureList();

            if (slot.m_furniture == null)
            {
                // A slot without furniture tweens the list content back to the top over 0.1
                // seconds.
                m_FurnitureListScroll.GetComponent<ScrollRect>().content.DOLocalMoveY(0, 0.1f);
            }
        }
        else
        {
            m_FurnitureList.SetActive(false);
            m_TagList.gameObject.SetActive(false);
            m_TagList.SetTypes(null);
        }

        UpdateBuddleImage();

        UpdateMissionProgress();
    }

    /// <summary>
    /// Rebuilds both lists from the tag filter, with flags (true, false) for owned and (false,
    /// true) for shop, and highlights the selected slot's current piece.
    /// </summary>
    public void UpdateFurnitureList()
    {
        if (m_missionMeta == null)
        {
            return;
        }
        m_FurnitureListOwned.UpdateList(m_TagList.GetFurnitureMeta(true, false), this, true);
        m_FurnitureListOwned.UpdateSelected(CurrentFurnitureId);
        m_FurnitureListShop.UpdateList(m_TagList.GetFurnitureMeta(false, true), this, false);
        m_FurnitureListShop.UpdateSelected(CurrentFurnitureId);

        bool empty = m_FurnitureListOwned.IsEmpty && m_FurnitureListShop.IsEmpty;
        m_FurnitureListScroll.gameObject.SetActive(!empty);
        m_FurnitureNotFound.SetActive(empty);
    }

    /// <summary>
    /// Clears the purchase flag where inventory now covers all placed copies: owning 2 with 3
    /// placed gives 2 - 3 = -1, which stays flagged, and owning 3 gives 0, which clears it. Then
    /// re-places everything.
    /// </summary>
    public void UpdateSlotList()
    { 
        foreach (var c in m_slot.Values)
        {
            if (c.m_furniture != null && c.m_needPurchase)
            {
                c.m_needPurchase = GetFurnitureCount(c.m_furnitureMeta.FurnitureId) < 0;
            }
        }

        UpdateFurniturePlace();
    }

    /// <summary>
    /// After refreshing flags and lists, removes every placed piece still flagged for purchase,
    /// optional slot or not, leaving those slots empty, then re-places, redraws and recounts
    /// progress.
    /// </summary>
    public void ClearNeadPurchaseOptional()
    {
        UpdateSlotList();
        UpdateFurnitureList();

        foreach (var c in m_slot.Values)
        {
            if (c.m_needPurchase && c.m_furniture != null)
            {
                // The piece no longer stands here, so it no longer counts as a placed copy.
                m_furnitureCount[c.m_furnitureMeta.FurnitureId]--;
                c.m_furniture.SetActive(false);
                Destroy(c.m_furniture);
                c.m_furniture = null;
                c.m_furnitureMeta = null;
            }
        }

        UpdateFurniturePlace();
        StartCoroutine(UpView());
        UpdateMissionProgress();
    }

    /// <summary>
    /// Any flagged piece in a non-optional slot opens UnPurchasedItems and stops here; optional
    /// flagged pieces alone do not. Otherwise every picked piece is split by slot optionality and
    /// passed to DesignEnteredPanel with the render texture.
    /// </summary>
    public void ContinueFinishMission()
    {
        var furnitureToPurchase = new List<int>();
        var optionalFurnitureToPurchase = new List<int>();

        //collect the furnitures that do not exist and put in purchase table
        foreach (var c in m_slot.Values)
        {
            if (c.m_furnitureMeta != null && c.m_needPurchase)
            {
                if (TypeIconMeta.IsSlotOptional(c.m_slot.m_index))
                    optionalFurnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
                else
                    furnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
            }
        }
        if (furnitureToPurchase.Count > 0)
        {
            //there is any mandatory item needs to be purchased
            GetComponentInParent<MainUI>().ShowPopupPanel<UnPurchasedItems>().Init(furnitureToPurchase, optionalFurnitureToPurchase, this);
            return;
        }

        //collect all placed furniture and optional furniture
        foreach(var c in m_slot.Values)
        {
            if (c.m_furnitureMeta != null)
            {
                if (TypeIconMeta.IsSlotOptional(c.m_slot.m_index))
                    optionalFurnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
                else
                    furnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
            }
        }
        GetComponentInParent<MainUI>().ShowPopupPanel<DesignEnteredPanel>().Init(this, m_missionMeta.MissionId, m_rt, furnitureToPurchase.ToArray(), optionalFurnitureToPurchase.ToArray());
        NoviceBootMgr.Instance.ShowPopup(5);
    }

    /// <summary>
    /// Furniture id of the selected slot's pick, or 0 when no slot is selected or it holds nothing;
    /// a pick still loading already counts.
    /// </summary>
    public int CurrentFurnitureId
    {
        get
        {
            Slot slot = null;
            if (CurrentSlot > 0 && m_slot.TryGetValue(CurrentSlot, out slot))
            {
                if (slot.m_furnitureMeta != null)
                {
                    return slot.m_furnitureMeta.FurnitureId;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Puts a piece in the selected slot, or clears it when no meta is found. A known piece that
    /// does not fit is ignored. The piece comes from the prefab cache, a new download or the queue,
    /// and placed-copy counts for the old and new ids are then recounted.
    /// </summary>
    public void SelectFurniture(int furnitureId)
    {
        if (CurrentSlot > 0)
        {
            FurnitureMeta meta = FurnitureMeta.Get(furnitureId);
            if (meta != null)
            {
                if (!CanFurniturePlaceIn(CurrentSlot, meta))
                {
                    return;
                }
            }

            Slot slot = null;
            if (m_slot.TryGetValue(CurrentSlot, out slot))
            {
                int oldFurnitureId = slot.m_furnitureMeta != null ? slot.m_furnitureMeta.FurnitureId : 0;

                // find same old furniture and set as free
                if (slot.m_furnitureMeta != null && !slot.m_needPurchase)
                {
                    foreach (var c in m_slot.Values)
                    {
                        if (c.m_furnitureMeta != null && c.m_furnitureMeta.FurnitureId == slot.m_furnitureMeta.FurnitureId && c.m_needPurchase)
                        {
                            c.m_needPurchase = false;
                            break;
                        }
                    }
                }

                if (furnitureId > 0)
                {
                    // Evaluated before m_furnitureCount counts this new copy: owning 1 with none
                    // placed gives 1, so no flag; owning 1 with one placed elsewhere gives 0, so
                    // this slot needs buying.
                    slot.m_needPurchase = GetFurnitureCount(furnitureId) <= 0;
                }

                // Removes the old object and any pending load for this slot before the new meta is
                // stored.
                CancelLoadFurnitureTask(CurrentSlot);

                slot.m_furnitureMeta = meta;

                if (meta != null)
                {
                    UpdateBuddleImage();
                    slot.m_bubble.gameObject.SetActive(true);

                    GameObject prefab = null;
                    if (m_furniturePrefabCache.TryGetValue(meta.FurnitureId, out prefab))
                    {
                        count++;
                        CreateFurnitureObject(slot, meta, prefab);
                    }
                    else
                    {
                        // Only one download runs at a time; later picks wait in m_loadingTaskList
                        // until loadBuddleCo hands off to them.
                        if (m_loadingCoroutine == null)
                        {
                            m_loadingCoroutine = StartCoroutine(loadBuddleCo(CurrentSlot, meta));
                        }
                        else
                        {
                            LoadingTask task = new LoadingTask();
                            task.m_slot = CurrentSlot;
                            task.m_meta = meta;

                            m_loadingTaskList.Add(task);
                        }
                    }
                }
                else
                {
                    UpdateFurniturePlace();
                    StartCoroutine(UpView());

                    UpdateMissionProgress();
                }

                // Counts slots by meta rather than by object, so pending loads are included; e.g.
                // id 7 picked in slots 3 and 5 stores 2 for id 7.
                if (furnitureId > 0 || oldFurnitureId > 0)
                {
                    int oldFurnitureCount = 0;
                    int furnitureCount = 0;

                    foreach (var c in m_slot.Values)
                    {
                        if (c.m_furnitureMeta != null)
                        {
                            if (c.m_furnitureMeta.FurnitureId == oldFurnitureId)
                            {
                                oldFurnitureCount++;
                            }
                            if (c.m_furnitureMeta.FurnitureId == furnitureId)
                            {
                                furnitureCount++;
                            }
                        }
                    }

                    if (oldFurnitureId > 0)
                    {
                        m_furnitureCount[oldFurnitureId] = oldFurnitureCount;
                        m_FurnitureListOwned.UpdateFurnitureCount(oldFurnitureId, GetFurnitureCount(oldFurnitureId));
                    }
                    if (furnitureId > 0)
                    {
                        m_furnitureCount[furnitureId] = furnitureCount;
                        m_FurnitureListOwned.UpdateFurnitureCount(furnitureId, GetFurnitureCount(furnitureId));
                    }
                }
            }
        }

        // Both lists highlight the requested id even when the size check above rejected it.
        m_FurnitureListOwned.UpdateSelected(furnitureId);
        m_FurnitureListShop.UpdateSelected(furnitureId);
    }

    /// <summary>
    /// Drops queued tasks, the running download if it is for this slot, and the placed object.
    /// Unlike CancelLoadFurniture it keeps the meta and does not start the next queued task,
    /// because SelectFurniture sets the new meta and starts or queues its own load right after.
    /// </summary>
    private void CancelLoadFurnitureTask(int slotIndex)
    {
        Slot s = null;
        if (m_slot.TryGetValue(slotIndex, out s))
        {
            m_loadingTaskList.RemoveAll(x => x.m_slot == slotIndex);

            if (m_currentLoadingSlot == slotIndex)
            {
                if (m_www != null)
                {
                    m_www.Dispose();
                    m_www = null;
                }
                if (m_loadingCoroutine != null)
                {
                    StopCoroutine(m_loadingCoroutine);
                    m_loadingCoroutine = null;
                }
            }

            if (s.m_furniture != null)
            {
                s.m_furniture.SetActive(false);
                GameObject.Destroy(s.m_furniture);
                s.m_furniture = null;
            }
        }
    }

    /// <summary>
    /// The show button is always the inverse of the bubble overlay, and nothing changes when the
    /// state already matches.
    /// </summary>
    void ShowFurnitureUI(bool show)
    {
        if (show != m_HouseUI.gameObject.activeSelf)
        {
            m_HouseUI.gameObject.SetActive(show);
            m_ButtonShow.SetActive(!show);
        }
    }

    public void ShowFurnitureUIBtnOnClick(bool show)
    {
        if (show)
            MusicManager.Instance.PlayPress();
        else
            MusicManager.Instance.PlayClose();
        ShowFurnitureUI(show);
    }

    /// <summary>
    /// Chooses the bundle source: a one-shot local test file named in PlayerPrefs "TestScene", a
    /// streaming asset for the first design mission, or the house URL plus scene name. Reports
    /// success through finishCallback.
    /// </summary>
    IEnumerator loadHouseCo(System.Action<bool> finishCallback)
    {
        if (m_houseObject != null)
        {
            GameObject.Destroy(m_houseObject);
            m_houseObject = null;
        }
        if (m_houseWWW != null)
        {
            m_houseWWW.Dispose();
            m_houseWWW = null;
        }

        string url = ResourceURL.Instance.HouseUrl + m_missionMeta.MissionScene;
        string fileName = null;
        if (PlayerPrefs.HasKey("TestScene"))
        {
            fileName = PlayerPrefs.GetString("TestScene");
            m_houseWWW = new WWW("file:///" + fileName);

            //delete it for test once
            PlayerPrefs.DeleteKey("TestScene");
            PlayerPrefs.Save();
        }
        else if (m_missionMeta.MissionId == DesignEnteredPanel.Init_Design_Missionid)
        {
            m_houseWWW = StreamingAssetsManager.GetAsset("r01-0001");
        }
        else
        {
            m_houseWWW = new WWW(url);
        }


        // Stall watchdog: after 10 seconds without higher progress the request is recreated from
        // url, at most 6 times (retry 0 to 5), then waiting stops; any progress gain restarts the
        // 10 seconds.
        float time = Time.time;
        float progress = 0f;
        int retry = 0;

        // Yields once so Init can finish allocating its condition arrays before the loop and
        // InitOnHouseReady run.
        yield return null;
        while (!m_houseWWW.isDone)
        {
            if (Time.time > time + 10f)
            {
                var newP = m_houseWWW.progress;
                if (newP > progress)
                {
                    progress = newP;
                    time = Time.time;
                    yield return null;
                }
                else if (retry <= 5)
                {
                    m_houseWWW.Dispose();
                    m_houseWWW = new WWW(url);

                    time = Time.time;
                    progress = 0f;
                    retry = retry + 1;
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            else
                yield return null;
        }

        if (m_houseWWW.isDone &&
            m_houseWWW.bytesDownloaded > 0 &&
            m_houseWWW.assetBundle != null)
        {
            GameObject asset = null;

            if (fileName != null)
            {
                // A test bundle must contain a prefab named like the file itself; otherwise the
                // asset name is the mission scene.
                asset = m_houseWWW.assetBundle.LoadAsset<GameObject>(Path.GetFileName(fileName));
            }
            else
            {
                asset = m_houseWWW.assetBundle.LoadAsset<GameObject>(m_missionMeta.MissionScene);
            }

            if (asset != null)
            {
                m_houseObject = GameObject.Instantiate(asset);
                m_houseObject.SetActive(true);

                //test for local hosue map, add the HomeSceneConfig
                hConfig = m_houseObject.GetComponent<HomeSceneConfig>();

                // A test house without its own config gets one whose MissionScene is the file
                // name, so icon meta and bubbles use that name.
                if(fileName !=null && hConfig==null)
                {
                    hConfig = m_houseObject.AddComponent<HomeSceneConfig>();
                    hConfig.MissionScene = Path.GetFileName(fileName);
                }

                    // InitOnHouseReady destroys the house when no bubble canvas exists, which is
                    // why m_houseObject is checked again below.
                    InitOnHouseReady();
            }

            // Unload(false) frees the bundle but keeps the instantiated house and loaded assets
            // alive.
            m_houseWWW.assetBundle.Unload(false);
        }
        m_houseWWW.Dispose();
        m_houseWWW = null;

        m_houseCoroutine = null;

        if (m_houseObject != null)
            UpdateView();

        if (finishCallback != null)
        {
            // True only when the house survived InitOnHouseReady.
            finishCallback(m_houseObject != null);
        }

        // show it
        if (m_houseObject != null)
        {
            this.GetComponentInParent<MainUI>().ShowTabBar(false);
        }
    }

    /// <summary>
    /// Downloads one furniture bundle for a slot, instantiates it, caches the prefab, then starts
    /// the next queued task. Stalls of 5 seconds trigger up to 4 fresh plain downloads (retry 0 to
    /// 3), which bypass the file cache.
    /// </summary>
    IEnumerator loadBuddleCo(int slotIndex, FurnitureMeta meta)
    {
        Slot s = null;
        m_slot.TryGetValue(slotIndex, out s);

        m_currentLoadingSlot = slotIndex;
        if (m_FurnitureCache)
        {
            if (GameGlobal.EnableCacheWWW)
            {
                m_www = WWWFileCache.LoadFromCacheOrDownload(ResourceURL.Instance.FurnitureUrl + meta.Furniture3D, "FurnitureCache/" + meta.Furniture3D);
            }
            else
            {
                m_www = new WWW(ResourceURL.Instance.FurnitureUrl + meta.Furniture3D);
            }
        }
        else
        {
            m_www = new WWW(ResourceURL.Instance.FurnitureUrl + meta.Furniture3D);
        }
        Debug.Log("load furniture name is: " + meta.Furniture3D);

        // wait
        float time = Time.time;
        float progress = 0f;
        int retry = 0;

        while (!m_www.isDone)
        {
            if (Time.time > time + 5f)
            {
                var newP = m_www.progress;
                if (newP > progress)
                {
                    progress = newP;
                    time = Time.time;
                    yield return null;
                }
                else if (retry <= 3)
                {
                    m_www.Dispose();
                    m_www = new WWW(ResourceURL.Instance.FurnitureUrl + meta.Furniture3D);

                    time = Time.time;
                    progress = 0f;
                    retry = retry + 1;
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            else
                yield return null;
        }

        // Unlike the house load, a non-empty error string also counts as failure here.
        if (m_www.isDone &&
            string.IsNullOrEmpty(m_www.error) &&
            m_www.bytesDownloaded > 0 &&
            m_www.assetBundle != null)
        {
            if (GameGlobal.EnableCacheWWW)
            {
                WWWFileCache.SaveCache("FurnitureCache/" + meta.Furniture3D, m_www);
            }

            GameObject asset = null;


            asset = m_www.assetBundle.LoadAsset<GameObject>(meta.Furniture3D);
            if (asset != null)
            {
                count++;
                CreateFurnitureObject(s, meta, asset);
            }

            m_www.assetBundle.Unload(false);

            // Once more than 15 ids are cached, the 4 oldest are evicted: 16 entries drop to 12,
            // and the id added below makes 13.
            if (m_furniturePrefabCacheIdList.Count > 15)
            {
                for (int i = 0; i < 4; i++)
                {
                    int fid = m_furniturePrefabCacheIdList[0];
                    m_furniturePrefabCacheIdList.Remove(fid);
                    m_furniturePrefabCache.Remove(fid);
                }

                Debug.Log("remove furniturePrefabCache");
                Resources.UnloadUnusedAssets();
            }

            // Only a prefab that LoadAsset found is cached; a later pick of an id without one
            // loads its bundle again.
            if (asset != null)
            {
                m_furniturePrefabCache[meta.FurnitureId] = asset;
                m_furniturePrefabCacheIdList.Add(meta.FurnitureId);
            }
        }
        else
        {
            // A failed or timed-out download clears the slot's furniture and meta through the same
            // path as a player cancel. This load no longer counts as running, so the cancel neither
            // stops it nor starts the next task; both happen below.
            m_currentLoadingSlot = 0;
            CancelLoadFurniture(slotIndex);
        }
        // Runs after success and after failure, so the queue always advances and the request is
        // released.
        if (m_www != null)
        {
            m_www.Dispose();
        }
        m_www = null;
        m_currentLoadingSlot = 0;

        if (m_loadingTaskList.Count > 0)
        {
            m_loadingCoroutine = StartCoroutine(loadBuddleCo(m_loadingTaskList[0].m_slot, m_loadingTaskList[0].m_meta));
            m_loadingTaskList.RemoveAt(0);
        }
        else
        {
            m_loadingCoroutine = null;
        }

        // Clears purchase flags that inventory now covers and re-places all furniture.
        UpdateSlotList();
    }

    /// <summary>
    /// Instantiates a piece at scene root and tags it with a FurnitureObject holding slot index and
    /// furniture id, which the placement box casts read. Renderers move to layer 0 so the house
    /// camera draws them.
    /// </summary>
    private void CreateFurnitureObject(Slot slot, FurnitureMeta meta, GameObject prefab)
    {
        var go = GameObject.Instantiate<GameObject>(prefab);

        slot.m_furniture = go;
        go.AddComponent<FurnitureObject>().init(slot.m_slot.m_index, meta.FurnitureId);

        foreach (var r in go.GetComponentsInChildren<Renderer>())
            r.gameObject.layer = 0;

        // Only direct children's MeshRenderers lose shadow casting; deeper renderers keep it.
        if (slot.NoShadow)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild(i);
                var meshRenderer = child.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }

        // Every new piece changes positions, the render and condition counts, so all three are
        // refreshed.
        UpdateFurniturePlace();
        StartCoroutine(UpView());
        UpdateMissionProgress();
    }

    /// <summary>
    /// Checks footprint only: size x against slot width and z against slot length, ignoring height.
    /// E.g. a 1.2 x 0.8 piece fits a 2 x 1 slot but not a 1 x 1 slot. An unknown slot index returns
    /// false.
    /// </summary>
    public bool CanFurniturePlaceIn(int slotIndex, FurnitureMeta meta)
    {
        Slot s = null;
        if (!m_slot.TryGetValue(slotIndex, out s))
        {
            return false;
        }

        return meta.FurnitureSize.x <= s.m_slot.m_width &&
            meta.FurnitureSize.z <= s.m_slot.m_length;
    }

    /// <summary>
    /// Places one slot's piece. Call it in two passes: desktop false places every piece on the
    /// floor, and desktop true then stacks pieces whose slot has a premise slot on top of that
    /// slot's piece. The premise-based bubble and label positioning also happens in the second
    /// pass.
    /// </summary>
    void UpdateFurniturePlace(FurnitureSlot furnitureSlot, bool desktop)
    {
        int slotIndex = furnitureSlot.m_index;

        Slot slot = null;
        // A FurnitureSlot left out at setup (no icon table entry) has no slot here. A duplicate
        // index that was skipped during setup still resolves to the first slot registered under it.
        if (!m_slot.TryGetValue(slotIndex, out slot))
            return;
        
        Slot premise = null;

        // With the premise's piece present, bubble and label are moved between a base 0.4 above
        // the premise piece and its top; otherwise they follow the premise's bubble or reset.
        if (slot.m_slotMeta.PremiseIconId > 0 && desktop)
        {
            m_slot.TryGetValue(slot.m_slotMeta.PremiseIconId, out premise);
            if (premise!=null && premise.m_furniture != null)
            {
                // Top of the premise piece: its position plus its height, e.g. a table of height
                // 0.75 at y 0 gives y 0.75.
                var premiseTop = premise.m_furniture.transform.position + new Vector3(0f, premise.m_furnitureMeta.FurnitureSize.y, 0f);
                var premiseBase = premise.m_furniture.transform.position + new Vector3(0f, 0.4f, 0f);

                slot.m_bubble.adjustBasePosition(premiseBase, premiseTop, m_camera);
                if (slot.m_label != null)
                {
                    slot.m_label.adjustBasePosition(premiseBase, premiseTop, m_camera);
                }
            }
            else
            {
                if (premise != null)
                {
                    slot.m_bubble.adjustBasePosition(premise.m_bubble);
                }
                else
                {
                    slot.m_bubble.resetBasePosition();
                }
                if (slot.m_label != null)
                {
                    slot.m_label.resetBasePosition();
                }
            }
        }

        if (slot.m_furniture == null)
        {
            return;
        }

        var rotation = furnitureSlot.transform.rotation;
        var position = furnitureSlot.transform.position;
        

        // 对照家具一起动
        if (premise != null && desktop)
        {
            // A stacked piece sits at the premise piece's top with the slot's rotation and is
            // hidden while the premise slot is empty.
            if (premise.m_furniture != null)
            {
				slot.m_furniture.transform.position = premise.m_furniture.transform.position+new Vector3(0f, premise.m_furnitureMeta.FurnitureSize.y, 0f);
				slot.m_furniture.transform.rotation = rotation;
				slot.m_furniture.SetActive(true);
			}
			else
			{
				slot.m_furniture.SetActive(false);
			}
			return;
		}

        // In the desktop pass, slots without a loaded premise were already placed by the floor
        // pass and are left alone.
        if (desktop)
        {
            return;
        }

        slot.m_furniture.transform.rotation = rotation;

        // Centered slots skip the box casts and put the pivot exactly on the slot position.
        if (furnitureSlot.m_align == FurnitureSlot.EAlignment.Center)
        {
            slot.m_furniture.transform.position = position;
            slot.m_furniture.SetActive(true);
            return;
        }

		// all calculation probably should in world space
		var lift = new Vector3(0f, slot.m_furnitureMeta.FurnitureSize.y*0.5f, 0f);
		// halfSize is the half-extent of the furniture box. The offsets below are half the slot size
		// minus half the furniture size. For example, slot width 2 and furniture width 1.2 gives 1
		// - 0.6 = 0.4 toward the aligned side.
		var halfSize = slot.m_furnitureMeta.FurnitureSize * 0.5f;
		// y box cast is prone to fail, reduce y to 0.01f
		if (halfSize.y > 0.01f)
		{
			// E.g. a height of 1 gives a half height of 0.5, cast as 0.49.
			halfSize.y -= 0.01f;
		}

        // Center returned above; any other alignment value not listed leaves the offset at zero.
        Vector3 offset = Vector3.zero;
        switch (furnitureSlot.m_align)
        {
            case FurnitureSlot.EAlignment.Right:
                offset = furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x);
                break;

            case FurnitureSlot.EAlignment.RightFront:
                offset = (furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x)) + (furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z));
                break;

            case FurnitureSlot.EAlignment.Front:
                offset = furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z);
                break;

            case FurnitureSlot.EAlignment.LeftFront:
                offset = -(furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x)) + (furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z));
                break;

            case FurnitureSlot.EAlignment.Left:
                offset = -(furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x));
                break;

            case FurnitureSlot.EAlignment.LeftBack:
                offset = -(furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x)) - (furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z));
                break;

            case FurnitureSlot.EAlignment.Back:
                offset = -(furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z));
                break;

            case FurnitureSlot.EAlignment.RightBack:
                offset = (furnitureSlot.transform.right * (furnitureSlot.m_width * 0.5f - halfSize.x)) - (furnitureSlot.transform.forward * (furnitureSlot.m_length * 0.5f - halfSize.z));
                break;
        }

		// box cast toward the alignment side, stop at anything in the way
		var distance = offset.magnitude;

		// A zero offset means the piece exactly fills the slot along the aligned axis, so there is
		// nowhere to slide and it stays at the slot position.
		if (distance > Mathf.Epsilon)
		{
			var direction = offset / distance;
			var origin = position + lift;
            RaycastHit hitInfo;
            // First cast goes backward from the aligned side, opposite direction, to find how far back
            // the box can start without overlapping something. For example, with distance 0.6 and a hit
            // at 0.2, the start moves back by 0.2 and the sweep length becomes 0.8.
            if (Physics.BoxCast(origin, halfSize, -direction, out hitInfo, rotation, distance))
            {
                origin -= direction * hitInfo.distance;
                distance += hitInfo.distance;
            }
            else
            {
                // Nothing was hit behind, so the start moves back by the full offset and the sweep
                // doubles to cover the whole slot width in that direction.
                origin -= offset;
                distance += distance;
            }
            // Second cast sweeps toward the alignment side and stops at the first collider. The
            // furniture is placed flush against it, shifted down again by lift so the pivot stays on
            // the floor.
            if (Physics.BoxCast(origin, halfSize, direction, out hitInfo, rotation, distance))
            {
                var hitFurniture = hitInfo.collider.GetComponent<FurnitureObject>();
                if (hitFurniture != null)
                {
                    // give way to decor object
                    if (hitFurniture.m_slot == 201)
                    {
                        slot.m_furniture.transform.position = position + offset;
                    }
                    else
                    {
                        // Flush against the hit: the box center stops at the hit distance along
                        // the sweep, and lift is removed to bring the pivot back down.
                        slot.m_furniture.transform.position = origin + direction * hitInfo.distance - lift;
                    }
                }
                else
                {
                    slot.m_furniture.transform.position = origin + direction * hitInfo.distance - lift;
                }
            }
            else
            {
                slot.m_furniture.transform.position = position + offset;
            }
        }
		else
		{
            slot.m_furniture.transform.position = position + offset;
		}

		slot.m_furniture.SetActive(true);
    }


    /// <summary>
    /// Hides every piece first. SetActive(false) disables colliders, so during the floor pass a box
    /// cast only hits scene colliders and pieces already placed earlier in m_furnitureSlot order.
    /// The desktop pass runs second so premise pieces are in their final place.
    /// </summary>
    private void UpdateFurniturePlace()
    {
        foreach (var s in m_slot.Values)
        {
            if (s.m_furniture != null)
            {
                s.m_furniture.SetActive(false);
            }
        }

        for (int i = 0; i < m_furnitureSlot.Length; i++)
        {
            UpdateFurniturePlace(m_furnitureSlot[i], false);
        }

        // move desktop's position before it
        for (int i = 0; i < m_furnitureSlot.Length; i++)
        {
            UpdateFurniturePlace(m_furnitureSlot[i], true);
        }
        
        foreach(var s in m_slot.Values)
        {
            if (s.m_bubble != null)
            {
                // A bubble shows while its slot is empty or its piece is hidden; a label shows
                // only for a placed piece that still needs buying.
                s.m_bubble.gameObject.SetActive(s.m_furniture == null || s.m_furniture?.activeSelf == false);
                if(s.m_label != null)
                {
                    s.m_label.gameObject.SetActive(s.m_furniture != null && s.m_needPurchase);
                }
            }
        }
    }

    /// <summary>
    /// Sets each bubble's image from three flags (selected, premise slot filled, load pending) and
    /// each label's highlight from selected and flagged; a flagged label's visibility follows its
    /// piece's active state.
    /// </summary>
    private void UpdateBuddleImage()
    {
        // bubbles
        foreach (var s in m_slot.Values)
        {
            if (s.m_bubble != null)
            {
                bool hasPremise = false;
                if (s.m_slotMeta.PremiseIconId > 0)
                {
                    Slot premise = null;
                    if (m_slot.TryGetValue(s.m_slotMeta.PremiseIconId, out premise))
                    {
                        if (premise.m_furniture != null)
                        {
                            hasPremise = true;
                        }
                    }
                }
                s.m_bubble.UpdateImage(s.m_bubble.m_index == CurrentSlot , hasPremise,s.m_furnitureMeta != null && s.m_furniture == null);
            }
            if (s.m_label != null)
            {
                s.m_label.UpdateImage(s.m_label.m_index == CurrentSlot && s.m_needPurchase);

                if (s.m_furniture != null)
                {
                    if (s.m_needPurchase)
                        s.m_label.gameObject.SetActive(s.m_furniture.activeSelf);
                }
            }
        }
    }

    /// <summary>
    /// Counts conditions with a positive first id as the total. For each one, counts loaded pieces
    /// where every condition id matches the piece's type, brand, or one of its color, material,
    /// pattern or style ids, and compares the count with ConditionNum. Then updates finish and slot
    /// state, the progress text and the finish button.
    /// </summary>
    private void UpdateMissionProgress()
    {
        if (m_missionMeta == null)
        {
            return;
        }

        int count = 0;
        int total = 0;

        // condition count
        for (int i = 0; i < m_missionMeta.Condition.Length; i++)
        {
            if (m_missionMeta.Condition[i].ConditionId.Length > 0 &&
                m_missionMeta.Condition[i].ConditionId[0] > 0)
            {
                total++;
            }
        }

        for (int i = 0; i < m_ConditionDesc.Length; i++)
        {
            if (i < m_missionMeta.Condition.Length &&
                m_missionMeta.Condition[i].ConditionId.Length > 0 &&
                m_missionMeta.Condition[i].ConditionId[0] > 0)
            {
                m_ConditionDesc[i].gameObject.SetActive(true);
                if (i > 0 && i <= m_ConditionSeparator.Length)
                {
                    m_ConditionSeparator[i - 1].SetActive(true);
                }

                // count slots
                int conditionCount = 0;
                foreach (var s in m_slot.Values)
                {
                    if (s.m_furniture != null)
                    {
                        var all = true;

                        for (int j = 0; j < m_missionMeta.Condition[i].ConditionId.Length; j++)
                        {
                            var conditionId = m_missionMeta.Condition[i].ConditionId[j];
                            // E.g. ids [701, 12] are met by a piece of type 701 whose color list
                            // contains 12; a piece of type 701 without 12 anywhere is not.
                            if (s.m_furnitureMeta.FurnitureTypeId != conditionId &&
                                s.m_furnitureMeta.FurnitureBrandId != conditionId &&
                                Array.IndexOf(s.m_furnitureMeta.FurnitureColorId, conditionId) < 0 &&
                                Array.IndexOf(s.m_furnitureMeta.FurnitureMaterialId, conditionId) < 0 &&
                                Array.IndexOf(s.m_furnitureMeta.FurniturePatternId, conditionId) < 0 &&
                                Array.IndexOf(s.m_furnitureMeta.FurnitureStyleId, conditionId) < 0)
                            {
                                all = false;
                                break;
                            }
                        }

                        if (all)
                        {
                            conditionCount++;
                        }
                    }
                }

                m_ConditionDesc[i].UpdateCondition(
                    m_missionMeta.Condition[i].ConditionId,
                    conditionCount,
                    m_missionMeta.Condition[i].ConditionNum);

                m_conditionCount[i] = conditionCount;
                if (conditionCount >= m_missionMeta.Condition[i].ConditionNum)
                {
                    count++;
                }
            }
            else
            {
                m_ConditionDesc[i].gameObject.SetActive(false);
                if (i > 0 && i <= m_ConditionSeparator.Length)
                {
                    m_ConditionSeparator[i - 1].SetActive(false);
                }
            }
        }

        // With no conditions, total is 0, so the condition side counts as finished.
        m_conditionFinish = count >= total;

        // Only loaded objects count, so a required slot whose piece is still downloading keeps the
        // mission unfinished.
        m_requireSlotFinish = true;
        foreach (var s in m_slot.Values)
        {
            if (!TypeIconMeta.IsSlotOptional(s.m_slot.m_index) &&
                s.m_furniture == null)
            {
                m_requireSlotFinish = false;
                break;
            }
        }

        if (m_MissionProgress.activeSelf)
        {
            m_MissionProgress.GetComponentInChildren<Text>().text = string.Format("{0}/{1}", count, total);
        }
        m_ButtonFinish.SetActive(m_conditionFinish && m_requireSlotFinish);
        // The guide finger appears only on the first design mission, and only when the finish
        // button is shown.
        finger.SetActive(missionId ==DesignEnteredPanel.Init_Design_Missionid && m_conditionFinish && m_requireSlotFinish);

        m_DescProgress.SetActive(total > 0);
    }

    /// <summary>
    /// Like ContinueFinishMission, except that any flagged piece, optional or not, opens
    /// UnPurchasedItems; the first design mission also reports the created-object count.
    /// </summary>
    public void FinishMission()
    {
        var furnitureToPurchase = new List<int>();
        var optionalFurnitureToPurchase = new List<int>();

        //collect the furnitures that do not exist and put in purchase table
        foreach (var c in m_slot.Values)
        {
            if (c.m_furnitureMeta != null && c.m_needPurchase)
            {
                if (TypeIconMeta.IsSlotOptional(c.m_slot.m_index))
                    optionalFurnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
                else
                    furnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
            }
        }
        if (furnitureToPurchase.Count > 0 || optionalFurnitureToPurchase.Count > 0)
        {
            //there is any items needs to be purchased
            GetComponentInParent<MainUI>().ShowPopupPanel<UnPurchasedItems>().Init(furnitureToPurchase, optionalFurnitureToPurchase, this);
            return;
        }

        //collect all placed furniture and optional furniture
        foreach (var c in m_slot.Values)
        {
            if (c.m_furnitureMeta != null)
            {
                if (TypeIconMeta.IsSlotOptional(c.m_slot.m_index))
                    optionalFurnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
                else
                    furnitureToPurchase.Add(c.m_furnitureMeta.FurnitureId);
            }
        }
        GetComponentInParent<MainUI>().ShowPopupPanel<DesignEnteredPanel>().Init(this, m_missionMeta.MissionId, m_rt, furnitureToPurchase.ToArray(), optionalFurnitureToPurchase.ToArray());

        if (missionId == DesignEnteredPanel.Init_Design_Missionid)
        {
            SendInfo(count);
        }
        NoviceBootMgr.Instance.ShowPopup(5);
    }

    private void SendInfo(int count)
    {
        // E.g. count 3 gives tag 9527 + 30000 = 39527.
        GuideInfoReceive guideData = new GuideInfoReceive()
        {
            tag = 9527 + count * 10000,
            msg = "9527",
        };
        string sendData = JsonUtility.ToJson(guideData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", sendData, SendInfoBack);
    }

    private void SendInfoBack(BackBean ReceivetData)
    {
    }

    /// <summary>
    /// Copies the last frame drawn into m_rt into a new Texture2D, which the caller owns;
    /// RenderTexture.active is set back to null afterwards.
    /// </summary>
    public Texture2D SaveHouseImage()
    {
        RenderTexture.active = m_rt;
        Texture2D tex = new Texture2D(m_rt.width, m_rt.height);
        tex.ReadPixels(new Rect(0, 0, m_rt.width, m_rt.height), 0, 0);
        RenderTexture.active = null;
        return tex;
    }

    /// <summary>
    /// Turns the image from TextureUtility.CreateShareText into JPG bytes.
    /// </summary>
    public static byte[] SaveShareHouseImage(Texture2D tex)
    {
        Texture2D tex2d = TextureUtility.CreateShareText(tex);
        return tex2d.EncodeToJPG();
    }

    /// <summary>
    /// Jumps to a slot for a mission condition. A condition id above 600 selects the lowest-index
    /// slot accepting that type; otherwise slots are tried in index order for one that accepts some
    /// released piece matching every condition id. The ids below 600 then become filter tags.
    /// </summary>
    public void SelectMissionCondition(int index)
    {
        MusicManager.Instance.PlayPress();

        if (m_missionMeta == null || index < 0 || index >= m_missionMeta.Condition.Length)
        {
            return;
        }

        var condition = m_missionMeta.Condition[index];

        // get class, ignore brand
        var typeId = 0;
        for (int i = 0; i < condition.ConditionId.Length; i++)
        {
            if (condition.ConditionId[i] > 600)
            {
                typeId = condition.ConditionId[i];
                break;
            }
        }

        Slot target = null;
        if (typeId > 0)
        {
            //find the slot with the lowest index that accepts the class
            foreach (var s in m_slot.Values)
            {
                // The index check comes first, so after a match only lower-index slots are tested,
                // which leaves the lowest accepting index.
                if (target == null || s.m_slot.m_index < target.m_slot.m_index)
                {
                    if (Array.IndexOf(s.m_slotMeta.TypesId, typeId) >= 0)
                    {
                        target = s;
                    }
                }
            }
        }
        else
        {
            // find the first slot that has a matching furniture
            foreach (var s in m_slot.Values.OrderBy(x => x.m_slot.m_index))
            {
                var matched = false;
                // Built again for each slot tried; only furniture whose activate date has passed
                // on server time is considered.
                var shownFurniture = FurnitureMeta.GetAll().Where(Current => isShowDate(Current)).ToList();
                foreach (var furniture in shownFurniture)
                {
                    if (Array.IndexOf(s.m_slotMeta.TypesId, furniture.FurnitureTypeId) >= 0)
                    {
                        matched = true;

                        for (int i = 0; i < condition.ConditionId.Length; i++)
                        {
                            var conditionId = condition.ConditionId[i];
                            if (furniture.FurnitureBrandId != conditionId &&
                                Array.IndexOf(furniture.FurnitureColorId, conditionId) < 0 &&
                                Array.IndexOf(furniture.FurnitureMaterialId, conditionId) < 0 &&
                                Array.IndexOf(furniture.FurniturePatternId, conditionId) < 0 &&
                                Array.IndexOf(furniture.FurnitureStyleId, conditionId) < 0)
                            {
                                matched = false;
                                break;
                            }
                        }

                        if (matched)
                        {
                            break;
                        }
                    }
                }

                if (matched)
                {
                    target = s;
                    break;
                }
            }
        }

        if (target != null)
        {
            SelectSlot(target.m_slot.m_index);

            m_TagList.ClearClassTag();
            for (int i = 0; i < condition.ConditionId.Length; i++)
            {
                // An id of exactly 600 is neither used as a type above nor added as a tag here.
                if (condition.ConditionId[i] < 600)
                {
                    m_TagList.AddClassTag(condition.ConditionId[i]);
                }
            }
        }
    }

    /// <summary>
    /// ActivateDate is read as year-month-day at UTC midnight; the result is true once server time
    /// reaches that moment, including the same instant.
    /// </summary>
    private bool isShowDate(FurnitureMeta meta)
    {
        var now = NetworkClient.Instance.SystemTime;

        string[] activateDate = meta.ActivateDate.Split('-');
        DateTime date = new DateTime(int.Parse(activateDate[0]), int.Parse(activateDate[1]), int.Parse(activateDate[2]), 0, 0, 0, DateTimeKind.Utc);

        TimeSpan elapsed = now.Subtract(date);
        if (elapsed.TotalDays >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Checks stamina first and shows a top-up popup when short. A mission whose required slots
    /// count as filled while some pick is still loading gets a hint instead of the detail panel;
    /// otherwise MissionPlayDetail gets the condition counts and purchase flags. Purchase flags are
    /// refreshed afterwards.
    /// </summary>
    public void ShowMissionDetail()
    {
        MusicManager.Instance.PlayPress();
        finger.SetActive(false);

        if (PlayerData.Instance.Stamina < m_missionMeta.ConsumePower)
        {
            PopupMgr.Instance.ShowPopup(6001, 6192, 5052, 5061, null, () =>
            {
                GetComponentInParent<MainUI>().ShowPopupPanel<PayPopupMgr>().OnKeysToggle(true);
            });
            return;
        }

        bool optionalNeedPurchase = false;
        bool needPurchase = false;

        foreach (var c in m_slot.Values)
        {
            if (c.m_needPurchase && c.m_furnitureMeta != null)
            {
                if (TypeIconMeta.IsSlotOptional(c.m_slot.m_index))
                    optionalNeedPurchase = true;
                else
                    needPurchase = true;
            }
        }

        // Local check: false when any slot's pick is still downloading, unlike
        // m_requireSlotFinish, which tracks empty required slots.
        bool requireSlotFinish = true;
        foreach (var s in m_slot.Values)
        {
            if (s.m_furnitureMeta != null && s.m_furniture == null)
            {
                requireSlotFinish = false;
                break;
            }
        }

        if (m_requireSlotFinish && !requireSlotFinish)
        {

            //这里不能用气泡提示，改用NoticeBox提示
            LightHintMgr.Instance.ShowPopup(4014);
        }
        else
        {
            GetComponentInParent<MainUI>().ShowPopupPanel<MissionPlayDetail>().Init(this, m_missionMeta.MissionId, m_conditionCount, m_conditionFinish, m_requireSlotFinish, needPurchase, optionalNeedPurchase);
            if (missionId == DesignEnteredPanel.Init_Design_Missionid)
            {
                // On the first design mission the panel is watched so the guide finger can come
                // back when it closes.
                var panel = GetComponentInParent<MainUI>().ShowPopupPanel<MissionPlayDetail>().gameObject;
                StartCoroutine(CheckPanel(panel));
            }
        }
        UpdateSlotList();
    }

    /// <summary>
    /// Waits frame by frame until the panel is hidden, then one more frame. The finger is shown
    /// again only if DesignEnteredPanel did not open in the meantime.
    /// </summary>
    IEnumerator CheckPanel(GameObject panel)
    {
        yield return new WaitForEndOfFrame();
        while (panel.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        var designEntered = GetComponentInParent<MainUI>().GetComponentInChildren<DesignEnteredPanel>(true).gameObject;
        if (!designEntered.activeInHierarchy)
        {
            finger.SetActive(missionId == DesignEnteredPanel.Init_Design_Missionid && m_conditionFinish && m_requireSlotFinish);
        }

    }

    /// <summary>
    /// Spare copies: inventory count minus copies placed in this house. E.g. owning 2 with 3 placed
    /// gives -1. Needs m_furnitureCount, which Init creates.
    /// </summary>
    public int GetFurnitureCount(int id)
    {
        var backpack = PlayerData.Instance.GetInventory(id);
        int result = backpack.itemCount;

        int used;
        if (m_furnitureCount.TryGetValue(id, out used))
        {
            result -= used;
        }

        return result;
    }

    public void ScrollToFurniture(int id)
    {
        StartCoroutine(ScrollToFurnitureCo(id));
    }

    /// <summary>
    /// Waits one frame so the lists are laid out, then looks in the owned list before the shop
    /// list. E.g. content 1000 high, viewport 400 and the grid top at y -300 give (1000 - 300 -
    /// 400) / 600 = 0.5, clamped to 0..1.
    /// </summary>
    IEnumerator ScrollToFurnitureCo(int id)
    {
        yield return null;

        FurnitureGrid grid = m_FurnitureListOwned.findFurnitureGrid(id);
        if (grid == null)
        {
            grid = m_FurnitureListShop.findFurnitureGrid(id);
        }
        if (grid != null)
        {
            float containerHeight = (m_FurnitureListScroll.transform as RectTransform).rect.height;
            float contentHeight = m_FurnitureListScroll.content.rect.height;
            Bounds rb = RectTransformUtility.CalculateRelativeRectTransformBounds(m_FurnitureListScroll.content, grid.transform);
            m_FurnitureListScroll.verticalNormalizedPosition =
                Mathf.Clamp01((contentHeight + rb.max.y - containerHeight) / (contentHeight - containerHeight));
        }
    }

    /// <summary>
    /// Reads every saved layout keyed by mission and user. A missing file gives an empty
    /// dictionary, and so does any read or parse error, including a duplicate key thrown by Add,
    /// after logging the message.
    /// </summary>
    private Dictionary<string, SaveState> LoadDesignStateData()
    {
        if (File.Exists(Application.persistentDataPath + "/DesignStateSave"))
        {
            try
            {
                string json = File.ReadAllText(Application.persistentDataPath + "/DesignStateSave");
                var serialization = JsonUtility.FromJson<Serialization<SaveState>>(json);

                var states = new Dictionary<string, SaveState>();
                foreach (var item in serialization.ToList())
                    states.Add(item.m_missionAndUserId, item);

                return states;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return new Dictionary<string, SaveState>();
    }

    /// <summary>
    /// Rewrites the whole save file with all layouts wrapped in Serialization.
    /// </summary>
    private void SaveDesignStateData(Dictionary<string, SaveState> data)
    {
        var saveList = new List<SaveState>();
        foreach (var item in data.Values)
            saveList.Add(item);

        var serialization = new Serialization<SaveState>(saveList);
        string jsonString = JsonUtility.ToJson(serialization);//格式文本化
        File.WriteAllText(Application.persistentDataPath + "/DesignStateSave", jsonString);//创建并写入
    }

    /// <summary>
    /// Stores the slots whose meta is set, including picks still loading, under this mission and
    /// user, replacing any older entry; the other missions' entries are read back and written out
    /// unchanged.
    /// </summary>
    public void SaveDesignState()
    {
        if (m_missionMeta != null && m_slot != null)
        {
            SaveState state = new SaveState();
            state.m_missionAndUserId = "" + m_missionMeta.MissionId + PlayerData.Instance.UserId;
            state.m_slot = m_slot.Values.Where(s => s.m_furnitureMeta != null).Select(s => new SaveSlot(s)).ToArray();

            var allSaveData = LoadDesignStateData();

            allSaveData.Remove("" + m_missionMeta.MissionId + PlayerData.Instance.UserId);
            allSaveData.Add("" + m_missionMeta.MissionId + PlayerData.Instance.UserId, state);

            SaveDesignStateData(allSaveData);
        }

        return;
    }

    /// <summary>
    /// Replays each saved pair through SelectSlot and SelectFurniture, so the fit check, purchase
    /// flags, counts and loads apply as for a player pick. SelectSlot(-1) then closes the lists.
    /// With no saves at all, the prefab cache is emptied instead.
    /// </summary>
    public void LoadDesignState()
    {
        var saves = LoadDesignStateData();

        if (saves != null &&
             saves.Count > 0)
        {
            var found = saves.TryGetValue("" + m_missionMeta.MissionId + PlayerData.Instance.UserId, out SaveState state);
            if (found)
            {
                for (int i = 0; i < state.m_slot.Length; i++)
                {
                    SelectSlot(state.m_slot[i].m_index);
                    SelectFurniture(state.m_slot[i].m_furnitureId);
                }
            }
            SelectSlot(-1);
        }
        else
        {
            m_furniturePrefabCache.Clear();
        }
    }
}
