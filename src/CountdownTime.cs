/*
 * Shows the time left until the next server-time midnight in the attached Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class CountdownTime : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        DateTime dateTime = NetworkClient.Instance.SystemTime.Date.AddDays(1);
        TimeSpan remainingTime = (dateTime - NetworkClient.Instance.SystemTime);
        string timer =  string.Format("{0:T} ", remainingTime);
        // Keeps the first eight characters, the hh:mm:ss part.
        GetComponent<Text>().text = timer.Remove(8, timer.Length - 8);
    }
}
