/*
 * Builds a friends feed from an ordered list of post IDs plus separate system posts. IdleData
 * starts or refreshes a load, SendContentsRequest chooses which IDs to fetch using loadCount and
 * getListCount, and GetContentsData places the returned posts, syncs likes, then calls
 * InsertComent or Init. Init drops posts by non-friends before handing the list to the UILoopPlus
 * base. Pulling the list past its bottom in Update calls GetMoreInfo, which fetches the next ten
 * posts or first asks for more IDs. The insertList flag switches between the refresh path and the
 * paging path.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CircleOfFriendList : UILoopPlus<ContentBean>
{
	public List<ContentBean> systemContents = new List<ContentBean>();
	public List<ContentBean> userContents = new List<ContentBean>();
	/// <summary>
	/// Every known post ID in feed order. The first loadCount entries have already been requested.
	/// </summary>
	private List<long> allID = new List<long>();
	/// <summary>
	/// The merged list handed to Init: user posts with system posts (type 2) placed among them.
	/// </summary>
	public List<ContentBean> combineContents = new List<ContentBean>();
	/// <summary>
	/// System posts not yet merged. After IdleData this is the same list object as systemContents,
	/// so removals here also shrink systemContents.
	/// </summary>
	public List<ContentBean> systemTempContents = new List<ContentBean>();

	public GameObject parentContent;
	public bool noMoreContent = false;
	public GameObject noMoreText;
	/// <summary>
	/// How many IDs from the front of allID have been requested so far.
	/// </summary>
	private int loadCount = 0;
	/// <summary>
	/// True for a fresh or refreshed load, which rebuilds the list. False while paging, set by
	/// GetMoreInfo.
	/// </summary>
	private bool insertList = true;
	/// <summary>
	/// IDs of system posts the player has liked, merged into the player's like list after a
	/// refresh.
	/// </summary>
	private List<long> systemHaveLike = new List<long>();

	/// <summary>
	/// Size of the next page to request when paging. It is reset to 0 after each request.
	/// </summary>
	private int getListCount = 0;
	public GameObject loadingCircle;

	/// <summary>
	/// Armed on mouse press and consumed when a pull-to-load fires, so one press can trigger at
	/// most one load.
	/// </summary>
	private bool canFrash = false;

	public RectTransform desContent;
	public GameObject personLabel;
	public RectTransform desParent;

	public void IdleData (List<long> allContentsID, List<ContentBean> systemPosts, long time, List<long> systemLike)
	{
		CleanRt ();
		insertList = true;
		noMoreContent = false;
		noMoreText.SetActive (false);
		systemHaveLike = systemLike;
		if (time == 0) {
			CleanRt ();
			// A fresh load replaces allID and requests at most the first 10 IDs. For example, 25
			// IDs give a loadCount of 10.
			loadCount = Mathf.Min (allContentsID.Count, 10);
			systemContents = systemPosts;
			allID = allContentsID;
		} else {
			systemContents = systemPosts;
			// A refresh with a non-zero time puts the new IDs in front and widens loadCount by
			// their number, so the whole front range is requested again.
			allID.InsertRange (0, allContentsID);
			loadCount += allContentsID.Count;
		}

		userContents.Clear ();
		combineContents.Clear ();


		systemTempContents = systemContents;
		SendContentsRequest (allID);
	}

	void SendContentsRequest (List<long> allID)
	{
		ContentInfoReceive sendInf;
		// Paging asks for IDs loadCount to loadCount+getListCount-1 and then moves loadCount past
		// them. A refresh asks for IDs 0 to loadCount-1.
		if (!insertList) {
			sendInf = new ContentInfoReceive {
				type = 1,//fetch
				down = false,
				self = false,
				userId = 0,
				time = 0,
				month = 0,
				ids = allID.GetRange (loadCount, getListCount).ToArray ()
			};
			loadCount += getListCount;
		} else {
			sendInf = new ContentInfoReceive {
				type = 1,//fetch
				down = false,
				self = false,
				userId = 0,
				time = 0,
				month = 0,
				ids = allID.GetRange (0, loadCount).ToArray ()
			};
		}
		getListCount = 0;

		string jsonData = JsonUtility.ToJson (sendInf);
		NetworkClient.Instance.NetworkRequest ((PlayerData.Instance.UserId).ToString (), "content_related", jsonData, GetContentsData);
	}

	private void GetContentsData (BackBean ReceivetData)
	{
		// The page may have been left while the posts were on their way; the next visit loads them again.
		if (!NetworkClient.Instance.IsRequestSucceed (ReceivetData) || GetComponentInParent<CircleOfFriend> () == null) {
			return;
		}
		ContentInfoBack getContent = JsonUtility.FromJson<ContentInfoBack> (ReceivetData.backStr);
		// Paging path: the new page is appended after the posts already shown.
		if (!insertList) {
			foreach (var item in getContent.contents) {
				ContentBean post = JsonUtility.FromJson<ContentBean> (item);
				userContents.Add (post);
				combineContents.Add (post);
			}
			// Merged once, after the whole page: InsertComent tells the last page by the count of posts.
			if (systemContents.Count > 0) {
				InsertComent ();
			}
		} else {
			// Walks the reply backwards and inserts each post at the front, which keeps the
			// server's order. When slot 0 already holds a system post, insertion goes at slot 1 so
			// that system post stays on top.
			for (int i = getContent.contents != null ? getContent.contents.Length - 1 : 0; i >= 0; i--) {
				ContentBean post = JsonUtility.FromJson<ContentBean> (getContent.contents [i]);
				if (combineContents.Count > 1 && combineContents [0].type == 2) {
					combineContents.Insert (1, post);
					userContents.Insert (1, post);
				} else {
					combineContents.Insert (0, post);
					userContents.Insert (0, post);
				}
			}
			// Liked IDs from the server are added only if the player does not yet have them and
			// they are not system likes. System likes are then added separately, so neither source
			// creates duplicates.
			var haveLike = new List<long> ();
			haveLike.AddRange (PlayerData.Instance.GetLikeListAll ());
			haveLike.AddRange (systemHaveLike);
			foreach (var item in getContent.liked) {
				if (!haveLike.Contains (item)) {
					PlayerData.Instance.AddLikeList (item);
				}
			}
			foreach (var item in systemHaveLike) {
				if (!PlayerData.Instance.GetLikeListAll ().Contains (item)) {
					PlayerData.Instance.AddLikeList (item);
				}
			}
			if (systemContents.Count > 0) {
				InsertComent ();
			} else {
				Init (combineContents);
			}
		}
	}

	/// <summary>
	/// Merges system posts (type 2) into the user posts. Slots 0 and 1 are taken first, then each
	/// remaining system post goes before the first later post it is newer than.
	/// </summary>
	private void InsertComent ()
	{
		// Decided before any insertion. With 23 user posts, 23 % 10 = 3 means the last page has
		// arrived, so unplaced system posts are appended at the end. With 20 posts, more may
		// follow and the leftovers wait.
		bool isOver = CountBean (combineContents) % 10 != 0 || combineContents.Count == 0;
		if (combineContents.Count > 0 && combineContents [0].type != 2 && systemTempContents.Count > 0) {
			combineContents.Insert (0, systemTempContents [0]);
			systemTempContents.RemoveAt (0);
		}
		if (combineContents.Count > 1 && combineContents [1].type != 2 && systemTempContents.Count > 0) {
			combineContents.Insert (1, systemTempContents [0]);
			systemTempContents.RemoveAt (0);
		}
		// Example: combined times [S, S, 90, 80, 70] and a system post with time 85. The post is
		// inserted at j = 3, before 80. The i-- step keeps i on the next waiting post after the
		// removal.
		for (int i = 0; i < systemTempContents.Count; i++) {
			for (int j = 2; j < combineContents.Count; j++) {
				if (systemTempContents [i].time > combineContents [j].time) {
					combineContents.Insert (j, systemTempContents [i]);
					systemTempContents.RemoveAt (i);
					i--;
					break;
				}
			}
		}
		if (isOver) {
			combineContents.AddRange (systemTempContents);
			systemTempContents.Clear ();
		}
		RowNum = 10;
		// During paging the merged list is updated but Init is not called.
		if (insertList) {
			Init (combineContents);
		}

	}

	private int CountBean (List<ContentBean> contents)
	{
		int count = 0;
		foreach (var item in contents) {
			if (item.type != 2) {
				count++;
			}
		}
		return count;
	}

	private void GetMoreInfo ()
	{
		insertList = false;
        // Example: with 30 IDs and 15 loaded posts, 25 < 30, so the next 10 posts are fetched
        // directly. With 22 loaded posts, 32 >= 30, so more IDs are requested first.
        if (userContents.Count + 10 >= allID.Count)
        {
            SendMoreIdListReq();
        }
        else
        {
            getListCount = 10;
            SendContentsRequest(allID);
        }
	}

	void SendMoreIdListReq ()
	{
		if (allID.Count == 0) {
			noMoreContent = true;
			noMoreText.SetActive (true);
			return;
		}
		// Type 2 asks for further IDs, passing the last known ID in the time field.
		ContentInfoReceive sendInf = new ContentInfoReceive {
			type = 2,
			down = false,
			self = false,
			userId = PlayerData.Instance.UserId,
			time = allID [allID.Count - 1],
			month = 0,
			ids = null
		};
		string jsonData = JsonUtility.ToJson (sendInf);
		NetworkClient.Instance.NetworkRequest ((PlayerData.Instance.UserId).ToString (), "content_related", jsonData, GetMoreIdList);
	}

	void GetMoreIdList (BackBean ReceivetData)
	{
		if (!NetworkClient.Instance.IsRequestSucceed (ReceivetData)) {
			return;
		}


		ContentInfoBack getContent = JsonUtility.FromJson<ContentInfoBack> (ReceivetData.backStr);

		// A page of fewer than 10 IDs marks the end of the feed.
		if (getContent.ids.Length < 10) {
			noMoreContent = true;
			noMoreText.SetActive (true);
		}
		// Example: 30 IDs, 25 loaded posts and 10 new IDs give min(10 + 30 - 25, 10) = 10 posts to
		// request next.
		getListCount = Mathf.Min ((getContent.ids.Length + allID.Count - userContents.Count), 10);
		allID.AddRange (getContent.ids);
		SendContentsRequest (allID);
	}

    private void Update()
    {
		// Pull handling runs only after Init has set test on the parent. BaseUpdate below runs
		// every frame regardless.
		if (this.GetComponentInParent<CircleOfFriend> ().test)
        {
            if (Input.GetMouseButtonUp(0))
            {
                loadingCircle.SetActive(false);
                if (!noMoreText.activeSelf && desContent.gameObject.activeInHierarchy)
                {
                    // Loads more when the press ends with content dragged more than 100 units past
                    // its size. For example, a sizeDelta.y of 2000 and an anchored y of 2150
                    // qualify.
                    if (desContent.anchoredPosition.y > desContent.sizeDelta.y + 100 && canFrash)
                    {
                        canFrash = false;
						GetMoreInfo();
                    }
                }
            }
            if (Input.GetMouseButtonDown(0))
            {
                canFrash = true;
                loadingCircle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1200);
            }
            if (Input.GetMouseButton(0))
            {
                if (!noMoreText.activeSelf && desContent.gameObject.activeInHierarchy)
                {
                    if (desContent.anchoredPosition.y > desContent.sizeDelta.y + 100)
                    {
                        // The spinner follows the pull. With the numbers above, y = 150 - (250 /
                        // 2) + 200 = 225. It also spins at 360 degrees per second.
                        loadingCircle.transform.position = new Vector3(
                            loadingCircle.transform.position.x,
						    desContent.anchoredPosition.y - desContent.sizeDelta.y - ((desContent.anchoredPosition.y - desContent.sizeDelta.y + 100) / 2) + 200
                        );
                        loadingCircle.transform.localRotation *= Quaternion.AngleAxis(Time.deltaTime * -360f, Vector3.forward);
						if (!loadingCircle.activeSelf) {
							loadingCircle.SetActive (true);
						}
                    }
					else if (loadingCircle.activeSelf)
                    {
						loadingCircle.SetActive(false);
    				}
                }
				else if (loadingCircle.activeSelf)
                {
					loadingCircle.SetActive(false);
				}
            }
        }

		BaseUpdate ();
    }

	public void Init (List<ContentBean> getData)
	{
		CleanRt ();
        // Removes posts for which FindPostToDrop returns a value. The step-back keeps the loop index
        // on the item that moved into the removed slot. This changes the caller's list in place.
        for (int i = 0; i < getData.Count; i++)
        {
            ContentBean postToDrop = FindPostToDrop(getData[i]);
            if (postToDrop != null)
            {
                getData.Remove(postToDrop);
                i--;
            }
        }
		InitUILoop (getData);
		// Enables the pull-to-load handling in Update.
		this.GetComponentInParent<CircleOfFriend> ().test = true;

	}

	protected override RectTransform CreateCellFunc (ContentBean CellData, RectTransform ParentRt, RectTransform LowCellRt)
	{
		RectTransform backRt;
		if (LowCellRt == null) {
			// A recycled cell from the base is reused and re-parented when one is given. Otherwise
			// a new personLabel is created under desParent.
			backRt = Instantiate (personLabel, desParent).GetComponent<RectTransform> ();
			backRt.GetComponent<CircleOfFriendGroupCtr> ().CheckGroup (CellData, null, true);
		} else {
			backRt = LowCellRt;
			backRt.GetComponent<CircleOfFriendGroupCtr> ().CheckGroup (CellData, null, true);
			backRt.SetParent (desParent);
		}
		return backRt;
	}

	public void CleanRt ()
	{
		CleanCell ();
	}

	protected override void CleanCellFunc (RectTransform ParentRt)
	{
		List<RectTransform> removeList = new List<RectTransform> ();
		// Clears every child of desParent. ParentRt is not used.
		foreach (RectTransform item in desParent.transform) {
			removeList.Add (item);
		}
		for (int i = 0; i < removeList.Count; i++) {
			Destroy (removeList [i].gameObject);
		}
	}

	/// <summary>
	/// Returns null to keep a post and returns the post itself to drop it. Posts are kept when the
	/// author is a Facebook friend, a game friend or the player, or when the post is a system post.
	/// </summary>
	private ContentBean FindPostToDrop(ContentBean post)
    {
        List<PlayerBean> getFriendsInfo = new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll());
        foreach (var item in getFriendsInfo)
        {
            if (item.userId == post.userId)
            {
                return null;
            }
        }
		getFriendsInfo = new List<PlayerBean>(PlayerData.Instance.GetFriendsAll());
        foreach (var item in getFriendsInfo)
        {
            if (item.userId == post.userId)
            {
                return null;
            }
        }
        if (post.userId == PlayerData.Instance.UserId) { return null; }
        if (post.type == 2) { return null; }
		return post;
    }

	protected override void AddCellFunc (List<ContentBean> CellList)
	{
	}
}
