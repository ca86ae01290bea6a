/*
 * Fills one row of the likes or shares list and handles its buttons. Init sets the name and photo
 * and hides both follow buttons for the current user. It shows follow for users in neither friend
 * list and the followed button otherwise, and shows the like icon only when listType is 1. A
 * follow press sends friend_edit, and on success it adds the user to the local friends and swaps
 * the buttons. The profile press requests game_info and opens the own or other blog panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class LikesAndShareLabel : MonoBehaviour
{

	public RawImage headImage;
	public Text userName;
	public GameObject likesPicture;
	public GameObject followButton;
	public GameObject haveFollowButton;
	public Texture defultImg;
	public ReplyBean rectData;

	//离开界面，取消图片的下载任务
	private void OnDisable()
	{
		if (RemoteTextureManager.Instance != null)
		{
			// Cancels only the download tied to this row's head image object, the same object
			// passed to AddUserPhotoTask.
			RemoteTextureManager.Instance.CancelTask(headImage.gameObject);
		}
	}

	//初始化
	public void Init(ReplyBean getData, int listType)
	{
		rectData = getData;
		headImage.texture = defultImg;
        RemoteTextureManager.Instance.AddUserPhotoTask(getData.path, getData.fbid,headImage.gameObject,(Texture2D img)=>
        {
            headImage.texture = img;
        });
		userName.text = getData.name;
		if (getData.userId == PlayerData.Instance.UserId)
		{
			followButton.SetActive(false);
			haveFollowButton.SetActive(false);
		}
		else if (ShowFollowButton(getData))
		{
			followButton.SetActive(true);
			haveFollowButton.SetActive(false);
		}
		else
		{
			followButton.SetActive(false);
			haveFollowButton.SetActive(true);
		}
		likesPicture.SetActive(listType == 1);
	}

	//是否可以添加朋友
	private bool ShowFollowButton(ReplyBean getData)
	{
		// Both friend lists are copied, then scanned by userId; a match in either returns false,
		// and so does the current user's own id.
		List<PlayerBean> fbFriends = new List<PlayerBean>(PlayerData.Instance.GetFbFriendsAll());
		foreach (PlayerBean item in fbFriends)
		{
			if (item.userId == getData.userId)
			{
				return false;
			}
		}
		List<PlayerBean> friends = new List<PlayerBean>(PlayerData.Instance.GetFriendsAll());
		foreach (PlayerBean item in friends)
		{
			if (item.userId == getData.userId)
			{
				return false;
			}
		}
		if (getData.userId == PlayerData.Instance.UserId)
		{
			return false;
		}
		return true;
	}

	//单击添加朋友
	public void ClickFollowButton()
	{
		MusicManager.Instance.PlayPress();
		FriendInfoReceive _receiver = new FriendInfoReceive()
		{
			type = 2,
			userId = rectData.userId
		};
		string sendStr = JsonUtility.ToJson(_receiver);
		NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "friend_edit", sendStr, AddFriendEndAction);
	}

	//添加朋友完成时候的转换
	public void AddFriendEndAction(BackBean ReceivetData)
	{
		if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
			return;
		FriendInfoBack JsonData = JsonUtility.FromJson<FriendInfoBack>(ReceivetData.backStr);
		PlayerBean getData = new PlayerBean()
		{
			userId = rectData.userId
		};
		// The PlayerBean added locally carries only the userId.
		PlayerData.Instance.AddFriends(getData);
		followButton.SetActive(false);
		haveFollowButton.SetActive(true);
	}

	//转到个人界面
	public void ToPersonalCenter()
	{
		MusicManager.Instance.PlayPress();
		GameInfoReceive _receiver = new GameInfoReceive()
		{
			type = 1,
			valueId = rectData.userId,
			ids = new long[] { rectData.userId }
		};
		string sendStr = JsonUtility.ToJson(_receiver);
		NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", sendStr, ShowPanel);
	}
	void ShowPanel(BackBean ReceivetData)
	{
		if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
			return;
		GameInfoBack JsonData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
		// Only the first returned player decides which blog panel opens.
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
