/*
 * Fills one ranking cell from a DesignBean and the player list. SetData stores the work, finds its
 * author by userId, queues remote loads of the work picture and the author's photo with this cell
 * as owner, and shows the right or left button according to the type argument. The two navigation
 * methods open panels through the MainUI found among the parents. ToPersonalButton measures the
 * time since the last press, up to 0.2 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
[Hotfix]
public class RankingWorksListRect : MonoBehaviour
{
    public RawImage workImg;
    public RawImage headImg;
    public Text userName;
    public Texture defultImg;
    public GameObject leftButton;
    public GameObject rightButton;
    public DesignBean rectDesignData;
    public PlayerBean rectUserData;

    void OnDisable()
    {
        // Disabling the cell cancels its own picture tasks (those queued with this cell as owner).
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(gameObject);
        }
    }

    public void SetData(DesignBean getDesignData, List<PlayerBean> getUserData, int type)
    {
        //图片轮巡
        RemoteTextureManager.Instance.AddWorksPictureTask(

            getDesignData.path,
            false,
            gameObject,
            img => { workImg.texture = img; });
        //数据初始化
        //获取作品数据
        rectDesignData = getDesignData;
        //匹配用户数据
        rectUserData = FindPlayerData(getDesignData, getUserData);
        //添加用户名数据
        userName.text = rectUserData.name;
        //添加头像路径
        headImg.texture = defultImg;
       
        RemoteTextureManager.Instance.AddUserPhotoTask(

            rectUserData.path,
            rectUserData.fbid,
            gameObject,
            img => { headImg.texture = img; });
        // Type 1 shows only the right button, type 2 only the left, and any other value hides
        // both.
        rightButton.SetActive(type == 1);
        leftButton.SetActive(type == 2);

    }
    //通过userID获取对应用户信息
    PlayerBean FindPlayerData(DesignBean getDesignData, List<PlayerBean> getUserData)
    {
        // Returns the first player whose userId matches, or an empty player when none does, so
        // SetData can still fill the cell.
        foreach (PlayerBean unit in getUserData)
        {
            if (unit.userId == getDesignData.userId)
            {
                return unit;
            }
        }
        return new PlayerBean();
    }
    public void ToDesignCenter()
    {
        gameObject.GetComponentInParent<MainUI>().ShowPanel<UserDesignInfoMgr>().Init(rectUserData, rectDesignData);
    }
    //设计博客
    public void ToPersonalCenter()
    {
        // The viewer's own designs open SelfDesignBlogMgr without Init; anyone else's open
        // OtherDesignBlogMgr, initialised with this cell's player.
        if (rectUserData.userId == PlayerData.Instance.UserId)
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<SelfDesignBlogMgr>();
        }
        else
        {
            gameObject.GetComponentInParent<MainUI>().ShowPanel<OtherDesignBlogMgr>().Init(rectUserData);
            
        }

    }
}
//作品界面按压判定
public class ToPersonalButton :MonoBehaviour,UnityEngine.EventSystems.IPointerDownHandler
{
   public  float  pressTime;
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Each press restarts the timer: pressTime goes back to 0 and grows by one frame's delta
        // until it reaches at least 0.2, then stops.
        StopAllCoroutines();
         StartCoroutine(CountTime());
    }

    System.Collections.IEnumerator CountTime()
    {
        pressTime = 0;
        while (pressTime < 0.2f)
        {
            pressTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
