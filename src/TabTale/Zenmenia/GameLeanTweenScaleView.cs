using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A shine of the final score's bars: while enabled, its object grows to toScale and back,
    /// over and over.
    /// </summary>
    public class GameLeanTweenScaleView : MonoBehaviour
    {
        public Vector3 toScale = Vector3.one * 1.2f;
        public float time = 0.5f;

        void OnEnable()
        {
            LeanTween.scale(gameObject, toScale, time).setLoopPingPong();
        }

        void OnDisable()
        {
            LeanTween.cancel(gameObject);
        }
    }
}
