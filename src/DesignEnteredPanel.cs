/*
 * Shows the result panel after a house design is finished and sends the design to the server. Init
 * totals the furniture prices into m_worth, turns them into m_baseScore, and counts items into
 * m_stockBean. It also fills the vote countdown, the title colour, the series progress icons and
 * the prize rows, then starts the Submit coroutine. Submit captures the house image, caches and
 * uploads it, then sends a type 1 "design_related" request whose reply is kept in getReward.
 * SendCircleInfo later sends a type 2 request that reuses that design id and grants the rewards,
 * and Share posts the uploaded design, so both depend on Init and a finished Submit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class DesignEnteredPanel : MonoBehaviour
{
    public Image m_TitleBk;
    public Text m_Time;
    public RawImage m_HouseImage;
    public GameObject m_SeriesMission;
    public GameObject m_Score;
    public GameObject m_Money;
    public GameObject m_Diamond;
    public GameObject m_Stamina;
    public GameObject m_Series0;

    public Sprite m_SeriesIconFinish;
    public Sprite m_SeriesIconMiss;
    public Sprite m_SeriesIconCurrent;
    public Sprite m_SeriesIconFuture;

    public InputField m_Input;
    /// <summary>
    /// Parallel to m_PreInputSelectMark by index; SelectPre walks each array on its own, and Start
    /// writes indices 0 to 2, so at least three texts are needed.
    /// </summary>
    public Text[] m_PreInputText;
    public GameObject[] m_PreInputSelectMark;

    private int m_missionId;
    /// <summary>
    /// Completion score from Init, sent as star multiplied by 100 and truncated.
    /// </summary>
    private float m_baseScore;
    /// <summary>
    /// Sum of the dollar and diamond prices of every required and optional item, duplicates
    /// included.
    /// </summary>
    private float m_worth;
    /// <summary>
    /// One entry per distinct furniture id with its count, built in Init.
    /// </summary>
    private StockBean[] m_stockBean;
    private HouseView m_view;
    /// <summary>
    /// Upload key of the last image; SendCircleInfo sends it as the design path and clears it while
    /// its request is pending.
    /// </summary>
    private string lastDesignName;
    public GameObject TopImg;

    /// <summary>
    /// Reply to the type 1 request; SendCircleInfo does nothing while this is null and clears it
    /// after granting the rewards.
    /// </summary>
    private DesignInfoBack getReward;
    /// <summary>
    /// Design sent by the last successful upload, passed to Share; OnDisable clears it.
    /// </summary>
    private DesignBean design;

    void Start()
    {
        // Fills the three preset captions from text ids before preset 0 is selected.
        m_PreInputText[0].text = TextContentMeta.GetText(6196);
        m_PreInputText[1].text = TextContentMeta.GetText(6197);
        m_PreInputText[2].text = TextContentMeta.GetText(6198);

        // Editing the field by hand deselects every preset.
        m_Input.onEndEdit.AddListener(OnEndEdit);
        SelectPre(0);
    }

    void OnDisable()
    {
        m_HouseImage.texture = null;
        design = null;
    }

    public void OnEndEdit(string text)
    {
        // Index -1 greys every preset and hides every mark, and the range check in SelectPre
        // leaves the typed text unchanged.
        SelectPre(-1);
    }

    public void SelectPreInput(int index)
    {
        MusicManager.Instance.PlayPress();
        SelectPre(index);
    }

    /// <summary>
    /// For index 1: text 1 turns white, the others turn grey (109, 109, 109), the input gets text
    /// 1, and only mark 1 is shown.
    /// </summary>
    private void SelectPre(int index)
    {
        for (int i = 0; i < m_PreInputText.Length; ++i)
        {
            if (i == index)
            {
                m_PreInputText[i].color = Color.white;
            }
            else
            {
                m_PreInputText[i].color = new Color32(109, 109, 109, 255);
            }
        }
        if (index >= 0 && index < m_PreInputText.Length)
        {
            m_Input.text = m_PreInputText[index].text;
        }

        for (int i = 0; i < m_PreInputSelectMark.Length; ++i)
        {
            m_PreInputSelectMark[i].SetActive(i == index);
        }
    }

    /// <summary>
    /// Must run before Submit, Share or SendCircleInfo, because it sets the mission id, score,
    /// worth and item list they send.
    /// </summary>
    public void Init(HouseView view, int missionId, Texture houseTexture, int[] requireItem, int[] optinalItem)
    {
        // The custom-design mission hides TopImg and, later, the score row.
        if (missionId == Init_Design_Missionid)
        {
            TopImg.SetActive(false);
        }
        else
        { TopImg.SetActive(true); }
        // Loading stays visible until Submit ends it, on the save reply or on a retry popup.
        LoadingCtrl.Instance.StartLoading();
        m_view = view;
        MissionMeta meta = MissionMeta.Get(missionId);
        // An unknown mission returns before the score fields change and before any upload starts.
        if (meta == null) return;

        m_missionId = missionId;

        float requireDollar = 0;
        float optinalDollar = 0;
        Dictionary<int, int> stockDict = new Dictionary<int, int>();
        // Each occurrence adds its price and raises its count, so requireItem {5, 5} and
        // optinalItem {5} give stockDict[5] = 3.
        for (int i = 0; i < requireItem.Length; ++i)
        {
            FurnitureMeta furniture = FurnitureMeta.Get(requireItem[i]);
            requireDollar += furniture.PriceDollar1 + furniture.PriceDiamond1;
            int count = 0;
            stockDict.TryGetValue(requireItem[i], out count);
            stockDict[requireItem[i]] = count + 1;
        }
        for (int i = 0; i < optinalItem.Length; ++i)
        {
            FurnitureMeta furniture = FurnitureMeta.Get(optinalItem[i]);
            optinalDollar += furniture.PriceDollar1 + furniture.PriceDiamond1;
            int count = 0;
            stockDict.TryGetValue(optinalItem[i], out count);
            stockDict[optinalItem[i]] = count + 1;
        }
        m_worth = requireDollar + optinalDollar;

        UtilsConfigMeta utilCfg = UtilsConfigMeta.Get(1);

        // Score = Clamp(Added + (Ratio × price)^Index, Low, High); for example, Added 10, Ratio
        // 0.01, Index 2 and a price of 500 give 10 + 5² = 35, which is clamped to 30 if High is
        // 30.
        float requireScore = Mathf.Clamp(
            utilCfg.RequiredAdded + Mathf.Pow(utilCfg.RequiredRatio * requireDollar, utilCfg.RequiredIndex),
            utilCfg.RequiredLowLimit, utilCfg.RequiredHighLimit
            );

        float optinalScore = Mathf.Clamp(
            utilCfg.OptionalAdded + Mathf.Pow(utilCfg.OptionalRatio * optinalDollar, utilCfg.OptionalIndex),
            utilCfg.OptionalLowLimit, utilCfg.OptionalHighLimit
            );

        // Base score is the fixed finish score plus both clamped parts.
        m_baseScore = utilCfg.FinishScores + requireScore + optinalScore;

        // Array order follows the dictionary's enumeration order.
        m_stockBean = stockDict.Select(i => new StockBean() { itemId = i.Key, itemCount = i.Value }).ToArray();

        int timeval = meta.VoteStartDate;
        // VoteStartDate packs the year, month and day as decimal digits YYYYMMDD, read here as
        // midnight UTC.
        DateTime voteTimeUtc = new DateTime(timeval / 10000, timeval / 100 % 100, timeval % 100, 0, 0, 0, DateTimeKind.Utc);
        // The vote start and end offsets are both added as seconds to reach the result time.
        voteTimeUtc = voteTimeUtc.AddSeconds(meta.VoteStartTime + meta.VoteEndTime);
        TimeSpan endTime = voteTimeUtc - DateTime.UtcNow;
        // Only an hour part of exactly 1 gets the singular "Hour"; "Day" is never made plural.
        if (endTime.Hours != 1)
            m_Time.text = string.Format("Results will be ready in {0} Day, {1} Hours.", endTime.Days, endTime.Hours);
        else
            m_Time.text = string.Format("Results will be ready in {0} Day, {1} Hour.", endTime.Days, endTime.Hours);

        m_HouseImage.texture = houseTexture;

        // Other mission types keep whatever colour the title already has.
        if (meta.MissionTypeId == (int)MissionType.MISSION_DAILY)
        {
            m_TitleBk.color = new Color32(115, 210, 255, 255);
        }
        else if (meta.MissionTypeId == (int)MissionType.MISSION_SERIES)
        {
            m_TitleBk.color = new Color32(255, 211, 63, 255);
        }
        else if (meta.MissionTypeId == (int)MissionType.MISSION_NORMAL)
        {
            m_TitleBk.color = new Color32(132, 131, 183, 255);
        }

        m_SeriesMission.SetActive(meta.MissionTypeId == (int)MissionType.MISSION_SERIES);

        // Series icons are the siblings of m_Series0; all are hidden first, so non-series missions
        // show none.
        Transform seriestrans = m_Series0.transform.parent;
        for (int i = 0; i < seriestrans.childCount; ++i)
        {
            seriestrans.GetChild(i).gameObject.SetActive(false);
        }

        if (meta.MissionTypeId == (int)MissionType.MISSION_SERIES)//系列挑战
        {
            // Every mission in the same series, ordered by start date, gets one icon.
            var list = MissionMeta.GetAll().Where(x => x.MissionTypeId == (int)MissionType.MISSION_SERIES && x.MissionSeriesId == meta.MissionSeriesId)
                .OrderBy(x => x.MissionStartDate).ToList();
            // Missions before the current one show finished or missed, the current one shows
            // current, and later ones show future.
            bool isCurrentFound = false;
            for (int i = 0; i < list.Count; ++i)
            {
                GameObject go = null;
                if (i < seriestrans.childCount)
                {
                    go = seriestrans.GetChild(i).gameObject;
                }
                else
                {
                    // More missions than icons adds clones of m_Series0, which stay under the
                    // parent for later Init calls.
                    go = GameObject.Instantiate(m_Series0, seriestrans);
                    go.transform.localScale = Vector3.one;
                }
                go.SetActive(true);
                var img = go.transform.GetChild(0).GetComponent<Image>();

                if (list[i].MissionId == meta.MissionId)
                {
                    img.sprite = m_SeriesIconCurrent;
                    isCurrentFound = true;
                }
                else if (isCurrentFound)
                {
                    img.sprite = m_SeriesIconFuture;
                }
                else if (MissionTool.IsMissionFinish(list[i].MissionId))
                {
                    img.sprite = m_SeriesIconFinish;
                }
                else
                {
                    img.sprite = m_SeriesIconMiss;
                }

                // The flag is already set on the current mission's own pass, so the current and
                // later icons get the grey background (181) and earlier ones white.
                go.GetComponent<Image>().color = isCurrentFound ? new Color(181 / 255f, 181 / 255f, 181 / 255f, 1) : Color.white;
            }
            for (int i = list.Count; i < seriestrans.childCount; ++i)
            {
                seriestrans.GetChild(i).gameObject.SetActive(false);
            }
        }

        MissionPrizeMeta prize = MissionPrizeMeta.Get(meta.MissionPrizeId);
        m_Score.gameObject.SetActive(m_worth != 0 && m_missionId != Init_Design_Missionid);
        m_Money.gameObject.SetActive(prize.CashNum != 0);
        m_Diamond.gameObject.SetActive(prize.DiamondNum != 0);
        m_Stamina.gameObject.SetActive(prize.PowerNum != 0);

        // N0 rounds and groups the worth, so 1234.6 shows as "+1,235" under a culture that uses
        // comma separators.
        m_Score.GetComponentInChildren<Text>().text = string.Format("+{0:N0}", m_worth);
        m_Money.GetComponentInChildren<Text>().text = string.Format("+{0}", prize.CashNum);
        m_Diamond.GetComponentInChildren<Text>().text = string.Format("+{0}", prize.DiamondNum);
        m_Stamina.GetComponentInChildren<Text>().text = string.Format("+{0}", prize.PowerNum);

        // These calls set the final visibility: a row shows only for a positive amount, and the
        // score row never shows for the custom-design mission.
        m_Score.SetActive(m_worth > 0 && m_missionId != Init_Design_Missionid);
        m_Money.SetActive(prize.CashNum > 0);
        m_Diamond.SetActive(prize.DiamondNum > 0);
        m_Stamina.SetActive(prize.PowerNum > 0);

        // Each Init resets the caption to preset 0.
        SelectPre(0);

        SubmitDesign();//提交作品
    }

    /// <summary>
    /// Mission id of the custom design scene; Init, Share and SendCircleInfo all branch on it.
    /// </summary>
    public const int Init_Design_Missionid = 10000;

    public void Share()
    {
        MusicManager.Instance.PlayPress();
        if (m_missionId == Init_Design_Missionid)//自定义的场景
        {
            NoviceBootMgr.Instance.OpenHint(8042);
            return;
        }
        // Snapshot of the player; works is the count of mission ids returned by GetMissIdAll.
        PlayerBean player = new PlayerBean()
        {
            userId = PlayerData.Instance.UserId,
            exp = PlayerData.Instance.Exp,
            cash = PlayerData.Instance.Money,
            diamond = PlayerData.Instance.Diamond,
            stars = PlayerData.Instance.Star,
            works = new List<int>(PlayerData.Instance.GetMissIdAll()).Count,
            fbid = FBTools.Instance.LoginFbId,
            name = PlayerData.Instance.UserName,
            path = PlayerData.Instance.Path,
        };

        // design is null until a Submit has succeeded since the panel was last enabled.
        FBTools.Instance.FacebookShare(player, design, null);
    }

    public void SubmitDesign()
    {
        // Also the retry target of the failure popups; each call starts a new Submit.
        StartCoroutine(Submit());
    }

    private IEnumerator Submit()
    {
        // Resumes after the frame has finished rendering, then the house image is saved.
        yield return new WaitForEndOfFrame();
        Texture2D t2d = m_view.SaveHouseImage();
        byte[] bytes = t2d.EncodeToJPG();

        WWWForm form = new WWWForm();
        // The file name is user id, two-digit month and day and 24-hour time without a separator,
        // so uploads share one name only in the same second of the same month and day.
        string keyName = PlayerData.Instance.UserId.ToString();
        keyName = keyName + NetworkClient.Instance.SystemTime.Month.ToString("00");
        keyName = keyName + NetworkClient.Instance.SystemTime.Day.ToString("00");
        // The time part uses underscores, so 13:04:09 adds "13_04_09" after the user id and the
        // month and day digits.
        keyName = keyName + NetworkClient.Instance.SystemTime.ToString("HH_mm_ss");

        lastDesignName = keyName;
        string designPath = ResourceURL.Instance.WorksPictureCache + keyName + ".jpg";
        // The local cache is written before the upload, so it exists even if the upload fails.
        WWWFileCache.SaveCache(designPath, bytes);

        form.AddBinaryData("image", bytes, keyName + ".jpg", "image/jpeg");

        WWW www = new WWW(ResourceURL.Instance.DesignUploadUrl, form);
        int waitTime = 0;
        // Waits up to 30 seconds for the upload to finish.
        while (!www.isDone)
        {
            yield return new WaitForSecondsRealtime(1);
            waitTime++;
            // After 30 one-second waits, the upload is dropped and a retry popup appears;
            // StopAllCoroutines ends this coroutine at the following yield, along with any other
            // coroutine on this component.
            if (waitTime == 30)
            {
                www.Dispose();
                LoadingCtrl.Instance.EndLoading();
                PopupMgr.Instance.ShowPopup(6127, 3002, 5027, () =>
                {
                    SubmitDesign();
                    LoadingCtrl.Instance.StartLoading();
                });
                StopAllCoroutines();
                yield return 0;
            }
        }
        string result = Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length);
        // Only the exact body "true" counts as a successful upload.
        if (result != "true")
        {
            www.Dispose();
            LoadingCtrl.Instance.EndLoading();
            PopupMgr.Instance.ShowPopup(6127, 3002, 5027, () =>
            {
                SubmitDesign();
                LoadingCtrl.Instance.StartLoading();
            });
            // Nothing yields after this call, so the coroutine ends here itself; the retry button
            // starts a fresh Submit.
            StopAllCoroutines();
            yield break;
        }
        if (www.isDone && string.IsNullOrEmpty(www.error) && result == "true")
        {
            //保存
            DesignInfoReceive data = new DesignInfoReceive();
            data.type = 1;
            data.text = m_Input.text;
            data.design = new DesignBean();
            // The id starts at 0, and the reply's designId is written back into it.
            data.design.designId = 0;
            data.design.userId = PlayerData.Instance.UserId;
            data.design.missionId = m_missionId;
            // Truncated, so a base score of 37.456 is sent as 3745.
            data.design.star = (int)(m_baseScore * 100f);
            data.design.worth = (int)m_worth;
            data.design.path = keyName;
            data.design.items = m_stockBean;
            design = data.design;

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(),
                                                    "design_related", JsonUtility.ToJson(data),
                                                    (BackBean back) =>
                                                    {
                                                        // A failed save closes the panel and goes to main
                                                        // page 2.
                                                        if (!NetworkClient.Instance.IsRequestSucceed(back))
                                                        {
                                                            MainUI ui = this.GetComponentInParent<MainUI>();
                                                            ui.HidePopupPanel(gameObject);
                                                            ui.GotoMainPage(2);
                                                            return;
                                                        }
                                                        DesignInfoBack backdata = JsonUtility.FromJson<DesignInfoBack>(back.backStr);
                                                        // Keeping the reply enables SendCircleInfo.
                                                        getReward = backdata;
                                                        data.design.designId = backdata.designId;
                                                        PlayerData.Instance.AddWorks(data.design);
                                                        PlayerData.Instance.AddMissId(this.m_missionId);
                                                        PlayerData.Instance.publicCircle = false;
                                                        LoadingCtrl.Instance.EndLoading();
                                                        {
                                                            // The tutorial popup for step 2 appears only if that
                                                            // step is not yet finished.
                                                            if (!NoviceBootMgr.Instance.IsStepFinished(2))
                                                                NoviceBootMgr.Instance.ShowPopup(2);

                                                        }
                                                    });
        }
        // A "true" body that still carries an error skips the save above and closes the panel.
        if (!string.IsNullOrEmpty(www.error))
        {
            MainUI ui = this.GetComponentInParent<MainUI>();
            ui.HidePopupPanel(gameObject);
            ui.GotoMainPage(2);
        }
        www.Dispose();
    }

    public void SendCircleInfo()
    {
        MusicManager.Instance.PlayPress();
        // Nothing is sent until the type 1 reply has arrived.
        if (getReward == null) return;

        var path = lastDesignName;
        if (path != null)
        {
            DesignInfoReceive data = new DesignInfoReceive();
            // Type 2 sends the same design under the id the server returned, with the current
            // caption.
            data.type = 2;
            data.text = m_Input.text;
            data.design = new DesignBean();
            data.design.designId = getReward.designId;
            data.design.userId = PlayerData.Instance.UserId;
            data.design.missionId = m_missionId;
            data.design.star = (int)(m_baseScore * 100f);
            data.design.worth = (int)m_worth;
            data.design.path = path;
            data.design.items = m_stockBean;

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(),
                                                    "design_related", JsonUtility.ToJson(data),
                                                    (BackBean back) =>
                                                    {
                                                        if (!NetworkClient.Instance.IsRequestSucceed(back))
                                                        {
                                                            // A failed request restores the path so the button
                                                            // can send again.
                                                            lastDesignName = path;
                                                            return;
                                                        }

                                                        //获取奖励
                                                        PlayerData.Instance.ReceiveRewardBackdata(getReward.addReward, getReward.delReward);
                                                        //显示提交成功并返回
                                                        MainUI mainui = this.GetComponentInParent<MainUI>();
                                                        mainui.HidePopupPanel(this.gameObject);

                                                        // This check reads the view's mission id, not
                                                        // m_missionId.
                                                        if (m_view.missionId == DesignEnteredPanel.Init_Design_Missionid)//第一次创建作品，用其他的弹窗框
                                                            NoviceBootMgr.Instance.PopShow(getReward.addReward.cash, getReward.addReward.power, getReward.addReward.diamond);
                                                        else
                                                        {
                                                            //进入的是公开模式
                                                            mainui.GotoMainPage(2);
                                                        }

                                                        // Clearing it means a second success cannot grant
                                                        // the rewards twice.
                                                        getReward = null;
                                                    }
                                                   );
            // Cleared until the answer, so a second tap before it sends nothing; a failed answer
            // puts the name back for another try.
            lastDesignName = null;
        }
    }


}
