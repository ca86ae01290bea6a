/*
 * Fills one reply row from a ReplyBean: its text, its name, a default head image that the
 * downloaded photo replaces, and a relative time label. The row keeps the ReplyBean in SaveData
 * for its buttons. Delete asks for confirmation twice, sends a type 3 reply_related request, and
 * on success removes SaveData from the parent CircleReply list and calls the parent's Init. The
 * profile button requests game_info for the poster and opens either the own or the other-user blog
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CircleReplyRect : MonoBehaviour
{
    public Text commentText;
    public Text timeText;
    public Text nameText;
    public RawImage headImg;
    public Texture defultImg;
    public ReplyBean SaveData;

    //离开界面，取消图片的下载任务
    private void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(null);
        }
    }

    //设置回复
    public void SetData(ReplyBean getData)
    {
        SaveData = getData;
        commentText.text = getData.text;
        nameText.text = getData.name;

        //头图
        headImg.texture = defultImg;
        // The default texture is set first, so the row shows it until this callback swaps in the
        // photo.
        RemoteTextureManager.Instance.AddUserPhotoTask(getData.path, getData.fbid, null, (Texture2D img) =>
        {
            headImg.texture = img;
        });

        //设置时间内容
        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // time counts milliseconds since the Unix epoch in UTC; e.g. 86400000 gives 2 Jan 1970
        // 00:00.
        DateTime getTime = start.AddMilliseconds(getData.time);
        // Branches run from the largest gap down. Over 365 days gives a full date, over 1 day
        // gives month, day and time, then come whole hours above 1, exactly 1 hour, whole minutes
        // above 1, and finally the 1-unit text. E.g. 90 minutes truncates to 1 hour, while 150
        // minutes gives 2.
        if ((NetworkClient.Instance.SystemTime - getTime).TotalDays > 365)
        {
            timeText.text = getTime.ToString("MMM-dd-yyyy");
        }
        else if ((NetworkClient.Instance.SystemTime - getTime).TotalDays > 1)
        {
            timeText.text = getTime.ToString("MMM dd") + " at " + getTime.ToString("H:mm");
        }
        else if ((int)((NetworkClient.Instance.SystemTime - getTime).TotalHours) > 1)
        {
            timeText.text = ((int)((NetworkClient.Instance.SystemTime - getTime).TotalHours)).ToString() + TextContentMeta.GetText(6204).Replace("\\n", "\n");
        }
        else if ((int)((NetworkClient.Instance.SystemTime - getTime).TotalHours) == 1)
        {
            timeText.text = "1" + TextContentMeta.GetText(6206).Replace("\\n", "\n");
        }
        else if ((int)((NetworkClient.Instance.SystemTime - getTime).TotalMinutes) > 1)
        {
            timeText.text = ((int)((NetworkClient.Instance.SystemTime - getTime).TotalMinutes)).ToString() + TextContentMeta.GetText(6205).Replace("\\n", "\n");
        }
        else
        {
            timeText.text = "1" + TextContentMeta.GetText(6207).Replace("\\n", "\n");
        }
    }

    //删除选中的评论(如果是自己的评论)
    public void DeleteSelfCommentButton()
    {
        MusicManager.Instance.PlayPress();
        // Only the reply's own poster gets the confirmation chain; for anyone else the press just
        // plays the sound.
        if (SaveData.userId == PlayerData.Instance.UserId)
        {
            PopConfirmMgr.Instance.ShowPopup(5024, 5006, () =>
           {
               PopupMgr.Instance.ShowPopup(6001, 6039, 5006, 5024, null, DeletComment);
           });
        }
    }
    void DeletComment()
    {
        ReplyInfoReceive sendData = new ReplyInfoReceive()
        {
            type = 3,
            reply = new ReplyBean()
            {
                replyId = SaveData.replyId,
                contentId = SaveData.contentId,
                userId = PlayerData.Instance.UserId,
                type = 2,
                time = SaveData.time,
                text = string.Empty,
                name = PlayerData.Instance.UserName,
                fbid = string.Empty
            }
        };
        string sendStr = JsonUtility.ToJson(sendData);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, DeleteCommentBack);
    }
    //解析收到到的回复数据
    void DeleteCommentBack(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
            return;
        //解析数据
        CircleReply getRoot = GetComponentInParent<CircleReply>();
        int currentCommentCount = 1;
        int.TryParse(getRoot.titleCountText.text, out currentCommentCount);
        // SaveData leaves the parent's getReplyBean before the parent's Init runs, so Init works
        // from the shortened list.
        getRoot.getReplyBean.Remove(SaveData);
        getRoot.Init();
    }

    //转到个人界面
    public void ToPersonCenter()
    {
        MusicManager.Instance.PlayPress();
        GameInfoReceive send = new GameInfoReceive()
        {
            type = 1,
            valueId = 0,
            ids = new long[] { SaveData.userId }
        };
        string sendStr = JsonUtility.ToJson(send);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, ShowPanel);
    }
    void ShowPanel(BackBean ReceivetData)
    {
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
            return;
        GameInfoBack JsonData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        // Only the first returned player is checked: the current user opens the own blog panel,
        // and anyone else opens the other-user panel, which is given that player.
        if (JsonData.players[0].userId == PlayerData.Instance.UserId)
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<SelfDesignBlogMgr>();
        }
        else
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<OtherDesignBlogMgr>().Init(JsonData.players[0]);
        }
    }
}
