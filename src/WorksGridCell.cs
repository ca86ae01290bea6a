/*
 * One grid tile for a design. Init stores the player and design, loads the design picture behind a
 * loading indicator, and shows either the star rating or the remaining vote time, using the same
 * bands as UserDesignInfoMgr. Its button opens the UserDesignInfoMgr panel through the parent
 * MainUI and hands it the stored pair. OnDestroy passes the image's GameObject to CancelTask.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class WorksGridCell : MonoBehaviour {

    [SerializeField] private GameObject LoadingGo;
    [SerializeField] private RawImage WorksImage;
    [SerializeField] private Image IconType;
    [SerializeField] private Text TextType;
    [SerializeField] private Button SkipBtn;
    [SerializeField] private Sprite AwaiteSprite;
    [SerializeField] private Sprite StarSprite;
    private DesignBean MyWorks;
    private PlayerBean MyUserInfo;

    /// <param name="UserInfo">User info</param>
    /// <param name="Works">Designed furniture</param>
    public void Init(PlayerBean UserInfo, DesignBean Works) {
        MyWorks = Works;
        MyUserInfo = UserInfo;
        LoadingGo.SetActive(true);
        WorksImage.gameObject.SetActive(false);
        RemoteTextureManager.Instance.AddWorksPictureTask(MyWorks.path, false, WorksImage.gameObject, (Texture2D MyTexture) => {
            WorksImage.gameObject.SetActive(true);
            WorksImage.texture = MyTexture;
            LoadingGo.SetActive(false);
        });
        // Voting ended or the initial design mission gives a capped star value: 312 shows "3.12".
        if (MissionTool.IsVoteEnd(MissionMeta.Get(Works.missionId)) || Works.missionId == DesignEnteredPanel.Init_Design_Missionid) {
            IconType.sprite = StarSprite;
            TextType.text = (Works.star / 100f >= 5f ? 5f : Works.star / 100f).ToString("F2");
        } else {
            IconType.sprite = AwaiteSprite;
            // Seconds become a TimeSpan, and the largest band reached sets the unit. 7500 s is
            // about 2.08 h and shows "2" with text 6204.
            var MyTimeSpan = new TimeSpan(MissionTool.GetVoteTimeRemaining(MissionMeta.Get(Works.missionId)) * TimeSpan.TicksPerSecond);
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

        // WorksGridCtrl calls Init again on recycled tiles. Clearing the listeners first keeps one
        // click from opening the panel once per reuse.
        SkipBtn.onClick.RemoveAllListeners();
        SkipBtn.onClick.AddListener(SkipToWorksInfo);
    }

    private void SkipToWorksInfo() {
        MusicManager.Instance.PlayPress();
        // This needs a MainUI somewhere above the tile.
        gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(MyUserInfo, MyWorks);
    }

    private void OnDestroy() {
        if (RemoteTextureManager.Instance != null) {
            // A tile destroyed before its picture arrives gives up that download.
            RemoteTextureManager.Instance.CancelTask(WorksImage.gameObject);
        }
    }
}
