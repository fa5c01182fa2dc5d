/*
 * Plays a frame animation on this object's Image. Each time the object is enabled, sprites named
 * mPrefix plus a number from initIndex to maxIndex are loaded from Resources. Update advances one
 * frame every 1/framesPerSecond seconds and loops back to the first. Each frame change also starts
 * a coroutine that plays the attached Animation after time seconds, and the isStart flag lets that
 * happen only once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Sprite animation that cycles the Image's sprite through a numbered sequence loaded from Resources.
	/// </summary>

	public class GameMapSpriteChangeView : MonoBehaviour
	{
		public int initIndex;
		public int maxIndex;
		public int framesPerSecond;
		public Animation ani;
		private Sprite mSprite;

		public string mPrefix = string.Empty;
		public bool mSnap = true;

		protected float mDelta = 0f;
		public float time;

		private bool isStart = false ;
		ArrayList mList = new ArrayList();
		int mIndex = 4;

		void Start ()
		{
			ResetList();
		}

		void Update ()
		{
	
			if (mList.Count > 1 && Application.isPlaying && framesPerSecond > 0)
			{
				mDelta += Time.deltaTime;
				float rate = 1f / framesPerSecond;
				if (rate < mDelta)
				{
					StartCoroutine("PlayAnimation");
					// Leftover time carries over. At 10 fps (rate 0.1), a 0.13 s delta leaves 0.03
					// s toward the next frame.
					mDelta = (rate > 0f) ? mDelta - rate : 0f;
					if (++mIndex >= mList.Count)
					{
						mIndex = 0;
					}

					GetComponent<Image>().sprite = (Sprite)mList[mIndex];
					if (mSnap)
					{
						GetComponent<Image>().SetNativeSize();
					}
				}
			}
		}

		IEnumerator PlayAnimation()
		{
			yield return new WaitForSeconds(time);
			if (!isStart) {
				isStart = true;
				ani.Play ();
			}
		}

		void OnEnable ()
		{
			ResetList();
		}

		void ResetList()
		{
			if (null == mSprite)
			{
				mSprite = GetComponent<Image>().sprite;
			}
			mIndex = 0;
			mList.Clear();
			// The sprite shown before the first frame change is always number 1, whatever
			// initIndex is.
			GetComponent<Image>().sprite =Instantiate(Resources.Load(mPrefix + (mIndex+1).ToString(), typeof(Sprite))) as Sprite;
			for (int i = initIndex; i <= maxIndex; ++i)
			{
				mList.Add(Instantiate(Resources.Load(mPrefix + i.ToString(), typeof(Sprite))) as Sprite);
			}
		}
	}

}
