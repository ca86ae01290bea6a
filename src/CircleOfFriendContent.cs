/*
 * Builds the feed's scrolling cells on UILoopPlus. Init destroys old cells, drops posts whose
 * author is neither in GetFbFriendsAll, GetFriendsAll nor the player, unless the post is type 2,
 * and gives the rest to InitUILoop. CreateCellFunc either instantiates personLabel or reuses the
 * cell it is given, and configures it through CircleOfFriendGroupCtr.
 */
using System.Collections.Generic;
using UnityEngine;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CircleOfFriendContent : UILoopPlus<ContentBean>
{
    public GameObject personLabel;

    public RectTransform desParent;


    // Update is called once per frame
    void Update()
    {
        // Drives the base loop list every frame.
        BaseUpdate();
    }

    public void Init(List<ContentBean> getData)
    {
        CleanRt();
        for (int i=0;i<getData.Count;i++)
        {
            var postToDrop = FindPostToDrop(getData[i]);
            if (postToDrop!=null)
            {
                // Removes from the caller's own list, so the caller sees the filtered list too.
                getData.Remove(postToDrop);
                // Steps back so the post that shifted into index i is checked; removing at 2 sets
                // i to 1, and the loop's increment brings it back to 2.
                i--;  //原全局循环重置
            }
        }
        InitUILoop(getData);
    }

    protected override RectTransform CreateCellFunc(ContentBean CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        RectTransform newCell;
        // A null LowCellRt means no cell is free for reuse, so a new one is instantiated.
        if (LowCellRt == null)
        {
            newCell = Instantiate(personLabel, desParent).GetComponent<RectTransform>();
            newCell.GetComponent<CircleOfFriendGroupCtr>().CheckGroup(CellData);
        }
        else
        {
            newCell = LowCellRt;
            newCell.GetComponent<CircleOfFriendGroupCtr>().CheckGroup(CellData);
            newCell.SetParent(desParent);
        }

        return newCell;
    }

    /// <summary>
    /// 清空之前生成的cell，重新生成数据
    /// </summary>
    public void CleanRt()
    {
        CleanCell();
    }

    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        // Children are copied out first so the transform is not enumerated while its cells are
        // being destroyed; the cells come from desParent, not ParentRt.
        List<RectTransform> tempChildList = new List<RectTransform>();
        foreach (RectTransform child in desParent)
        {
            tempChildList.Add(child);
        }

        for (int i = 0; i < tempChildList.Count; i++)
        {
            Destroy(tempChildList[i].gameObject);
        }
    }

    protected override void AddCellFunc(List<ContentBean> CellList)
    {
    }

    /// <summary>
    /// Returns the post when it should be dropped and null when it should be kept; type 2 posts and
    /// posts by friends or by the player are kept.
    /// </summary>
    private ContentBean FindPostToDrop(ContentBean post)
    {
        List<PlayerBean> fbFriendList = new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll());
        foreach (var friend in fbFriendList)
        {
            if (friend.userId == post.userId)
            {
                return null;
            }
        }
        
        List<PlayerBean> friendList = new List<PlayerBean>(PlayerData.Instance.GetFriendsAll());
        foreach (var friend in friendList)
        {
            if (friend.userId == post.userId)
            {
                return null;
            }
        }

        if (post.userId == PlayerData.Instance.UserId)
        {
            return null;
        }

        if (post.type == 2)
        {
            return null;
        }
        return post;
    }
}
