/*
 * A replay button that is free once the UltimateDance product is bought, and otherwise gated
 * behind a rewarded ad or the mini store. InitLoackStatus decides between unlocked, ad-ready and
 * locked, and it runs on registration and whenever RequestRefreshButtonRvSignal fires, toggling
 * the lock and free badges. A click while locked with an ad ready goes through ShowWatchRvPopup.
 * In debug mode that shows a local Yes/No popup; otherwise it requests a real ad and waits for
 * RewardedAdResultSignal. A granted reward, like a click when unlocked, dispatches
 * ShowFinalScoreReplay and invokes the inspector events.
 */
using UnityEngine;
using System;
using System.Collections;
using strange.extensions.signal.impl;
using TabTale.Publishing;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TabTale.Zenmenia
{
    public class ShowReplayButtonView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// The key that identifies this button's ad request; results carrying any other key are
        /// ignored.
        /// </summary>
        private const string rvKey = "Show_Replay_RV";

        #region member referance
        [Inject]
        public IRewardedAds rewardedAds { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public RequestRewardedAdsSignal requestRvSignal { get; set; }

        [Inject]
        public RewardedAdResultSignal rewardAdResultSignal { get; set; }

        [Inject]
        public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        public GameObject mLockekObj;
        public GameObject mGetFreeObj;

        private bool mIsRvReady;

        public GameObject getFreeEffect;

        public UnityEngine.Events.UnityEvent unityEvents;

        public bool mIsUnlocked;
        #endregion

        public Vector3 toScale = Vector3.one * 1.1f;
        public Sprite toSprite;

        private Vector3 recordScale = Vector3.one;

        public GameObject debugPopup;

        protected override void OnRegister()
        {
            base.OnRegister();

            // The scale captured at registration is what OnPointerUp restores after the pressed
            // scale.
            recordScale = this.transform.localScale;

            InitLoackStatus();

            refreshRvSignal.AddListener(InitLoackStatus);
        }

        protected override void OnUnRegister()
        {
            refreshRvSignal.RemoveListener(InitLoackStatus);

            base.OnUnRegister();
        }

        #region Pointer Event
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!mIsUnlocked)
            {
                if (mIsRvReady)
                {
                    StartCoroutine(ShowWatchRvPopup((isDebugMode, success) => {
                        if (isDebugMode)
                        {
                            RewardResultEvent(success, new GameElementData(GameElementType.State, rvKey, 0));
                        }
                        else
                        {
                            // Subscribes before dispatching the request, so a result delivered
                            // during the Dispatch call is not missed.
                            rewardAdResultSignal.AddListener(RewardResultEvent);
                            requestRvSignal.Dispatch(new GameElementData(GameElementType.State, rvKey, 0));
                        }
                    }));
                }
                else
                {
                    // With no ad available, this flags GameData for a limited store scene on
                    // UltimateDance and then opens the mini store popup.
                    gameData.isLimitShowScene = true;
                    gameData.LimitShowSceneProductId = GameProductID.UltimateDance;
                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                }
            }
            else
            {
                nameButtonSignal.Dispatch("ShowFinalScoreReplay");
                unityEvents.Invoke();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            transform.localScale = toScale;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.localScale = recordScale;
        }
        #endregion

        private void InitLoackStatus()
        {
            mIsUnlocked = StoreData.Instance.IsPurchased(GameProductID.UltimateDance);

            if (!mIsUnlocked)
            {
                // An ad counts as ready only if the record model allows ads and the plugin reports
                // RvIsReady. If either is false, the lock badge is shown instead of the free one.
                mIsRvReady = recordStateModel.CanShowAds;
                if (mIsRvReady)
                {
                    mIsRvReady = pluginManager.RvIsReady;
                }

                mLockekObj.SetActive(!mIsRvReady);
                mGetFreeObj.SetActive(mIsRvReady);
            }
            else
            {
                // Once the product is bought, neither badge is shown.
                mLockekObj.SetActive(false);
                mGetFreeObj.SetActive(false);
            }
        }

        private void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // Results for other keys return early and leave this listener attached.
            if (pData.key != rvKey)
            {
                return;
            }

            if (pResult)
            {
                if(getFreeEffect != null)
                {
                    GameObject temp = Instantiate(getFreeEffect);
                    temp.transform.SetParent(transform);
                    temp.transform.localPosition = Vector3.zero;
                    temp.transform.localEulerAngles = Vector3.zero;
                    // The effect is parented at the button's centre and scaled to 160 by 130.
                    temp.transform.localScale = new Vector3(160, 130, 1);
                }
                mIsRvReady = false;
                mGetFreeObj.SetActive(mIsRvReady);

                nameButtonSignal.Dispatch("ShowFinalScoreReplay");
                unityEvents.Invoke();
            }
            else
            {
                // On failure, the refresh signal reruns InitLoackStatus on its listeners,
                // including this button, so the badges match the current ad state.
                refreshRvSignal.Dispatch();
            }

            // This also runs after a debug-mode result, when no listener was added.
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        private IEnumerator ShowWatchRvPopup(Action<bool, bool> pAction)
        {
            bool pPopupIsOpen = false;
            bool pShouldReward = false;
            // Outside debug mode the wait loop is skipped and the callback runs at once, inside
            // StartCoroutine, with shouldReward false.
            bool clickRvIsDebugMode = pluginManager.ClickRvIsDebugMode;
            if (clickRvIsDebugMode)
            {
                debugPopup.transform.localScale = Vector3.one;
                pPopupIsOpen = true;

                Button pYesButton = debugPopup.transform.FindNode("Image_Yes", true).GetComponent<Button>();
                // Yes closes the debug popup and grants the reward; No closes it without a reward.
                pYesButton.onClick.AddListener(() =>
                {
                    pPopupIsOpen = false;
                    pShouldReward = true;

                    debugPopup.transform.localScale = Vector3.zero;
                });
                Button pNoButton = debugPopup.transform.FindNode("Image_No", true).GetComponent<Button>();
                pNoButton.onClick.AddListener(() =>
                {
                    pPopupIsOpen = false;
                    pShouldReward = false;
                    debugPopup.transform.localScale = Vector3.zero;
                });
            }

            // Polls once per frame until one of the debug buttons clears the flag.
            while (pPopupIsOpen)
            {
                yield return new WaitForEndOfFrame();
            }

            if (pAction != null)
            {
                pAction(clickRvIsDebugMode, pShouldReward);
            }
        }
    }
}
