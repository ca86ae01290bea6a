/*
 * Runs a two-tab panel with a news feed and a ranking list, and pull-to-refresh for both. SkipShow
 * resets the refresh times, selects the feed tab and starts a two-step request chain:
 * GetAllContentsID asks for content ids, then its callback asks for the contents themselves, and
 * that callback hands everything to CircleOfFriendList. Ranking data is fetched only when the
 * ranking tab is first opened after a show. Update follows the touch: press arms a refresh,
 * dragging past the top shows a spinning loadingCircle, and release re-requests the current tab's
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CircleOfFriend : MonoBehaviour, IPanelUIBase
{
    public Text FirstText, SecondText;
    public GameObject FirstImage, SecondImage;
    public Color selectColor, noSelectColor;
    public GameObject newsList;

    public GameObject rankingList;

    public RectTransform newsParent, rankingParent;

    public GameObject loadingCircle;

    //0-没有被选中 1-新发现 2-排行版
    public int checkGroup = 1;


    /// <summary>
    /// Ids from the first feed response, kept until the second response arrives and passed with it
    /// to IdleData; null before any response.
    /// </summary>
    List<long> allContentsID;

    public List<string> playerBeanList = new List<string>();

    /// <summary>
    /// Time bound sent with the id request; it advances only after the second feed response
    /// succeeds, so a failed refresh asks from the same point again.
    /// </summary>
    public long lastFreshTime;

    public long tempFreshTime;

    /// <summary>
    /// True until the ranking is fetched once; SkipShow sets it back so each new show fetches the
    /// ranking again on the next tab open.
    /// </summary>
    public bool fistIn =true;

    public bool test;

    /// <summary>
    /// Armed on touch down and cleared by ChangeButton or when a refresh fires, so one release
    /// triggers at most one request.
    /// </summary>
    bool canFrash;

    RectTransform activeParent;

    
    public void SkipShow()
    {
        test = false;
        // Zeroed before GetAllContentsID so the first request of a show sends time 0.
        lastFreshTime = 0L;
        tempFreshTime = 0L;
        ClickFistButton();
        GetAllContentsID();
        fistIn = true;
        // Both lists start scrolled to the top on each show.
        newsParent.anchoredPosition = new Vector2(newsParent.anchoredPosition.x, 0);
        rankingParent.anchoredPosition = new Vector2(rankingParent.anchoredPosition.x, 0);
        NoviceBootMgr.Instance.ShowPopup(NoviceBootMgr.GuideType.CircleOfFriend);
    }

    public void BackHide()
    {
        // Destroys the feed cells and clears the ranking list, so the next show rebuilds them from
        // fresh data.
        Clean();
    }


    public void SkipHide()
    {
    }

    public void BackShow()
    {
    }

    void Clean()
    {
        newsList.GetComponent<CircleOfFriendList>().CleanRt();
        rankingList.GetComponent<RankingListControl>().Clean();
    }

    public void ClickFistButton()
    {
        checkGroup = 1;
        ChangeButton();
        MusicManager.Instance.PlayPress();

    }

    public void NewListToTop()
    {
        newsList.GetComponent<CircleOfFriendList>().SpeedinessStart(0);
    }

    public void RankingListToTop()
    {
        StartCoroutine(Totop());
    }

    public void ClickSecondButton()
    {
        // The ranking request is sent before the tab switch; its reply fills the list later
        // through reciveRankingData.
        if (fistIn)
        {
            fistIn = false;
            GetAllRankingData();
        }
        MusicManager.Instance.PlayPress();
        checkGroup = 2;
        ChangeButton();
    }

    /// <summary>
    /// Scrolls up at 2 * startY units per second, so the trip takes about half a second whatever
    /// the start, e.g. startY 800 gives 1600 units/s; if startY is 0 or below the loop never runs.
    /// </summary>
    IEnumerator Totop()
    {
        var startY = rankingParent.GetComponent<RectTransform>().anchoredPosition.y;

        while (rankingParent.GetComponent<RectTransform>().anchoredPosition.y > 0)
        {
            rankingParent.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(rankingParent.GetComponent<RectTransform>().anchoredPosition.x,
                    rankingParent.GetComponent<RectTransform>().anchoredPosition.y - 2 * startY * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }
    }


    void ChangeButton()
    {
        FirstText.color = checkGroup == 1 ? selectColor : noSelectColor;
        FirstImage.SetActive(checkGroup == 1);
        FirstText.fontStyle = checkGroup == 1 ? FontStyle.Bold : FontStyle.Normal;
        newsList.SetActive(checkGroup == 1);

        SecondText.color = checkGroup == 2 ? selectColor : noSelectColor;
        SecondImage.SetActive(checkGroup == 2);
        SecondText.fontStyle = checkGroup == 2 ? FontStyle.Bold : FontStyle.Normal;

        rankingList.SetActive(checkGroup == 2);
        // Tab buttons are pressed with the same touch that arms a refresh, so clearing it here
        // keeps a tab tap from refreshing on release.
        canFrash = false;
    }

    void GetAllContentsID()
    {
        


        var sendData = new ContentInfoReceive
        {
            type = 2,
            down = true,
            self = false,
            userId = PlayerData.Instance.UserId,
            time = lastFreshTime,
            month = 0,
            ids = null
        };
        var sendStr = JsonUtility.ToJson(sendData);

        // Server time in milliseconds since the Unix epoch, taken before the request and stored in
        // lastFreshTime only after the chain succeeds.
        tempFreshTime = (long)(NetworkClient.Instance.SystemTime - new System.DateTime(1970, 01, 01, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "content_related", sendStr, GetSystemContent);
    }

    void GetSystemContent(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }

        var getData = JsonUtility.FromJson<ContentInfoBack>(ReceivetData.backStr);

        // A missing ids array becomes an empty list so IdleData always gets a list.
        allContentsID = getData.ids == null
            ? new List<long>()
            : new List<long>(getData.ids);

        // Second step: type 3 with no user or time; its reply carries placards, contents and liked
        // ids.
        var sendData = new ContentInfoReceive
        {
            type = 3,
            down = false,
            self = false,
            userId = 0,
            time = 0,
            month = 0,
            ids = null
        };
        var sendStr = JsonUtility.ToJson(sendData);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "content_related", sendStr, GetUserContentData);
    }

    void GetUserContentData(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }

        var getData = JsonUtility.FromJson<ContentInfoBack>(ReceivetData.backStr);
        List<ContentBean> placardList = new List<ContentBean>();
        // Each placard arrives as a JSON string and is parsed into its own ContentBean.
        foreach (var placard in getData.placards)
        {
            var placardContent = JsonUtility.FromJson<ContentBean>(placard);
            placardList.Add(placardContent);
        }

        playerBeanList = new List<string>(getData.contents);

        var getLikedIdList = getData.liked.Length == 0
            ? new List<long>()
            : new List<long>(getData.liked);

        // Receives the old lastFreshTime, since the update to it happens only after this call.
        newsList.GetComponent<CircleOfFriendList>().IdleData(allContentsID, placardList, lastFreshTime,getLikedIdList);

        
        lastFreshTime = tempFreshTime;
        
        
    }

    void GetAllRankingData()
    {
        var sendData = new RankInfoReceive
        {
            needMonth = true
        };
        var sendStr = JsonUtility.ToJson(sendData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "rank_list", sendStr, reciveRankingData);
    }

    void reciveRankingData(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }

        var getData = JsonUtility.FromJson<RankInfoBack>(ReceivetData.backStr);

        rankingList.GetComponent<RankingListControl>().SendData(getData);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Stops a running Totop so the finger takes over the scroll.
            StopAllCoroutines();
            canFrash = true;
            // The spinner follows whichever list is active at press time.
            activeParent = newsList.activeSelf ? newsParent: rankingParent;
            // Parks the spinner at y 1200 until a pull is detected.
            loadingCircle.GetComponent<RectTransform>().anchoredPosition =new Vector2(0,1200);
        }

        if (Input.GetMouseButton(0))
        {
            // A pull counts once the visible content is dragged more than 100 units below its top.
            // activeParent is null until the first touch down.
            if (((newsParent.gameObject.activeInHierarchy && newsParent.anchoredPosition.y < -100) || (rankingParent.gameObject.activeInHierarchy && rankingParent.anchoredPosition.y < -100)) && activeParent!=null)
            {
                // Spinner y sits halfway between the list top and 881, plus 280; a list at y -200
                // gives (881 - 200) / 2 + 280 = 620.5. It turns 360 degrees clockwise per second.
                loadingCircle.GetComponent<RectTransform>().anchoredPosition =new Vector2(activeParent.anchoredPosition.x,(881+activeParent.anchoredPosition.y)/2+280);
                loadingCircle.transform.localRotation *= Quaternion.AngleAxis(Time.deltaTime * -360, Vector3.forward);
                if (!loadingCircle.activeSelf)
                {
                    loadingCircle.SetActive(true);
                }
            }
            else
            {
                if (loadingCircle.activeSelf)
                {
                    loadingCircle.SetActive(false);
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            loadingCircle.SetActive(false);
            // The release test checks both lists whether active or not, unlike the drag test.
            if (((newsParent.anchoredPosition.y < -100) || (rankingParent.anchoredPosition.y < -100)))
            {
                if (canFrash)
                {
                    canFrash = false;
                    // checkGroup picks which data set the refresh requests.
                    if (checkGroup == 1)
                    {
                        GetAllContentsID();
                    }
                    else
                    {
                        GetAllRankingData();
                    }
                }
            }
        }

    }
}
