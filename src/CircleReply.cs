/*
 * Shows the replies to one post. IdleData fills the header from PersonLabelData, remembers the
 * post and its ContentBean, and calls RefreshData, which requests replies from the server. GetInfo
 * keeps only type 2 replies and calls Init to sort and display them. When the loop base asks for
 * more cells, AddCellFunc requests the next page, and AddList appends it and ends paging when a
 * page comes back empty. The four panel methods only log, except SkipShow, which also resets
 * scroll positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using XLua;
using UnityEngine.EventSystems;

[Hotfix(HotfixFlag.Stateless)]
public class CircleReply : UILoopPlus<ReplyBean>, IPanelUIBase {
    public GameObject usePerfab;
    public RectTransform desParent;
    public RawImage headImage;
    public Text userName;
    public Text timeText;
    public Text commentText;
    public Text conmentTitle;
    public RawImage commentImage;
    public Text titleCountText;
    public List<ReplyBean> getReplyBean = new List<ReplyBean> ();
    public long currentContentID;
    /// <summary>
    /// Cleared when the first page returns fewer than 20 replies or a later page returns none.
    /// </summary>
    public bool haveMoreText=true;

    /// <summary>
    /// The post being replied to. Init writes the reply count back into it.
    /// </summary>
    private ContentBean parentContent;

    public RectTransform content;

    public void SkipShow () {
        content.anchoredPosition = new Vector2 (content.anchoredPosition.x, 0);
        // Puts the scroll content at the top and sets desParent's y to 1000.
        desParent.anchoredPosition = new Vector2 (desParent.anchoredPosition.x, 1000);
        print ("SkipShow");
    }

    public void BackHide () {
        print ("BackHide");
    }

    public void SkipHide () {
        print ("SkipHide");

    }

    public void BackShow () {
        print ("BackShow");
    }
    public void IdleData (ContentBean getData, PersonLabelData getContentData, ContentBean contentData) {
        haveMoreText=true;
        headImage.texture = getContentData.headImage;
        userName.text = getContentData.userName;
        timeText.text = getContentData.timeText;
        commentText.text = getContentData.commentText;
        commentImage.texture = getContentData.commentImage;

        currentContentID = getData.contentId;
        conmentTitle.text = getContentData.conmentTitle;
        parentContent = contentData;

        RefreshData ();
    }

    public void RefreshData () {
        string fbId="9527";
        // The login fbid replaces the default whenever it is non-empty.
        if(!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
             fbId=FBTools.Instance.LoginFbId;
        }

        // Type 1 fetches replies for currentContentID. replyId 0 asks for the first page.
        ReplyInfoReceive sendInf = new ReplyInfoReceive {
            type = 1,//fetch
            reply = new ReplyBean()
            {
                replyId =0,
                contentId = currentContentID,
                userId =0,
                type = 2,
                time = 0,
                text = string.Empty,
                name = string.Empty,
                fbid = fbId,
                path =PlayerData.Instance.Path
            }
        };

        string jsonData = JsonUtility.ToJson (sendInf);
        NetworkClient.Instance.NetworkRequest ((PlayerData.Instance.UserId).ToString (), "reply_related", jsonData, GetInfo);

    }

    private void GetInfo (BackBean ReceivetData) {
        if (!NetworkClient.Instance.IsRequestSucceed (ReceivetData)) {
            return;
        }



        ReplyInfoBack getInfo = JsonUtility.FromJson<ReplyInfoBack> (ReceivetData.backStr);

        List<string> replyJsons = new List<string> (getInfo.replys);

        // A full refresh replaces the earlier replies instead of appending to them.
        getReplyBean.Clear ();
        if (replyJsons.Count < 20)
        {
            haveMoreText=false;
        }
        foreach (var item in replyJsons)
        {
            ReplyBean reply=JsonUtility.FromJson<ReplyBean>(item);
            // Only replies of type 2 are kept, on this path and in AddList.
            if (reply.type == 2)
            {
                getReplyBean.Add(reply);
            }
        }
       
        Init ();
    }

    public void Init () {
        CleanRt ();
        // The count shown is capped: 1000 or more replies display as "999+".
        titleCountText.text = getReplyBean.Count < 1000 ? getReplyBean.Count.ToString () : "999+";
        // Picks one of two text entries depending on whether there is more than one reply. Literal
        // "\n" sequences in the text become real line breaks.
        conmentTitle.text = getReplyBean.Count > 1 ? TextContentMeta.GetText(5012).Replace("\\n","\n") : TextContentMeta.GetText(5010).Replace("\\n","\n");
        // Sorting descending and then reversing leaves the replies oldest first. For example,
        // times [5, 9, 7] become [9, 7, 5] and then [5, 7, 9].
        getReplyBean = getReplyBean.OrderByDescending (item => item.time).ToList ();
        parentContent.replys = getReplyBean.Count;
        getReplyBean.Reverse ();
        InitUILoop (getReplyBean);
    }

    protected override RectTransform CreateCellFunc (ReplyBean cellData, RectTransform parentRt, RectTransform lowCellRt) {
        RectTransform backRt;
        // A recycled cell from the base is refilled and re-parented when one is given. Otherwise a
        // new one is created from usePerfab.
        if (lowCellRt == null) {
            backRt = Instantiate (usePerfab, desParent).GetComponent<RectTransform> ();
            backRt.GetComponent<CircleReplyRect> ().SetData (cellData);
        } else {
            backRt = lowCellRt;
            backRt.GetComponent<CircleReplyRect> ().SetData (cellData);
            backRt.SetParent (desParent);
        }
        return backRt;
    }

    public void CleanRt () {
        CleanCell ();
    }

    protected override void CleanCellFunc (RectTransform parentRt) {
        List<RectTransform> removeList = new List<RectTransform> ();
        foreach (RectTransform item in desParent.transform) {
            // The child named SouceInfo survives every clean, while all other children of
            // desParent are destroyed.
            if (item.name == "SouceInfo")
            {
                continue;
            }
            removeList.Add (item);
        }
        for (int i = 0; i < removeList.Count; i++) {
            Destroy (removeList[i].gameObject);
        }
    }

    void Update () {
        BaseUpdate ();
    }

    public void ContentToTop () {
        MusicManager.Instance.PlayPress ();
        SpeedinessStart (0);
    }

    protected override void AddCellFunc (List<ReplyBean> CellList) {
        string fbId="9527";
        if(!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
             fbId=FBTools.Instance.LoginFbId;
        }

        ReplyInfoReceive sendInf = new ReplyInfoReceive {
            type = 1,//fetch
            reply = new ReplyBean()
            {
                replyId =getReplyBean.Count > 0 ? getReplyBean[getReplyBean.Count - 1].replyId : 0,
                contentId = currentContentID,
                userId =0,
                type = 2,
                time = 0,
                text = string.Empty,
                name = string.Empty,
                fbid = fbId,
                path = PlayerData.Instance.Path
            }
		};
		

		string jsonData = JsonUtility.ToJson(sendInf);

		NetworkClient.Instance.NetworkRequest(
			(PlayerData.Instance.UserId).ToString(),
			"reply_related",
            jsonData,
			AddList);

	}

	private void AddList(BackBean ReceivetData)
	{

		if (!NetworkClient.Instance.IsRequestSucceed (ReceivetData)) {
			return;
		}

		ReplyInfoBack getInfo = JsonUtility.FromJson<ReplyInfoBack>(ReceivetData.backStr);

        List<string> replyJsons = new List<string>(getInfo.replys);

        // New replies are appended without re-sorting or calling Init again.
        foreach (var item in replyJsons)
        {
            ReplyBean reply=JsonUtility.FromJson<ReplyBean>(item);
            if (reply.type == 2)
            {
                getReplyBean.Add(reply);
            }
        }

        if(replyJsons.Count == 0)
        {
            haveMoreText=false;
        }
	}
}
