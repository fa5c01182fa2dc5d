/*
 * Fades the child Animation's RectTransform to transparent over 0.2 s, 0.67 s after Start, and
 * destroys this object once that animation stops playing.
 */
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
	    public class GameDestoryAnimationView : MonoBehaviour {

        Animation mAnimation;
        void Start()
        {
            mAnimation = GetComponentInChildren<Animation>();
            StartCoroutine("StartAlphaChange");
        }

        void Update()
        {
            // Without a child Animation, this object is never destroyed here.
            if (mAnimation == null)
                return;
            
            if(!mAnimation.isPlaying)
                Destroy(this.gameObject);
        }

        IEnumerator StartAlphaChange()
        {
            yield return new WaitForSeconds(0.67f);
            LeanTween.color(mAnimation.GetComponent<RectTransform>(), new Color(1, 1, 1, 0), 0.2f);
        }
    }
}
