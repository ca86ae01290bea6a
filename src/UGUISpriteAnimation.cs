/*
 * Plays a sprite sequence once on the attached Image, then idles for TotalWaitTime seconds before
 * replaying it. Either of two frame lists can be chosen at runtime. Awake selects the optional
 * list, and Start shows frame 0 and seeds the idle timer at random. Update adds to mDelta every
 * frame: while idle it calls Rewind once the wait has passed, and while playing it steps frames at
 * FPS and goes back to idle after the last frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
[RequireComponent(typeof(Image))]
public class UGUISpriteAnimation : MonoBehaviour
{
    Image ImageSource;

    public List<Sprite> optionalSpriteFrames;
    public List<Sprite> requireSpriteFrames;
    public int FrameCount
    {
        get
        {
            return SpriteFrames.Count;
        }
    }

    public float FPS = 20;
    public float TotalWaitTime = 10;

	private int mCurFrame = 0;
    private float mDelta = 0;
    bool isPlay = true;

    List<Sprite> SpriteFrames;
    bool isOptionalSpriteFrames;

    void Awake()
    {
        ImageSource = GetComponent<Image>();
        SpriteFrames = optionalSpriteFrames;
        isOptionalSpriteFrames = true;
        isPlay = false;
    }

    public void SwitchSpriteFrames(bool optional) {
        if (isOptionalSpriteFrames == optional)
        {
            return;
        }
        isOptionalSpriteFrames = optional;
        if (isOptionalSpriteFrames)
        {
            SpriteFrames = optionalSpriteFrames;
        }
        else {
            SpriteFrames = requireSpriteFrames;
        }

        // Keeps the current index, so the same position is shown from the other list. SetSprite
        // ignores an index past that list's end.
        SetSprite(mCurFrame);
    }

    // Use this for initialization
    void Start () {
        SetSprite(mCurFrame);
        mDelta = Random.Range(0, TotalWaitTime);
        isPlay = false;
    }
	
	private void SetSprite(int idx)
    {
        if (SpriteFrames != null && idx >= 0 && idx < SpriteFrames.Count && ImageSource != null)
        {
            ImageSource.sprite = SpriteFrames[idx];
            ImageSource.SetNativeSize();
        }
    }

    void Update()
    {
        if (FrameCount == 0)
            return;
        mDelta += Time.deltaTime;

        if (!isPlay)
        {
            if (mDelta > TotalWaitTime)
                Rewind();
            return;
        }
            // With FPS 20, a frame advances once mDelta exceeds 0.05 s. mDelta is then reset to 0,
            // so leftover time is dropped.
            if (mDelta > 1f / FPS)
        {
            mDelta = 0f;
            ++mCurFrame;

            if (mCurFrame >= FrameCount)
            {
                mCurFrame = 0;
                mDelta = 0;
                isPlay = false;
            }

            SetSprite(mCurFrame);
        }

    }

    public void Rewind()
    {
        mCurFrame = 0;
        isPlay = true;
        mDelta = 0;
        SetSprite(mCurFrame);
    }
}
