/*
 * Shows one social post as a UI card and runs its buttons. SetValue binds a post: it fills the
 * like, reply and share counters (shown as "999+" from 1000 up), a relative time, the text and the
 * author, and it queues the picture and photo loads while a spinner turns until the picture
 * callback stops it. SetLikeButton keeps the like button and the count in line with the local like
 * list in PlayerData, and LikeImgButton toggles both and sends the like. The share and open-work
 * actions chain "game_info" requests through callbacks, passing the author along in userBean.
 * OnDisable calls RemoteTextureManager's CancelTask.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class PersonLabel : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty bean so that OnEnable can read the counts before the first SetValue.
    /// </summary>
    public ContentBean contentData = new ContentBean();

    public Text likesText;
    public Text replysText;
    public Text sharesText;
    public Text likeTitle;
    public Text replysTitle;
    public Text shareTitle;
    public Text contentText;
    public Text timeText;
    public RawImage contentImage;		/*照片*/
    private Texture2D shareTexture;
    public RawImage headImage;			/*头像*/
    public GameObject headGroup;
    public Text userNameText;//用户名
    public Texture defultHeadImg;
    /// <summary>
    /// SetLikeButton reads its activeSelf as the like state that the shown count already reflects.
    /// </summary>
    public GameObject likesButton;		/*是否是自己已经点赞的内容*/
    public GameObject noLikesButton;	/*是否是没有点赞的内容*/
    /// <summary>
    /// False while SetValue syncs the like button, so each bind trusts the server value.
    /// SetLikeButton adjusts the like count only on later calls.
    /// </summary>
    bool changeText = false;

    public Transform loadingObj;
    public Text missionName;
    /// <summary>
    /// Set by SetValue. ShareImgButton and ToWorkInfo read it: system posts skip the author lookup
    /// and ask for the design by valueId directly.
    /// </summary>
    bool systemContent = false;

    PlayerBean saveBean;

    /// <summary>
    /// When false, ToPersonalCenter returns at once, with no sound and no request.
    /// </summary>
    bool skipToPerson = true;

    /// <summary>
    /// Shown only for system posts whose valueId is 0.
    /// </summary>
    public GameObject mask;

    public Text topTitle;
    
    void OnDisable()
    {
        // Guards the call so that nothing runs when there is no manager instance.
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask();
        }
    }

    void OnEnable()
    {
        // Brings the button back in line with the like list when the card reappears. After a first
        // SetValue, changeText is true, so a like made elsewhere while the card was hidden also
        // moves the count by one.
        SetLikeButton();
        // Clamps a count that decrements drove below zero. For example, -1 becomes 0, and the
        // likes text and title are then hidden.
        contentData.likes = contentData.likes < 0 ? 0 : contentData.likes;
        // A value of 0 hides the number. For example, 999 shows "999" and 1000 shows "999+".
        likesText.gameObject.SetActive(Mathf.Max(0, contentData.likes) == 0 ? false : true);
        likesText.text = contentData.likes < 1000 ? Mathf.Max(0, contentData.likes).ToString() : "999+";
        likeTitle.gameObject.SetActive(contentData.likes == 0 ? false : true);
        likeTitle.text = TextContentMeta.GetText(5009).Replace(@"\n", "\n");

        replysTitle.gameObject.SetActive(contentData.replys == 0 ? false : true);
        // Text id 5012 is used when there is more than one reply, and 5010 is used for exactly
        // one.
        replysTitle.text = contentData.replys > 1 ? TextContentMeta.GetText(5012).Replace(@"\n", "\n") : TextContentMeta.GetText(5010).Replace(@"\n", "\n");

        replysText.gameObject.SetActive(contentData.replys == 0 ? false : true);
        replysText.text = contentData.replys < 1000 ? contentData.replys.ToString() : "999+";

        shareTitle.gameObject.SetActive(contentData.shares == 0 ? false : true);
        // Text id 5011 is used when there is more than one share, and 5068 is used for exactly
        // one.
        shareTitle.text = contentData.shares > 1 ? TextContentMeta.GetText(5011).Replace(@"\n", "\n") : TextContentMeta.GetText(5068).Replace(@"\n", "\n");

        sharesText.gameObject.SetActive(contentData.shares == 0 ? false : true);
        sharesText.text = contentData.shares < 1000 ? contentData.shares.ToString() : "999+";
    }

    /// <summary>
    /// Binds a post to this card and may be called again on the same card for another post. Later
    /// steps read contentData, systemContent and skipToPerson, and SetLikeButton at the end needs
    /// contentData to be set already.
    /// </summary>
    public void SetValue(ContentBean getData,bool isSystemContent, PlayerBean userPlayerBean, bool skip)
    {		//获得NetworkClient中的contentbean
        contentData = getData;
        systemContent = isSystemContent;
        saveBean = userPlayerBean;

        skipToPerson = skip;

        // The branch tests valueId, but the mission is looked up by attachId. The name is later
        // put into the "{0}" slot of the system post text.
        if(isSystemContent == true && getData.valueId != 0)
        {
            missionName.text = MissionContentMeta.Get(MissionMeta.Get((int)getData.attachId).MissionNameId).TextContent;
        }

        likesText.gameObject.SetActive(Mathf.Max(0, contentData.likes) == 0 ? false : true);
        likesText.text = contentData.likes < 1000 ? Mathf.Max(0, contentData.likes).ToString() : "999+";
        likeTitle.gameObject.SetActive(getData.likes == 0 ? false : true);
        likeTitle.text = TextContentMeta.GetText(5009).Replace(@"\n", "\n");

        replysTitle.gameObject.SetActive(getData.replys == 0 ? false : true);
        replysTitle.text = getData.replys > 1 ? TextContentMeta.GetText(5012).Replace(@"\n", "\n") : TextContentMeta.GetText(5010).Replace(@"\n", "\n");

        replysText.gameObject.SetActive(getData.replys == 0 ? false : true);
        replysText.text = getData.replys < 1000 ? getData.replys.ToString() : "999+";

        shareTitle.gameObject.SetActive(getData.shares == 0 ? false : true);
        shareTitle.text = getData.shares > 1 ? TextContentMeta.GetText(5011).Replace(@"\n", "\n") : TextContentMeta.GetText(5068).Replace(@"\n", "\n");

        sharesText.gameObject.SetActive(getData.shares == 0 ? false : true);
        sharesText.text = getData.shares < 1000 ? getData.shares.ToString() : "999+";

        contentText.text = getData.text;

        // The post time is in milliseconds since the Unix epoch, in UTC. For example, 86,400,000
        // gives 1970-01-02 00:00 UTC.
        DateTime dt = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc)
            .AddMilliseconds(getData.time);

        // Picks a format by age against the client's system time. For example, 30 h gives 1.25
        // days and takes the "MMM dd at H:mm" branch, 5.5 h gives "5" with text 6204, 1.5 h gives
        // "1" with 6206, 54 min gives "54" with 6205, and 90 s truncates to 1 minute, which falls
        // through to the last branch.
        if ((NetworkClient.Instance.SystemTime - dt).TotalDays > 365)					// 超过一年
        {
            // Month names follow the current culture, and the date is in local time.
            timeText.text = dt.ToLocalTime().ToString("MMM-dd-yyyy");
        }
        else if ((NetworkClient.Instance.SystemTime - dt).TotalDays > 1)				// 超过一天
        {
            // The hour is not padded but the minute is. For example, 9 h 5 min shows "9:05".
            timeText.text = dt.ToLocalTime().ToString("MMM dd") + " at " + dt.ToLocalTime().Hour + ":" + dt.ToLocalTime().Minute.ToString("D2");
        }
        else if ((int)(NetworkClient.Instance.SystemTime - dt).TotalHours > 1)			// 不到一天, 多于一个小时
        {
            timeText.text = ((int)(NetworkClient.Instance.SystemTime - dt).TotalHours).ToString() + TextContentMeta.GetText(6204).Replace(@"\n", "\n");
        }
        else if ((int)(NetworkClient.Instance.SystemTime - dt).TotalHours == 1)			// 一个小时
        {
            timeText.text = "1" + TextContentMeta.GetText(6206).Replace(@"\n", "\n");
        }
        else if ((int)(NetworkClient.Instance.SystemTime - dt).TotalMinutes > 1)		// 一小时内, 超过一分钟
        {
            timeText.text = ((int)(NetworkClient.Instance.SystemTime - dt).TotalMinutes).ToString() + TextContentMeta.GetText(6205).Replace(@"\n", "\n");
        }
        else																			// 一分钟内
        {
            timeText.text = "1" + TextContentMeta.GetText(6207).Replace(@"\n", "\n");
        }
        // Reset on every bind so that a card once bound to a system post with valueId 0 doesn't
        // keep the mask.
        mask.SetActive(false);
        if (isSystemContent == true)
        {
            // A system post with no valueId shows only its picture, with no mission name, no
            // author and no name.
            if (getData.valueId == 0)
            {
                mask.SetActive(true);
                missionName.gameObject.SetActive(false);
                headGroup.SetActive(false);
                userNameText.gameObject.SetActive(false);

                // The spinner runs until the picture callback calls StopAllCoroutines, which also
                // stops any other coroutine on this behaviour.
                StartCoroutine(LoadingTexture());
                RemoteTextureManager.Instance.AddCirclePicture(getData.path, null, img =>
                {
                    contentImage.texture = img;
                    shareTexture = img;
                    StopAllCoroutines();
                    loadingObj.gameObject.SetActive(false);
                });
            }
            else
            {
                headGroup.SetActive(true);
                userNameText.gameObject.SetActive(true);

                StartCoroutine(LoadingTexture());
				RemoteTextureManager.Instance.AddWorksPictureTask(getData.path, false, null, img =>
						{
                    contentImage.texture = img;
                    shareTexture = img;
                    StopAllCoroutines();
                    loadingObj.gameObject.SetActive(false);
                });

                // The author is looked up in the JSON strings kept by the parent CircleOfFriend.
                // For system posts, ShareButtonAction and DesignButtonAction later reuse this
                // userBean without fetching a new one.
                userBean = FindePlayerBean(GetComponentInParent<CircleOfFriend>().playerBeanList);
                userNameText.text = userBean.name;
                // The default head stays until the photo callback replaces it.
                headImage.texture = defultHeadImg;

                // A missing key reads as 0. The index picks one of two title and text sets and is
                // flipped and saved below, so each such bind uses the other set from the last one.
                int index = PlayerPrefs.GetInt("titleIndex");
                if(index == 0)
                {
                    topTitle.text = TextContentMeta.GetText(6177).Replace(@"\n", "\n");
                }
                else
                {
                    topTitle.text = TextContentMeta.GetText(6180).Replace(@"\n", "\n");
                }
                if(index == 0)
                {
                    // dt has UTC kind, so this tests the UTC hour. For example, a post at 15:59
                    // UTC uses text 6178 and one at 16:00 UTC uses 6179.
                    if(dt.Hour < 16)
                    {
                        contentText.text = TextContentMeta.GetText(6178).Replace(@"\n", "\n").Replace("{0}", missionName.text);
                    }
                    else
                    {
                        contentText.text = TextContentMeta.GetText(6179).Replace(@"\n", "\n").Replace("{0}", missionName.text);
                    }
                }
                else
                {
                    if(dt.Hour < 16)
                    {
                        contentText.text = TextContentMeta.GetText(6181).Replace(@"\n", "\n").Replace("{0}", missionName.text);
                    }
                    else
                    {
                        contentText.text = TextContentMeta.GetText(6182).Replace(@"\n", "\n").Replace("{0}", missionName.text);
                    }

                }
                index = index == 0 ? 1 : 0;
                // For example, a stored 0 gives title 6177 and stores 1, so the next bind gives
                // title 6180 and stores 0 again.
                PlayerPrefs.SetInt("titleIndex", index);
                PlayerPrefs.Save();

                RemoteTextureManager.Instance.AddUserPhotoTask(userBean.path, userBean.fbid, null, img =>
                {
                    headImage.texture = img;
                });
            }
        }
        else
        {
            // Unity can't start a coroutine on an inactive object, so the spinner is started only
            // when the card is active. The picture task is queued either way.
            if (gameObject.activeInHierarchy)
                StartCoroutine(LoadingTexture());
            RemoteTextureManager.Instance.AddWorksPictureTask(getData.path, false, null, img =>
            {
                contentImage.texture = img;
                shareTexture = img;
                StopAllCoroutines();
                loadingObj.gameObject.SetActive(false);
            });

            // With no bean given, FindUserName finds the name and also starts the head photo load.
            if (userPlayerBean == null)
            {
                userNameText.text = FindUserName(getData.userId);
            }
            else
            {
                userNameText.text = userPlayerBean.name;
                RemoteTextureManager.Instance.AddUserPhotoTask(userPlayerBean.path, userPlayerBean.fbid, null, img =>
                {
                    headImage.texture = img;
                });
            }
        }

        // This call only sets the button state, also when the card was bound before to another
        // post. Counts are adjusted only on later calls.
        changeText = false;
        SetLikeButton();
        changeText = true;
    }

    /// <summary>
    /// Parses each JSON string in turn and returns the first player whose userId matches the post's
    /// author. An empty list or no match gives a new default PlayerBean, so the caller still gets
    /// an object to read the name from.
    /// </summary>
    private PlayerBean FindePlayerBean(List<string> list)
    {
        foreach (var item in list)
        {
            var bean = JsonUtility.FromJson<PlayerBean>(item);
            if(bean.userId == contentData.userId)
            {
                return bean;
            }
        }
        return new PlayerBean();
    }

    /// <summary>
    /// Turns by -360 × fixedDeltaTime degrees at each fixed step, which is one turn per second of
    /// fixed time. For example, with a 0.02 step it turns 7.2° per step, 50 steps per turn. The
    /// loop never ends by itself and is stopped only by StopAllCoroutines or by disabling the
    /// object.
    /// </summary>
    IEnumerator LoadingTexture()
    {
        while (true)
        {
            loadingObj.localRotation *= Quaternion.AngleAxis(Time.fixedDeltaTime * -360, Vector3.forward);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// The local like list is the source of truth. When the list and the visible button disagree
    /// outside SetValue, the count is moved by one to match. For example, liked elsewhere with
    /// the button off and 4 likes gives 5 likes and the button on.
    /// </summary>
    void SetLikeButton()
    {
        // Copies the list before searching it.
        var list = new List<long>(PlayerData.Instance.GetLikeListAll());
        if (!list.Contains(contentData.contentId))
        {
            if (changeText == true)
            {
                // The count is changed only when the button shows the other state, so repeated
                // calls with no change in the list don't count twice.
                if (likesButton.activeSelf == true)
                {
                    contentData.likes--;
                    likesText.gameObject.SetActive(Mathf.Max(0, contentData.likes) == 0 ? false : true);
                    likesText.text = contentData.likes < 1000 ? Mathf.Max(0, contentData.likes).ToString() : "999+";
                    likeTitle.gameObject.SetActive(contentData.likes == 0 ? false : true);
                    likeTitle.text = TextContentMeta.GetText(5009).Replace(@"\n", "\n");
                }
            }
            likesButton.SetActive(false);
            noLikesButton.SetActive(true);
        }
        else
        {
            if (changeText == true)
            {
                if (likesButton.activeSelf == false)
                {
                    contentData.likes++;
                    likesText.gameObject.SetActive(Mathf.Max(0, contentData.likes) == 0 ? false : true);
                    likesText.text = contentData.likes < 1000 ? Mathf.Max(0, contentData.likes).ToString() : "999+";
                    likeTitle.gameObject.SetActive(contentData.likes == 0 ? false : true);
                    likeTitle.text = TextContentMeta.GetText(5009).Replace(@"\n", "\n");
                }
            }
            likesButton.SetActive(true);
            noLikesButton.SetActive(false);
        }
    }

    /// <summary>
    /// Looks for the author among the friends from PlayerData.GetFbFriendsAll, then among those
    /// from GetFriendsAll, then checks the player's own id, and the first match wins. Each match
    /// sets the default head and queues the real photo. With no match it returns "N" and leaves
    /// headImage as it was.
    /// </summary>
    string FindUserName(long userID)
    {
        List<PlayerBean> fbFriends = new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll());
        foreach (var item in fbFriends)
        {
            if (item.userId == userID)
            {
                headImage.texture = defultHeadImg;
                RemoteTextureManager.Instance.AddUserPhotoTask(item.path, item.fbid, null, img =>
                {
                    headImage.texture = img;
                });
                return item.name;
            }
        }
        List<PlayerBean> friends = new List<PlayerBean>(PlayerData.Instance.GetFriendsAll());
        foreach (var item in friends)
        {
            if (item.userId == userID)
            {
                headImage.texture = defultHeadImg;
                RemoteTextureManager.Instance.AddUserPhotoTask(item.path, item.fbid, null, img =>
                {
                    headImage.texture = img;
                });
                return item.name;
            }
        }
        if (userID == PlayerData.Instance.UserId)
        {
            headImage.texture = defultHeadImg;
            // For the player's own post, the photo comes from PlayerData's own path and the
            // current login id.
            RemoteTextureManager.Instance.AddUserPhotoTask(PlayerData.Instance.Path, FBTools.Instance.LoginFbId, null, img =>
            {
                headImage.texture = img;
            });
            return PlayerData.Instance.UserName;
        }
        return "N";
    }

    /// <summary>
    /// Sends the like request first and then toggles locally from the like list. For example, a
    /// post not in the list with 4 likes goes to 5 likes, the button turns on and the id is added.
    /// A second press goes back to 4 and removes the id.
    /// </summary>
    public void LikeImgButton()
    {
        MusicManager.Instance.PlayPress();
        SendLikeMessage();
        var list = new List<long>(PlayerData.Instance.GetLikeListAll());
        if (!list.Contains(contentData.contentId))
        {
            likesButton.SetActive(true);
            noLikesButton.SetActive(false);
            contentData.likes++;
            PlayerData.Instance.AddLikeList(contentData.contentId);
        }
        else
        {
            likesButton.SetActive(false);
            noLikesButton.SetActive(true);
            contentData.likes--;
            PlayerData.Instance.RemoveLikeList(contentData.contentId);
        }
        // Below zero, the text shows "0", and the title and number are hidden.
        likesText.text = contentData.likes < 1000 ? Mathf.Max(0, contentData.likes).ToString() : "999+";
        likeTitle.gameObject.SetActive(Mathf.Max(0, contentData.likes) > 0 ? true : false);
        likesText.gameObject.SetActive(Mathf.Max(0, contentData.likes) > 0 ? true : false);
    }

    public void SendLikeMessage()
    {
        MusicManager.Instance.PlayPress();
        // Fallback id used when there is no login id.
        string fbId = "9527";
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            fbId = FBTools.Instance.LoginFbId;
        }
        // Outer type 2 with reply type 1 is the message sent for a like. ShareCallBack sends the
        // same shape with reply type 3.
        ReplyInfoReceive sendData = new ReplyInfoReceive()
        {
            type = 2,
            reply = new ReplyBean()
            {
                replyId = 0,
                contentId = contentData.contentId,
                userId = PlayerData.Instance.UserId,
                type = 1,
                time = 0,
                text = string.Empty,
                name = PlayerData.Instance.UserName,
                fbid = fbId,
                path = PlayerData.Instance.Path
            }
        };
        string sendStr = JsonUtility.ToJson(sendData);

        // The arguments are the caller's user id, the route name, the JSON body and the callback
        // that gets the response.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, GetLikeData);
    }

    public void GetLikeData(BackBean ReceivetData)
    {
    }

    public void LikeTextButton()					//喜欢
    {
        MusicManager.Instance.PlayPress();
        // The number 1 is the same number used as the reply type in SendLikeMessage.
        // ShareTextButton passes 3, which matches the share reply.
        GetComponentInParent<MainUI>().ShowPanel<LikesAndShare>().GetListData(1, contentData);
    }

    public void CommentTextButton()
    {
        MusicManager.Instance.PlayPress();
        // Passes what the card shows at this moment, including loaded textures, so that the reply
        // panel can draw the post header.
        PersonLabelData newData = new PersonLabelData()
        {
            headImage = headImage.texture,
            userName = userNameText.text,
            timeText = timeText.text,
            commentText = contentText.text,
            commentImage = contentImage.texture,
            conmentTitle = replysTitle.text
        };
        GetComponentInParent<MainUI>().ShowPanel<CircleReply>().IdleData(contentData, newData, this.contentData);
    }

    public void CommentImgButton()                 //评论
    {
        MusicManager.Instance.PlayPress();
        // Builds the same snapshot as CommentTextButton and opens the same panel.
        PersonLabelData newData = new PersonLabelData()
        {
            headImage = headImage.texture,
            userName = userNameText.text,
            timeText = timeText.text,
            commentText = contentText.text,
            commentImage = contentImage.texture,
            conmentTitle = replysTitle.text
        };
        GetComponentInParent<MainUI>().ShowPanel<CircleReply>().IdleData(contentData, newData, this.contentData);
    }

    public void ShareImgButton()					//分享
    {
        MusicManager.Instance.PlayPress();
        // User posts take four steps: fetch the author by userId into userBean (ShareGetDesign),
        // fetch the design by valueId (ShareButtonAction), share, then report the share
        // (ShareCallBack) and bump the count (ShareAction). System posts start at the design
        // fetch.
        if (systemContent == false)
        {
            GameInfoReceive sendData = new GameInfoReceive()
            {
                type = 1,
                valueId = 0,
                ids = new long[1] { contentData.userId }
            };
            string sendStr = JsonUtility.ToJson(sendData);

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, ShareGetDesign);
        }
        else
        {
            GameInfoReceive sendData = new GameInfoReceive()						//向服务器发送需要获取的数据
            {
                type = 2,
                valueId = 0,
                ids = new long[1] { contentData.valueId }
            };
            string sendStr = JsonUtility.ToJson(sendData);

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, ShareButtonAction);
        }
    }

    public void ShareGetDesign(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        GameInfoBack getData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);

        // The first player returned is taken as the author and kept for ShareButtonAction.
        userBean = getData.players[0];

        GameInfoReceive sendData = new GameInfoReceive()
        {
            type = 2,
            valueId = 0,
            ids = new long[1] { contentData.valueId }
        };
        string sendStr = JsonUtility.ToJson(sendData);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, ShareButtonAction);
    }

    /// <summary>
    /// Written by SetValue for system posts and by ShareGetDesign and GetDesignData. It is read by
    /// the last step of the share and work chains, so the most recent write wins.
    /// </summary>
    private PlayerBean userBean;

    private void ShareButtonAction(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        GameInfoBack getData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        // Shares with the stored author and the first design returned, and calls ShareCallBack
        // once the share finishes.
        FBTools.Instance.FacebookShare(userBean, getData.designs[0], ShareCallBack);
    }

    private void ShareCallBack()
    {
        string fbId = "9527";
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            fbId = FBTools.Instance.LoginFbId;
        }
        ReplyInfoReceive sendData = new ReplyInfoReceive()
        {
            type = 2,
            reply = new ReplyBean()
            {
                replyId = 0,
                contentId = contentData.contentId,
                userId = PlayerData.Instance.UserId,
                type = 3,
                time = 0,
                text = string.Empty,
                name = PlayerData.Instance.UserName,
                fbid = fbId,
                path = PlayerData.Instance.Path
            }
        };
        
        string sendStr = JsonUtility.ToJson(sendData);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, ShareAction);
    }

    private void ShareAction(BackBean ReceivetData)
    {
        // The count moves only after the server reports success. For example, going from 1 to 2
        // shares switches the title from text 5068 to 5011.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        contentData.shares++;
        sharesText.text = contentData.shares < 1000 ? contentData.shares.ToString() : "999+";
        sharesText.gameObject.SetActive(contentData.shares > 0 ? true : false);
        shareTitle.gameObject.SetActive(contentData.shares > 0 ? true : false);
        shareTitle.text = contentData.shares > 1 ? TextContentMeta.GetText(5011).Replace(@"\n", "\n") : TextContentMeta.GetText(5068).Replace(@"\n", "\n");
    }

    public void ShareTextButton()
    {
        MusicManager.Instance.PlayPress();
        GetComponentInParent<MainUI>().ShowPanel<LikesAndShare>().GetListData(3, contentData);
    }

    /// <summary>
    /// Fetches the post's author and opens the player's own blog or the other player's blog,
    /// depending on the id returned.
    /// </summary>
    public void ToPersonalCenter()
    {
        if(skipToPerson == false)
        {
            return;
        }
        MusicManager.Instance.PlayPress();
        GameInfoReceive sendData = new GameInfoReceive()
        {
            type = 1,
            valueId = 0,
            ids = new long[1] { contentData.userId }
        };
        string sendStr = JsonUtility.ToJson(sendData);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, PersonalButtonAction);
    }

    private void PersonalButtonAction(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        GameInfoBack getData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);

        // Compares the fetched player with the logged-in user to choose the panel.
        if (getData.players[0].userId == PlayerData.Instance.UserId)
        {
            GetComponentInParent<MainUI>().ShowPanel<SelfDesignBlogMgr>();
        }
        else
        {
            GetComponentInParent<MainUI>().ShowPanel<OtherDesignBlogMgr>().Init(getData.players[0]);
        }
    }

    /// <summary>
    /// Takes the same two paths as ShareImgButton, but ends by opening the design info panel
    /// instead of sharing.
    /// </summary>
    public void ToWorkInfo()
    {
        MusicManager.Instance.PlayPress();
        if (systemContent == false)
        {
            GameInfoReceive sendData = new GameInfoReceive()
            {
                type = 1,
                valueId = 0,
                ids = new long[1] { contentData.userId }
            };
            string sendStr = JsonUtility.ToJson(sendData);

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, GetDesignData);
            return;
        }
        else
        {
            GameInfoReceive sendData = new GameInfoReceive()
            {
                type = 2,
                valueId = 0,
                ids = new long[1] { contentData.valueId }
            };
            string sendStr = JsonUtility.ToJson(sendData);

            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, DesignButtonAction);
        }
    }

    /// <summary>
    /// Stores the fetched author in userBean before the design request, because DesignButtonAction
    /// reads it when the design arrives.
    /// </summary>
    public void GetDesignData(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        GameInfoBack getData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        userBean = getData.players[0];
        GameInfoReceive sendData = new GameInfoReceive()
        {
            type = 2,
            valueId = 0,
            ids = new long[1] { contentData.valueId }
        };
        string sendStr = JsonUtility.ToJson(sendData);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, DesignButtonAction);
    }

    private void DesignButtonAction(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData)) return;
        GameInfoBack getData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        // Opens the panel with the stored author and the first design returned.
        GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(userBean, getData.designs[0]);
    }
}
