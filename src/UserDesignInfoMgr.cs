/*
 * Shows the detail panel for one design. Init stores the player and design and resets both scroll
 * panels. It starts async downloads of the design picture and, if a player is given, their photo,
 * then fills in the mission name, a rating or remaining-vote-time label, and one item cell per
 * stock entry. FbShareDesigned shares the stored pair, so Init has to run first. OnDisable passes
 * null to the texture manager's CancelTask.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class UserDesignInfoMgr : MonoBehaviour, IPanelUIBase {

    [SerializeField] private RectTransform MainPanel;
    [SerializeField] private RectTransform CellsPanel;
    [SerializeField] private GameObject CellPrefab;
    [SerializeField] private GameObject LoadingGo;
    [SerializeField] private RawImage WorksImage;
    [SerializeField] private Text MissionName;
    [SerializeField] private GameObject UserPhotoGO;
    [SerializeField] private RawImage UserPhoto;
    [SerializeField] private Text UserName;
    [SerializeField] private Image IconType;
    [SerializeField] private Text TextType;
    [SerializeField] private Button ShareBtn;
    [SerializeField] private Texture DefaultPhoto;
    [SerializeField] private Sprite StarSprite;
    [SerializeField] private Sprite AwaiteSprite;
    private PlayerBean MyUserInfo;
    private DesignBean MyWorksInfo;


    public void SkipShow() {
    }

    public void SkipHide() {
    }

    public void BackShow() {
    }

    public void BackHide() {
    }

    public void Init(PlayerBean UserInfo, DesignBean WorksInfo) {
        MyUserInfo = UserInfo;
        MyWorksInfo = WorksInfo;
        // Each Init sets y to 0 on both panels, so scrolled content returns to its starting
        // offset. The x value comes from localPosition, not anchoredPosition.
        MainPanel.anchoredPosition = new Vector2(MainPanel.localPosition.x, 0);
        CellsPanel.anchoredPosition = new Vector2(CellsPanel.localPosition.x, 0);
        LoadingGo.SetActive(true);
        WorksImage.gameObject.SetActive(false);
        // The loading indicator stays visible and the image stays hidden until this callback
        // supplies the texture.
        RemoteTextureManager.Instance.AddWorksPictureTask(WorksInfo.path, false, WorksImage.gameObject, (Texture2D MyTexture) => {
            WorksImage.gameObject.SetActive(true);
            WorksImage.texture = MyTexture;
            LoadingGo.SetActive(false);
        });

        // With no player, the name and photo are hidden. MyUserInfo stays null and is still passed
        // to the share call.
        if (UserInfo == null) {
            UserName.gameObject.SetActive(false);
            UserPhotoGO.SetActive(false);
        } else {
            UserName.gameObject.SetActive(true);
            UserPhotoGO.SetActive(true);
            // DefaultPhoto shows until the download callback replaces it.
            UserPhoto.texture = DefaultPhoto;
            RemoteTextureManager.Instance.AddUserPhotoTask(UserInfo.path, UserInfo.fbid, null, (Texture2D MyTexture) => {
                UserPhoto.texture = MyTexture;
            });
            UserName.text = UserInfo.name;
        }

        MissionName.text = MissionContentMeta.Get(MissionMeta.Get(WorksInfo.missionId).MissionNameId).TextContent;
        // The star rating shows once voting has ended, or always for the initial design mission.
        // The star value is in hundredths and capped at 5: 437 gives "4.37" and 620 gives "5.00".
        if (MissionTool.IsVoteEnd(MissionMeta.Get(WorksInfo.missionId)) || WorksInfo.missionId == DesignEnteredPanel.Init_Design_Missionid) {
            IconType.sprite = StarSprite;
            TextType.text = (WorksInfo.star / 100f >= 5f ? 5f : WorksInfo.star / 100f).ToString("F2");
        } else {
            IconType.sprite = AwaiteSprite;
            // The remaining vote time is taken as seconds. 200000 s is about 2.3 days and shows
            // "2" with text 6203. 5400 s is 1.5 h and shows "1" with text 6206. Anything under two
            // minutes, including zero, shows "1" with text 6207.
            var MyTimeSpan = new TimeSpan(MissionTool.GetVoteTimeRemaining(MissionMeta.Get(WorksInfo.missionId)) * TimeSpan.TicksPerSecond);
            if (MyTimeSpan.TotalDays >= 2) {
                TextType.text = Math.Floor(MyTimeSpan.TotalDays) + TextContentMeta.GetText(6203);
            } else if (MyTimeSpan.TotalDays >= 1) {
                TextType.text = "1" + TextContentMeta.GetText(6202);
            } else if (MyTimeSpan.TotalHours >= 2) {
                TextType.text = Math.Floor(MyTimeSpan.TotalHours) + TextContentMeta.GetText(6204);
            } else if (MyTimeSpan.TotalHours >= 1) {
                TextType.text = "1" + TextContentMeta.GetText(6206);
            } else if (MyTimeSpan.TotalMinutes >= 2) {
                TextType.text = Math.Floor(MyTimeSpan.TotalMinutes) + TextContentMeta.GetText(6205);
            } else {
                TextType.text = "1" + TextContentMeta.GetText(6207);
            }
        }

        // Items are grouped by furniture type and then ordered by item id inside each type.
        var WorksCellDataList = WorksInfo.items.OrderBy(Current => FurnitureMeta.Get(Current.itemId).FurnitureTypeId).ThenBy(Current => Current.itemId).ToList();
        InitCell(WorksCellDataList);
    }

    private void InitCell(List<StockBean> CellDataList) {
        int TotalNum = CellsPanel.childCount;
        int UsedNum = 0;
        // UsedNum ends equal to the list count. For an empty list it stays 0, so every old cell is
        // removed.
        for (int i = 0; i < CellDataList.Count; i++, UsedNum = i) {
            GameObject NewGo;
            if (i < TotalNum) {
                NewGo = CellsPanel.GetChild(i).gameObject;
            } else {
                // Extra cells are created only when the list is longer than the existing children.
                NewGo = Instantiate(CellPrefab, CellsPanel);
            }
            NewGo.GetComponent<InventoryGridCell>().Init(CellDataList[i], false, false);
        }

        // Leftover children are collected before any are destroyed. For example, with 5 old
        // children and 3 items, children 0 to 2 are reused and 3 and 4 are destroyed.
        var GoList = new List<GameObject>();
        for (; UsedNum < TotalNum; ++UsedNum) {
            GoList.Add(CellsPanel.GetChild(UsedNum).gameObject);
        }
        for (int i = 0; i < GoList.Count; ++i) {
            Destroy(GoList[i]);
        }
    }

    /// <summary>
    /// Click share button on design
    /// </summary>
    public void FbShareDesigned() {
        MusicManager.Instance.PlayPress();
        FBTools.Instance.FacebookShare(MyUserInfo, MyWorksInfo, null);
    }

    private void OnDisable() {
        // The null check lets the panel be disabled even when no texture manager instance exists.
        if (RemoteTextureManager.Instance != null) {
            RemoteTextureManager.Instance.CancelTask(null);
        }
    }
}
