/*
 * Static helpers for mission colors, time windows and completion. A start date is an eight-digit
 * year-month-day integer. A start time is seconds after midnight UTC on that date. The end field
 * is a duration in seconds added on top of the start. Each window check builds these instants and
 * compares them with NetworkClient's SystemTime. Completion is looked up in the player's finished
 * mission ids.
 */
using System;
using System.Linq;
using UnityEngine;
using XLua;

[Hotfix]
public class MissionTool {

    public static Color GetColor(MissionType MyType)
    {
        Color color;
        switch (MyType)
        {
            case MissionType.MISSION_DAILY:
                // Channels are 0–255 values divided by 255. Any unlisted type falls to white and
                // logs.
                color = new Color(115.0f / 255.0f, 210.0f / 255.0f, 1, 1);
                break;
            case MissionType.MISSION_NORMAL:
                color = new Color(132.0f / 255.0f, 131.0f / 255.0f, 183.0f / 255.0f, 1);
                break;
            case MissionType.MISSION_SERIES:
                color = new Color(1, 0xd3 / 255.0f, 0x3f / 255.0f, 1);
                break;
            default:
                color = new Color(1, 1, 1, 1);
                Debug.Log("MissionTypeId Error!!!");
                break;
        }
        return color;
    }

    public static bool IsMissionStart(MissionMeta Mission)
    {
        return IsStart(Mission.MissionStartDate, Mission.MissionStartTime);
    }

    public static bool IsMissionNow(MissionMeta Mission)
    {
        return IsNow(Mission.MissionStartDate, Mission.MissionStartTime, Mission.MissionEndTime);
    }
    
    public static bool IsMissionEnd(MissionMeta Mission)
    {
        return IsEnd(Mission.MissionStartDate, Mission.MissionStartTime, Mission.MissionEndTime);
    }

     public static bool IsVoteStart(MissionMeta Mission)
    {
        return IsStart(Mission.VoteStartDate, Mission.VoteStartTime);
    }

     public static bool IsVoteNow(MissionMeta Mission)
    {
        return IsNow(Mission.VoteStartDate, Mission.VoteStartTime, Mission.VoteEndTime);
    }
    
    public static bool IsVoteEnd(MissionMeta Mission)
    {
        return IsEnd(Mission.VoteStartDate, Mission.VoteStartTime, Mission.VoteEndTime);
    }

    static bool IsStart(int Date, int STime)
    {
        // Year is the value divided by 10000, month is the middle two digits, and day is the last
        // two. A month or day out of range makes the DateTime constructor throw
        // ArgumentOutOfRangeException.
        int year = Date / 10000;
        int month = (Date % 10000) / 100;
        int day = Date % 100;
        DateTime Starttime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        // STime of 3600 gives 01:00 UTC on the start date. The start counts as reached at that
        // exact instant.
        Starttime = Starttime.AddSeconds(STime);
        if (Starttime <= NetworkClient.Instance.SystemTime)
        {
            return true;
        }
        return false;
    }

    static bool IsNow(int Date, int STime, int ETime)
    {
        int year = Date / 10000;
        int month = (Date % 10000) / 100;
        int day = Date % 100;
        DateTime Starttime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        Starttime = Starttime.AddSeconds(STime);
        DateTime EndTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        // The end is start plus ETime. STime 3600 and ETime 7200 give a window from 01:00 to 03:00
        // UTC, with both bounds inclusive.
        EndTime = EndTime.AddSeconds(STime + ETime);
        if (Starttime <= NetworkClient.Instance.SystemTime && EndTime >= NetworkClient.Instance.SystemTime)
        {
            return true;
        }
        return false;
    }

    static bool IsEnd(int Date, int STime, int ETime)
    {
        int year = Date / 10000;
        int month = (Date % 10000) / 100;
        int day = Date % 100;
        DateTime EndTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        EndTime = EndTime.AddSeconds(STime + ETime);
        // The end counts as passed only strictly after it. At the end instant, IsNow is still true
        // and IsEnd is false.
        if (EndTime < NetworkClient.Instance.SystemTime)
        {
            return true;
        }
        return false;
    }

    public static bool IsMissionFinish(int MissionId)
    {
        bool isComplete = false;
        // The search is linear over the finished ids and stops at the first match.
        int[] MissItemArray = PlayerData.Instance.GetMissIdAll().ToArray();
        foreach (var item in MissItemArray)
        {
            if (MissionId == item)
            {
                isComplete = true;
                break;
            }
        }
        return isComplete;
    }

    /// <summary>
    /// Returns the seconds until the mission window ends, cut to whole seconds by the cast. Outside
    /// the window it returns 0.
    /// </summary>
    public static long GetMissionTimeRemaining(MissionMeta Mission)
    {
        if (IsMissionNow(Mission))
        {
            int year = Mission.MissionStartDate / 10000;
            int month = (Mission.MissionStartDate % 10000) / 100;
            int day = Mission.MissionStartDate % 100;
            DateTime EndTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
            EndTime = EndTime.AddSeconds(Mission.MissionStartTime + Mission.MissionEndTime);
            TimeSpan span = EndTime - NetworkClient.Instance.SystemTime;
            return (long)span.TotalSeconds;
        }
        return 0;
    }

    /// <summary>
    /// The result is nonzero whenever the vote end has not passed, including before the vote
    /// starts. In that case it counts the full time up to the end.
    /// </summary>
    public static long GetVoteTimeRemaining(MissionMeta Mission)
    {
        if (!IsVoteEnd(Mission))
        {
             int year = Mission.VoteStartDate / 10000;
            int month = (Mission.VoteStartDate % 10000) / 100;
             int day = Mission.VoteStartDate % 100;
            DateTime EndTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
            EndTime = EndTime.AddSeconds(Mission.VoteStartTime + Mission.VoteEndTime);
            TimeSpan span = EndTime - NetworkClient.Instance.SystemTime;
            return (long)span.TotalSeconds;
        }
        return 0;
    }

}
