/*
 * Shows one work in a vote cell and plays its reveal. Init resets the cell for a design: it sets
 * star targets, hides the overlays, zeroes the stars and queues the work image. StartAnimat shows
 * the voter and starts timed coroutines. The voting overlay fades in, the stars fill from 0.2s,
 * the overlays swap at 2.5s and the vote count plays at 2.7s. The badge and the count appear only
 * when the vote id equals this design's id. StopAnimat jumps straight to that end state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class VoteWorksCell : MonoBehaviour
{
    [SerializeField]
    private GameObject LoadingGo;
    [SerializeField]
    private RawImage WorksImage;            //作品图片
    [SerializeField]
    private Text VoteText;                  //投票描述文字
    [SerializeField]
    private RawImage UserPhoto;             //玩家头像
    [SerializeField]
    private Text UserName;                  //玩家姓名
    [SerializeField]
    private Image[] WorksStar;              //作品星星
    [SerializeField]
    private Image[] WorksStarAnimat;        //作品星星动画
    [SerializeField]
    private GameObject VotingGo;            //正在投票对象
    [SerializeField]
    private GameObject VoteGo;              //已经投票对象
    [SerializeField]
    private GameObject VoteNumGo;           //已经投票数对象
    [SerializeField]
    private Texture DefaultPhoto;           //默认头像图片

    private Animation VotingAnimat;         //正在投票动画组件
    private Animation VoteAnimat;           //已经投票动画组件
    private Animation VoteNumAnimat;        //投票数动画组件
    private Animation[] StarAnimat;         //星星动画组件

    private DesignBean MyDesign;            //保存作品数据
    private PlayerBean MyUser;              //保存作品对应的玩家数据
    /// <summary>
    /// Compared with MyDesign.designId to decide whether this cell shows the voted badge, the count
    /// and the vote text.
    /// </summary>
    private long MyVoteId;                  //保存理应投票的作品id

    /// <summary>
    /// Between 0 and 5 and possibly fractional, e.g. 3.5.
    /// </summary>
    private float WorksStarNum;             //作品星星数量
    /// <summary>
    /// Index into WorksStar of the star being filled.
    /// </summary>
    private int CurrentStar;                //当前正在操控的星星

    /// <summary>
    /// Fill target for the current star: 1 for a whole star, or the remaining fraction for the last
    /// one.
    /// </summary>
    private float starLimit;

    private void OnDestroy()
    {
        //作品图片和头像可能会被缓存，无论是否缓存成功，在cell销毁时去除本对象的添加图片的队列任务
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(this.gameObject);
        }
    }

    /// <summary>
    /// (必执行的方法)
    /// 初始化
    /// </summary>
    /// <param name="Works">显示的作品数据</param>
    /// <param name="User">显示的玩家数据</param>
    public void Init(DesignBean Works, PlayerBean User,bool IsVote,long VoteId)
    {
        MyDesign = Works;
        MyUser = User;

        MyVoteId = VoteId;

        // Star values are in hundredths: 350 gives 3.5 stars, and 720 is capped at 5.
        WorksStarNum = (Works.star / 100f) >= 5f ? 5f : (Works.star / 100f);

        // Starting state: voting overlay opaque, voted badge transparent.
        VotingGo.GetComponent<CanvasGroup>().alpha = 1f;
        VoteGo.GetComponent<CanvasGroup>().alpha = 0f;

        VotingAnimat = VotingGo.GetComponent<Animation>();
        VoteAnimat = VoteGo.GetComponent<Animation>();
        VoteNumAnimat = VoteNumGo.GetComponent<Animation>();

        // WorksStarAnimat is indexed alongside WorksStar, so it needs at least as many entries.
        StarAnimat = new Animation[WorksStar.Length];

        for (int i = 0; i < WorksStar.Length; i++)
        {
            // Stars start empty and their effect images transparent until PlayStarAnimat fills
            // them.
            WorksStar[i].fillAmount = 0f;
            WorksStarAnimat[i].color = new Color(1, 1, 1, 0);

            StarAnimat[i] = WorksStarAnimat[i].gameObject.GetComponent<Animation>();
        }

        // Cancels tasks tied to this object before queuing the one for this design.
        RemoteTextureManager.Instance.CancelTask(this.gameObject);

        //如果是玩家自己的作品
        if (MyUser == null)
        {
            // The loading indicator is shown only in this case; the callback below hides it again.
            LoadingGo.SetActive(true);
            WorksImage.gameObject.SetActive(false);
        }

        //显示作品图片(如果是玩家则显示loading)
        RemoteTextureManager.Instance.AddWorksPictureTask(Works.path, false, this.gameObject, (Texture2D MyTexture) =>
        {
            // The callback shows the image and hides loading whichever branch ran above.
            WorksImage.gameObject.SetActive(true);
            WorksImage.texture = MyTexture;

            LoadingGo.SetActive(false);
        });



        //在有clone对象的时候，在cell销毁的时候，被销毁的cell还是clone，
        //这时cell创建clone会调用上一个cell没有播放动画的地方额外开启动画
        //所以不是clone对象的时候，重置动画参数，把cell显示设置为原始状态
        if (IsVote)
        {
            // Voted cells go straight to the end state, though StopAnimat returns early while
            // MyUser is null.
            StopAnimat();
        }
        else
        {
            // The whole overlay parent stays hidden until StartAnimat re-enables it.
            VotingGo.transform.parent.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 开始动画
    /// </summary>
    /// <param name="User">显示的玩家数据</param>
    /// <param name="VoteId">理应投票的作品id</param>
    public void StartAnimat(PlayerBean User, long VoteId)
    {
        // Replaces the user and vote id from Init with the voter shown by this animation.
        MyUser = User;
        MyVoteId = VoteId;

        VotingGo.transform.parent.gameObject.SetActive(true);

        VoteText.text = TextContentMeta.GetText(6084);

        // The default photo stays until the remote one loads.
        UserPhoto.texture = DefaultPhoto;

        RemoteTextureManager.Instance.AddUserPhotoTask(User.path, User.fbid, this.gameObject, (Texture2D MyTexture) =>
        {
            UserPhoto.texture = MyTexture;
        });

        UserName.text = User.name;


        // The vote text block appears only on the design that received the vote.
        if (VoteId == MyDesign.designId)
        {
            VoteText.transform.parent.parent.gameObject.SetActive(true);
        }
        else
        {
            VoteText.transform.parent.parent.gameObject.SetActive(false);
        }

        // Filling restarts at the first star; Init zeroed the fill amounts.
        CurrentStar = 0;

        PlayVotingFadein();
    }

    /// <summary>
    /// 停止动画
    /// </summary>
    public void StopAnimat()
    {
        // A cell without a user, such as one initialised with a null User, keeps its current
        // display.
        if (MyUser == null)
        {
            return;
        }

        // End state: voting overlay and count hidden, voted badge visible only if this design got
        // the vote.
        VotingGo.transform.parent.gameObject.SetActive(true);
        VotingGo.GetComponent<CanvasGroup>().alpha = 0f;
        VoteNumGo.GetComponent<CanvasGroup>().alpha = 0f;

        if (MyVoteId == MyDesign.designId)
        {
            VoteGo.GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            VoteGo.GetComponent<CanvasGroup>().alpha = 0f;
        }
    }

    /// <summary>
    /// 开始投票fadein动画
    /// </summary>
    private void PlayVotingFadein()
    {
        // The timers below are independent coroutines started now, so the 2.5s overlay swap does
        // not wait for the star fill to finish.
        VotingAnimat.Play("an_Voting_fadein");

        StartCoroutine(Wait(0.2f, PlayStarAnimat));

        StartCoroutine(Wait(2.5f, () =>
        {
            // The count is hidden before the swap and reappears at 2.7s if this design got the
            // vote.
            VoteNumGo.GetComponent<CanvasGroup>().alpha = 0f;
            PlayVotingFadeout();
            PlayVoteFadein();
        }));

        StartCoroutine(Wait(2.7f, PlayVoteNum));
    }

    /// <summary>
    /// 开始投票fadeout动画
    /// </summary>
    private void PlayVotingFadeout()
    {
        VotingAnimat.Play("an_Voting_fadeout");
    }

    /// <summary>
    /// 星星动画
    /// </summary>
    private void PlayStarAnimat()
    {
        // With WorksStarNum 3.5, stars 0 to 2 get a limit of 1 and star 3 gets 0.5.
        starLimit = (WorksStarNum - CurrentStar) >= 1f ? 1f : (WorksStarNum - CurrentStar);

        StartCoroutine(Wait(0.02f, PlayCurrentStar));
    }

    private void PlayCurrentStar()
    {
        // Adds 0.1 per step about every 0.01s, so a whole star takes about ten steps and stops at
        // the first value not below starLimit.
        if (WorksStar[CurrentStar].fillAmount < starLimit)
        {
            WorksStar[CurrentStar].fillAmount += 0.1f;

            StartCoroutine(Wait(0.01f, PlayCurrentStar));
        }
        else
        {
            //播一次星星动画
            if (starLimit == 1f)
            {
                // Only a star whose limit is exactly 1 plays its effect, so a partial last star
                // does not.
                StarAnimat[CurrentStar].Play();
            }


            CurrentStar++;

            // With 3.5 stars, CurrentStar runs 0 to 3 and stops at 4. With 0 stars, one pass runs
            // with limit 0 and fills nothing.
            if ((WorksStarNum - CurrentStar) > 0)
            {
                PlayStarAnimat();
            }
        }
    }

    /// <summary>
    /// 已经投票fadein动画
    /// </summary>
    private void PlayVoteFadein()
    {
        // The badge animates only on the voted design; otherwise its alpha stays 0 from Init.
        if (MyVoteId == MyDesign.designId)
        {
            VoteAnimat.Play();
        }
    }

    /// <summary>
    /// 已经投票数动画
    /// </summary>
    private void PlayVoteNum()
    {
        // Makes the count visible only on the voted design before playing it.
        if (MyVoteId == MyDesign.designId)
        {
            VoteNumGo.GetComponent<CanvasGroup>().alpha = 1f;
            VoteNumAnimat.Play();
        }
    }

    /// <summary>
    /// 协程等待时间
    /// </summary>
    /// <param name="WaitSecond">等待时间</param>
    /// <param name="Callback">协程后执行的回调</param>
    /// <returns></returns>
    IEnumerator Wait(float WaitSecond, Action Callback)
    {
        // Waits in scaled time, and like any coroutine it stops if this object is deactivated or
        // destroyed, so the callback never runs then.
        yield return new WaitForSeconds(WaitSecond);

        if (Callback != null)
        {
            Callback();
        }
    }
}
