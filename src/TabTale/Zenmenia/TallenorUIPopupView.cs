using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A popup panel of a scene's own UI: it grows to its size when it shows and shrinks away when
    /// told to disappear, then it is gone. Both run on unscaled time, as a popup may pause the
    /// game.
    /// </summary>
    public class TallenorUIPopupView : MonoBehaviour
    {
        private const float ScaleTime = 0.3f;

        private Vector3 m_ShowScale = Vector3.one;
        private bool m_Disappearing;

        void Awake()
        {
            m_ShowScale = transform.localScale;
        }

        void OnEnable()
        {
            LeanTween.cancel(gameObject);
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, m_ShowScale, ScaleTime).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }

        public void DisappearPopupView()
        {
            if (m_Disappearing) { return; }
            m_Disappearing = true;
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.zero, ScaleTime).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack)
                .setOnComplete(() => Destroy(gameObject));
        }
    }
}
