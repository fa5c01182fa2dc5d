using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A shine of the final score's bars: while enabled, its image fades to toAlpha and back, over
    /// and over.
    /// </summary>
    public class GameLeanTweenAlphaView : MonoBehaviour
    {
        public float toAlpha = 0.2f;
        public float time = 0.5f;

        void OnEnable()
        {
            LeanTween.alpha((RectTransform)transform, toAlpha, time).setLoopPingPong();
        }

        void OnDisable()
        {
            LeanTween.cancel(gameObject);
        }
    }
}
