/*
 * Shows the time left on a mission, hides itself for the design mission, and otherwise counts down
 * once per real second. The panel is hidden at one hour or more, shown in blue above ten minutes
 * and in red after that. At zero it shows a timeout popup whose OK returns to main page 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MissionCountDownCtrl : MonoBehaviour
{
    public Text CountDownText;

    RectTransform MainRt;

    MissionMeta MyMission;

    /// <summary>
    /// Read once in Init and then only decremented here; the mission's remaining time is not read
    /// again.
    /// </summary>
    long CountDownSecond;

    /// <summary>
    /// Lets colour and scale change only on a state change; NONE makes the first tick apply them.
    /// </summary>
    TimeState NowState;

    enum TimeState
    {
        NONE,

        NOTSHOW,

        SHOWBULE,

        SHOWRED
    }

    public void Init(int MissionId)
    {
        if (MissionId == DesignEnteredPanel.Init_Design_Missionid)
        {
            gameObject.SetActive(false);
        }
        else
        {
            NowState = TimeState.NONE;
            MyMission = MissionMeta.Get(MissionId);
            CountDownSecond = MissionTool.GetMissionTimeRemaining(MyMission);
            gameObject.SetActive(true);
            MainRt = gameObject.GetComponent<RectTransform>();
            StartCoroutine(CountDown());
        }
    }

    IEnumerator CountDown()
    {
        TimeSpan Ts = new TimeSpan(CountDownSecond * TimeSpan.TicksPerSecond);
        // A localScale of zero hides the panel while keeping the object active, so the coroutine
        // keeps ticking.
        if (Ts.TotalHours >= 1)
        {
            if (NowState != TimeState.NOTSHOW)
            {
                MainRt.localScale = Vector3.zero;
                NowState = TimeState.NOTSHOW;
            }
        }
        else
        {
            // For example, 605 seconds is 10.08 minutes, which shows blue as "10:05". Exactly 600
            // seconds is not above 10, so it shows red.
            if (Ts.TotalMinutes > 10)
            {
                if (NowState != TimeState.SHOWBULE)
                {
                    MainRt.localScale = Vector3.one;
                    CountDownText.color = new Color(91f / 255f, 137f / 255f, 171f / 255f, 1);
                    NowState = TimeState.SHOWBULE;
                }
                // Ts.Minutes leaves out hours, which is safe here because this branch is under one
                // hour.
                CountDownText.text = string.Format("{0:D2}:{1:D2}", Ts.Minutes, Ts.Seconds);
            }
            else if (Ts.TotalMinutes > 0)
            {
                if (NowState != TimeState.SHOWRED)
                {
                    MainRt.localScale = Vector3.one;
                    CountDownText.color = new Color(1f, 115f / 255f, 115f / 255f, 1);
                    NowState = TimeState.SHOWRED;
                }
                CountDownText.text = string.Format("{0:D2}:{1:D2}", Ts.Minutes, Ts.Seconds);
            }
            else
            {
                // Any remaining time of zero or less reaches this branch.
                PopupMgr.Instance.ShowPopup(
                (int)Language.Enum.DIALOG_TIMEOUT,
                (int)SpriteFilp.TYPE.START,
                (int)Language.Enum.OK,
                delegate ()
                {
                    gameObject
                        .GetComponentInParent<MainUI>()
                        .GotoMainPage(2);
                });
                // The popup is shown once; the countdown ends here.
                yield break;
            }
        }



        // Real time is used so the countdown keeps running while the game timescale is paused.
        // Each tick until zero starts a new coroutine rather than looping.
        yield return new WaitForSecondsRealtime(1.0f);
        CountDownSecond--;
        StartCoroutine(CountDown());
    }
}
