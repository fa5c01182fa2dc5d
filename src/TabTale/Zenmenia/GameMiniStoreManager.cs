/*
 * Shows a small store popup whose panel scales in from zero when it registers. It leaves by one of
 * two paths: the close signal, or a common button named "GoStore". The isActive flag lets only the
 * first of these run. Both paths shrink the panel and close the modal view when the tween
 * completes, and the store path opens the normal store popup first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    public class GameMiniStoreManager : GameView
    {
        public GameObject scaleParent;
        public GameObject grayBg;
        
        /// <summary>
        /// Starts true and is cleared by whichever exit path runs first, so later close or store
        /// requests are ignored.
        /// </summary>
        private bool isActive = true;
        
        static Dictionary<string, int> blz = null;

        public GameMiniStoreManager()
        {
        }
        [Inject]
        public GameCommonNameButtonSignal commomIdButtonSignal { get; set; }

        [Inject]
        public GameSceneLockMaskSignal lockMaskSignal{ get; set;}

        [Inject]
        public StorePopupCloseSignal storePopupCloseSignal{ get; set;}

        protected override void OnRegister()
        {
            base.OnRegister();
            commomIdButtonSignal.AddListener(OnCommonIdButtonClicked);
            storePopupCloseSignal.AddListener(popupViewDisAppear);
            popupViewAppear();
        }

        protected override void OnUnRegister()
        {
            commomIdButtonSignal.RemoveListener(OnCommonIdButtonClicked);
            storePopupCloseSignal.RemoveListener(popupViewDisAppear);
            Resources.UnloadUnusedAssets();
            base.OnUnRegister();
        }

        void OnCommonIdButtonClicked(string pTargetName)
        {
            switch (pTargetName)
            {
            case "GoStore":
                ProcessGoToStore();
                break;
            }
        }

        void popupViewAppear()
        {
            scaleParent.transform.localScale = Vector3.zero;
            // Grows from zero to full size over half a second with an overshoot ease. Because time
            // scale is ignored, the animation still plays when the game's time scale is slowed or
            // zero.
            LeanTween.scale(scaleParent, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }

        public void popupViewDisAppear()
        {
            if (!this.isActive)
            {
                return;
            }
            this.isActive = false;
            // The gray backdrop clears at once while the panel is still shrinking.
            grayBg.GetComponent<Image>().color = Color.clear;
            LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
        }

        /// <summary>
        /// Runs when the closing tween finishes. It drops the close listener, dispatches false on
        /// the lock mask signal, then closes the modal view.
        /// </summary>
        void popupDisappear()
        {
            storePopupCloseSignal.RemoveListener(popupViewDisAppear);
            lockMaskSignal.Dispatch(false);
            GetComponent<AppModalView>().Close();
        }

        public void ProcessGoToStore()
        {
            if (!this.isActive)
            {
                return;
            }
            this.isActive = false;
            // Uses the same shrink as closing, but the backdrop is left as is and completion opens
            // the store instead.
            LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeInBack).setOnComplete(GoToStore);
        }

        void GoToStore()
        {
            // The store popup is requested before this modal view closes, and this path does not
            // dispatch the lock mask signal.
            GameMainController.Instance.ShowPopup("UIPrefabs/NormalStorePrefab", IModalMaskType.Masked);
            GetComponent<AppModalView>().Close();
        }

    }
}
