/*
 * Runs the reply input box under a CircleReply parent. Every frame it swaps the send buttons and
 * cuts text past 200 characters, and the send button posts the text to reply_related with type 2.
 * On success it clears the box, and when the parent's haveMoreText is false it sends a type 1
 * request for replies after the last one held. A coroutine then scrolls the content down.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CircleReplyInput : MonoBehaviour
{
    public Text inputText;
    public GameObject lightSendButton;
    public GameObject nolightSendButton;

    public RectTransform content;

    //输入框更新缺少active且避免输入上限
    public void Update()
    {
        // Both buttons test the same text, so exactly one is active: the dimmed one when the text
        // is empty, the lit one otherwise.
        nolightSendButton.SetActive(inputText.text == string.Empty);
        lightSendButton.SetActive(inputText.text != string.Empty);
        // Longer text is cut back to its first 200 characters, and the popup shows on that frame;
        // e.g. 230 characters lose the last 30.
        if (GetComponent<InputField>().text.Length > 200)
        {
            //超过200了
            LightHintMgr.Instance.ShowPopup(4009);
            GetComponent<InputField>().text = GetComponent<InputField>().text.Remove(200, GetComponent<InputField>().text.Length - 200);
        }
    }

    //发送评论
    public void SendButtonFunc()
    {
        MusicManager.Instance.PlayPress();
        // Without a logged-in Facebook id, a fixed fallback id string is sent instead.
        string fbID = "9527";
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            fbID = FBTools.Instance.LoginFbId;
        }

        // contentId comes from the nearest CircleReply parent, so this component must sit under
        // one; replyId and time go as 0.
        ReplyInfoReceive data = new ReplyInfoReceive()
        {
            type = 2,
            reply = new ReplyBean()
            {
                replyId = 0,
                contentId = GetComponentInParent<CircleReply>().currentContentID,
                userId = PlayerData.Instance.UserId,
                type = 2,
                time = 0,
                text = GetComponent<InputField>().text,
                name = PlayerData.Instance.UserName,
                fbid = fbID,
                path = PlayerData.Instance.Path
            }
        };
        string sendStr = JsonUtility.ToJson(data);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr, SendCommentBack);
    }

    //发送回复成功之后刷新评论框(清空输入框)
    void SendCommentBack(BackBean ReceivetData)
    {
        // A failed request leaves the typed text in place for another try.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
            return;
        GetComponent<InputField>().text = string.Empty;//清空文本
        LightHintMgr.Instance.ShowPopup(3031);           //评论成功发送
        //取得更新的评论
        if (!GetComponentInParent<CircleReply>().haveMoreText)
        {
            // The request carries the replyId of the last held reply, or 0 for an empty list,
            // along with the current content id.
            CircleReply parentScr = GetComponentInParent<CircleReply>();
            string fbID = "9527";
            if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
            {
                fbID = FBTools.Instance.LoginFbId;
            }

            ReplyInfoReceive data = new ReplyInfoReceive()
            {
                type = 1,
                reply = new ReplyBean()
                {
                    replyId = parentScr.getReplyBean.Count > 0 ? parentScr.getReplyBean[parentScr.getReplyBean.Count - 1].replyId : 0,
                    contentId = parentScr.currentContentID,
                    userId = 0,
                    type = 2,
                    time = 0,
                    text = string.Empty,
                    name = string.Empty,
                    fbid = fbID,
                    path = PlayerData.Instance.Path
                }
            };
            string sendStr = JsonUtility.ToJson(data);
            NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "reply_related", sendStr,
                (BackBean get) =>
                {
                    if (!NetworkClient.Instance.IsRequestSucceed(get))
                        return;
                    ReplyInfoBack JsonData = JsonUtility.FromJson<ReplyInfoBack>(get.backStr);
                    List<string> getlist = new List<string>(JsonData.replys);
                    // With fewer than 10 replies held, the parent reloads through RefreshData and
                    // the fetched entries are dropped; otherwise only type 2 entries are appended
                    // to getReplyBean.
                    if (parentScr.getReplyBean.Count < 10)
                    {
                        parentScr.RefreshData();
                        return;
                    }
                    foreach (string wordjson in getlist)
                    {
                        ReplyBean wordData = JsonUtility.FromJson<ReplyBean>(wordjson);
                        if (wordData.type == 2)
                        {
                            parentScr.getReplyBean.Add(wordData);
                        }
                    }
                });
        }
        //让content的y位置到1200
        StartCoroutine(ToBottom());
    }

    /// <summary>
    /// Runs whether or not the fetch was sent. Each physics update raises the content's y by 1000
    /// times the fixed step until y reaches 1200; e.g. a 0.02 s step moves 20 units, about 60
    /// updates from 0.
    /// </summary>
    IEnumerator ToBottom()
    {
        while (content.anchoredPosition.y < 1200)
        {
            content.anchoredPosition += new Vector2(0, 1000f * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
    }
}
