/*
 * Animates an average rating as a counting number and a row of filling stars. Init clamps the vote
 * to 5, resets every star and starts two coroutines. ShowVote counts the label up, and ShowStar
 * fills stars in turn by starting itself for the next star and waiting on it. The shared index and
 * currentVote fields carry progress through these nested calls, so the outer calls stop once the
 * inner one passes the vote. The animation list needs at least as many entries as the image list,
 * and the image list cannot be empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

/// <summary>
/// 星星平均星级管理
/// </summary>
[Hotfix]
public class StarsCtr : MonoBehaviour
{
    #region Constructor
    #endregion

    #region Members
    [SerializeField] Text m_Vote;
    [SerializeField] List<FilledImage> m_FilledImageList;
    [SerializeField] List<FilledImage> m_FilledAnimationList;
    /// <summary>
    /// Fill units per second for both the stars and the label; at 8, a vote of 4 takes about half a
    /// second.
    /// </summary>
    private float m_Speed = 8;                               //星星亮的速度
    private float Vote;
    private float currentVote;
    private int index;
    #endregion

    #region RegisterEvents
    #endregion

    #region Methods
    public void Init(float Vote)
    {
        if(Vote <= 5)
        {
            this.Vote = Vote;
        }
        else
        {
            this.Vote = 5;
        }

        for (int i = 0; i < m_FilledImageList.Count; i++)
        {
            m_FilledImageList[i].fillAmount = 0;
            m_FilledAnimationList[i].fillAmount = 0;
        }

        // Stops any earlier run before index and currentVote are reset, so it cannot keep writing
        // to those shared fields.
        StopAllCoroutines();
        index = 0;
        currentVote = 0;
        StartCoroutine(ShowVote(this.Vote));
        StartCoroutine(ShowStar(m_FilledImageList[index], m_FilledAnimationList[index]));
    }

    private bool isFinish()
    {        
        // The comparison is strict, so filling continues until currentVote goes past the vote, not
        // just up to it.
        return currentVote > Vote;
    }

    /// <summary>
    /// 展示平均评分数字
    /// </summary>
    IEnumerator ShowVote(float Vote)
    {
        float t = 0;
        while (t < Vote)
        {            
            m_Vote.text = t.ToString("0.00");
            t += m_Speed * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        m_Vote.text = Vote.ToString("0.00");
    }

    /// <summary>
    /// 展示星星动画
    /// </summary>
    IEnumerator ShowStar(FilledImage filledImage, FilledImage filledAnimation)
    {        
        while (!isFinish())
        {            
            if (filledImage.fillAmount == 1)
            {
                filledAnimation.fillAmount = 1;
                filledAnimation.gameObject.GetComponent<Animation>().Play("an_Star_fadeout");

                // Snaps progress to the count of full stars, which removes drift from the frame
                // steps.
                currentVote = index + 1;

                index++;
                if (m_FilledImageList.Count > index)
                {
                    yield return StartCoroutine(ShowStar(m_FilledImageList[index], m_FilledAnimationList[index]));
                }
                else
                {
                    // The last star: index goes back to it, so the flash below can run for it.
                    index--;
                    break;
                }
            }
            else
            {
                // Example: with a vote of 2.5 the first two stars fill fully, then the third grows
                // until currentVote passes 2.5, which leaves it about half full.
                filledImage.fillAmount += Time.deltaTime * m_Speed;
                currentVote += Time.deltaTime * m_Speed;
                yield return new WaitForFixedUpdate();
            }
        }

        //只会有一次
        if (m_FilledImageList.Count > index)
        {
            // With five stars this holds only for a vote of 5 after the clamp; 4.9 gives 4 / 5 = 0
            // and skips the extra flash.
            if((int)Vote / (m_FilledImageList.Count) > 0)
            {
                m_FilledAnimationList[index].fillAmount = 1;
                m_FilledAnimationList[index].gameObject.GetComponent<Animation>().Play("an_Star_fadeout");
                // Ends every coroutine on this component, including the outer ShowStar calls still
                // waiting on this one.
                StopAllCoroutines();
            }
        }
    }
    #endregion
}
