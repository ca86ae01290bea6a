/*
 * Sets an image's width to MaxLength times a loading event's progress value, keeping the height
 * read at wake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[XLua.Hotfix ( HotfixFlag.Stateless)]
public class ProgressBar : MonoBehaviour
{
    public Image ProgressImage;

    public float MaxLength;

    float ProgressHeight;

    void Progress(object Sender, LoadingEventArgs E)
    {
        // For example, ProgressValue 0.25 with MaxLength 800 gives a width of 200.
        ProgressImage.rectTransform.sizeDelta = new Vector2(MaxLength * E.ProgressValue, ProgressHeight);
    }

    void Awake()
    {
        // Height is read once so that Progress changes only the width.
        ProgressHeight = ProgressImage.rectTransform.sizeDelta.y;
    }

    void OnDestroy()
    {
    }
}

public class LoadingEventArgs : EventArgs
{
    public float ProgressValue { get; set; }
}
