/*
 * Takes a ranking response, sorts each list and turns it into ranked rows for four child lists:
 * friends, exp, stars and monthly stars. After filling them it requests works data, and
 * GetWorksData passes the returned players and designs to the works list. PackingData gives tied
 * players the same place, so the order it receives must already follow the compared value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

[Hotfix]
public class RankingListControl : MonoBehaviour
{
    public GameObject worksList;

    public GameObject friendRanking;

    public GameObject designRanking;

    public GameObject startRanking;

    public GameObject monthStarRanking;

    public void SendData(RankInfoBack reciveData)
    {
        // Missing arrays become empty lists, so the sorts and child lists run with no rows rather
        // than on null.
        var exps = reciveData.exps == null ? new List<PlayerBean>() : new List<PlayerBean>(reciveData.exps);
        // Ties on exp are broken by higher userId first, giving a fixed order for equal values.
        var expRankingList = exps.OrderByDescending(item => { return item.exp; }).ThenByDescending(item => { return item.userId; }).ToList();

        var stars = reciveData.stars == null ? new List<PlayerBean>() : new List<PlayerBean>(reciveData.stars);
        // Stars are compared after dividing by 100; equal stars fall back to exp, then to userId.
        var startRankingList = stars.OrderByDescending(item => { return (item.stars / 100f); }).ThenByDescending(item => { return item.exp; }).ThenByDescending(item => { return item.userId; }).ToList();

        var friends = reciveData.friends == null ? new List<PlayerBean>() : new List<PlayerBean>(reciveData.friends);
        // The friends panel is hidden when there are no friends, and shown and filled otherwise.
        if (friends.Count == 0)
        {
            friendRanking.SetActive(false);
        }
        else
        {
            friendRanking.SetActive(true);
            var friendRankingList = friends.OrderByDescending(item => { return (item.stars / 100f); }).ThenByDescending(item => { return item.exp; }).ThenByDescending(item => { return item.userId; }).ToList();
            friendRanking.GetComponent<RankingListChildControl>().Init(PackingData(friendRankingList, RankingType.friend), RankingType.friend);
        }
        designRanking.GetComponent<RankingListChildControl>().Init(PackingData(expRankingList, RankingType.exp), RankingType.exp);
        startRanking.GetComponent<RankingListChildControl>().Init(PackingData(startRankingList, RankingType.star), RankingType.star);

        // mStars needs at least as many values as there are month players, or the index lookups
        // below fail.
        var monStars = reciveData.mStars == null ? new List<int>() : new List<int>(reciveData.mStars);
        var month = reciveData.month == null ? new List<PlayerBean>() : new List<PlayerBean>(reciveData.month);
        // Monthly values are matched to players by index, so both are put in ranking order
        // together before places are assigned.
        var monthOrder = Enumerable.Range(0, month.Count).OrderByDescending(i => monStars[i]).ThenByDescending(i => month[i].exp).ThenByDescending(i => month[i].userId).ToList();
        // Both lists are passed in the same order, so PackingData reads each player's value at the
        // same index.
        var packMonData = PackingData(monthOrder.Select(i => month[i]).ToList(), RankingType.mothstar, monthOrder.Select(i => monStars[i]).ToList());
        // This sort uses the same keys as monthOrder, so it keeps the packed order and the places
        // stay matched to their rows.
        var monthList = packMonData.OrderByDescending(item => { return item.monthStarsValue; }).ThenByDescending(item => { return item.playerBeanData.exp; }).ThenByDescending(item => { return item.playerBeanData.userId; }).ToList();
        monthStarRanking.GetComponent<RankingListChildControl>().Init(monthList, RankingType.mothstar);

        // The request carries type 5, value 0 and an empty id array; its reply is handled by
        // GetWorksData.
        var info = new GameInfoReceive
        {
            type = 5,
            valueId = 0,
            ids = new long[] { }
        };
        var sendStr = JsonUtility.ToJson(info);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, GetWorksData);
    }

    /// <summary>
    /// Clears the rows of all five lists, the works list included.
    /// </summary>
    public void Clean()
    {
        worksList.GetComponent<RankingWorksList>().CleanRt();
        friendRanking.GetComponent<RankingListChildControl>().CleanRt();
        designRanking.GetComponent<RankingListChildControl>().CleanRt();
        startRanking.GetComponent<RankingListChildControl>().CleanRt();
        monthStarRanking.GetComponent<RankingListChildControl>().CleanRt();
    }

    private void GetWorksData(BackBean ReceivetData)
    {
        // A failed request leaves the works list unchanged.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        var packData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        var players = packData.players == null ? new List<PlayerBean>() : new List<PlayerBean>(packData.players);
        var designs = packData.designs == null ? new List<DesignBean>() : new List<DesignBean>(packData.designs);
        worksList.GetComponent<RankingWorksList>().SetData(players, designs);
    }

    /// <summary>
    /// Builds rows with competition-style places: a player tied with the one before takes the first
    /// index of the tied run. For exp values 500, 300, 300, 100 the places are 0, 1, 1, 3, shown as
    /// 1, 2, 2, 4. The first row always gets place 0.
    /// </summary>
    private List<RankingListData> PackingData(List<PlayerBean> packData, RankingType listRankingType, List<int> monthstars = null)
    {
        var output = new List<RankingListData>();
        for (int i = 0; i < packData.Count; i++)
        {
            var row = new RankingListData();
            if (i == 0)
            {
                row.ranking = 0;
                row.playerBeanData = packData[i];
                // The first row gets a month value only when a non-empty month list is given;
                // otherwise it keeps 0.
                if(monthstars != null && monthstars.Count > 0)
                {  
                    row.monthStarsValue = monthstars[0];
                }
            }
            else
            {
                switch (listRankingType)
                {
                    case RankingType.exp:
                        row.playerBeanData = packData[i];
                        row.monthStarsValue = -1;
                        // Walks back while the value equals the one above it; top stops at the
                        // start of the tied run or at 0.
                        for (int top = i; ; top--)
                        {
                            if (top - 1 >= 0 && packData[top].exp == packData[top - 1].exp)
                            {
                                continue;
                            }
                            else
                            {
                                row.ranking = top;
                                break;
                            }
                        }
                        break;
                    case RankingType.star:
                    case RankingType.friend:
                        row.playerBeanData = packData[i];
                        row.monthStarsValue = -1;
                        for (int top = i; ; top--)
                        {
                            if (top - 1 >= 0 && (packData[top].stars / 100f) == (packData[top - 1].stars / 100f))
                            {
                                continue;
                            }
                            else
                            {
                                row.ranking = top;
                                break;
                            }
                        }
                        break;
                    case RankingType.mothstar:
                        row.playerBeanData = packData[i];
                        // For monthly rows the value list must be as long as the player list,
                        // since it is read at each index i.
                        row.monthStarsValue = monthstars[i];
                        for (int top = i; ; top--)
                        {
                            if (top - 1 >= 0 && monthstars[top] == monthstars[top - 1])
                            {
                                continue;
                            }
                            else
                            {
                                row.ranking = top;
                                break;
                            }
                        }
                        break;
                }
            }
            output.Add(row);
        }
        return output;
    }
}

/// <summary>
/// One ranked row: the player, its monthly value, and a zero-based place shared by tied players.
/// </summary>
public class RankingListData
{
    public PlayerBean playerBeanData;

    /// <summary>
    /// Holds the month value in monthly lists; the other lists set -1 from the second row on.
    /// </summary>
    public int monthStarsValue;

    public int ranking;
}
