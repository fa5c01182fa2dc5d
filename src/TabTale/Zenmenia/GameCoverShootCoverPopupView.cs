using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The cover shoot's popup of magazine covers (CoverView tiles). It pops in over half a
    /// second; its covers take clicks only once it is fully in.
    /// </summary>
    public class GameCoverShootCoverPopupView : GameView
    {
        private const float AppearTime = 0.5f;

        private bool mIsCanClick;

        /// <summary>Whether the covers take clicks (false while the popup pops in).</summary>
        public bool IsCanClick
        {
            get { return mIsCanClick; }
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            mIsCanClick = false;
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, Vector3.one, AppearTime).setEase(LeanTweenType.easeOutBack).setOnComplete(OnAppeared);
        }

        private void OnAppeared()
        {
            mIsCanClick = true;
        }
    }
}
