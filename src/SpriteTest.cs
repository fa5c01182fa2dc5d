/*
 * Animates a UI Image by cycling through spriteList at framesPerSecond, using either scaled smooth
 * delta time or real time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple example script of how a UI sprite can be animated.
/// </summary>
public class SpriteTest : MonoBehaviour
{
	public List<Sprite> spriteList;
	private Sprite mSprite;
	private int initIndex;
	private int maxIndex;
	public int framesPerSecond;
	public bool IsRealTime;
	public bool mSnap = true;
	/// <summary>
	/// Time collected toward the next frame; the surplus over one frame interval carries into the
	/// next update.
	/// </summary>
	protected float mDelta = 0f;
	private int mIndex = 0;
	private float mStartTime;

	private void Start()
	{
		
		if (mSprite == null) {
			mSprite = GetComponent<Image>().sprite;
		}
		initIndex = 0;
		maxIndex = spriteList.Count;
		if (IsRealTime)	mStartTime = Time.realtimeSinceStartup;
	}

	void OnApplicationPause (bool paused)
	{
		// Resetting the start time on resume keeps the time spent paused out of mDelta in
		// real-time mode.
		if (!paused)
			mStartTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (spriteList.Count > 1 && Application.isPlaying && framesPerSecond > 0)
		{
			if (IsRealTime)
			{
				// Real-time mode measures wall-clock time since the last update, so it keeps
				// running when Time.timeScale is zero.
				mDelta = mDelta + (Time.realtimeSinceStartup - mStartTime);
				mStartTime = Time.realtimeSinceStartup;
			}
			else {
				mDelta += Time.smoothDeltaTime;
			}
			
			float rate = 1f / framesPerSecond;
			
			// At most one frame is advanced per Update. For example, at 10 fps the rate is 0.1, so
			// a delta of 0.13 advances once and leaves 0.03.
			if (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				
				// The index wraps to 0 after the last sprite, so the animation loops.
				if (++mIndex >= spriteList.Count)
				{
					mIndex = 0;
				}

				GetComponent<Image>().sprite = spriteList[mIndex];
				
				// With mSnap the Image resizes to each sprite's native size, which suits frames of
				// differing dimensions.
				if (mSnap) {
					GetComponent<Image>().SetNativeSize();
				}
			}
		}
	}
}
