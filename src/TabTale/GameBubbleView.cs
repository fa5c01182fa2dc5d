/*
 * Animates a scene bubble tip and its next button in response to gameData signals and
 * CloseBubbleTipSignal. FirstAppearTips pops in the next button and starts PrepareToClose, which
 * shows the tip. For the regular bubble the tip stays up about ten seconds, then CloseBubble waits
 * twenty seconds and shows it again. This cycle repeats until HideBubble stops every coroutine.
 * isShowAnim guards against a second cycle, and prepareRoutine holds the running show routine so
 * CloseBubble can stop it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using strange.extensions.signal.impl;

namespace TabTale
{
    namespace Zenmenia
    {
        
        public class GameBubbleView : GameView
        {
            public GameObject next;
            public GameObject bubbleTip;
            public GameObject bubbleShowTip;
			[Inject]
			public GamePluginManager pluginManager { get; set; }
			[Inject]
            public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
            [Inject]
            public CloseBubbleTipSignal closeBubbleTipSignal {get; set;}
            [Inject]
            public GameRecordStateModel recordStateModel{get;set;}
            [Inject]
            public SoundManager soundManager{get;set;}
            [Inject]
            public GameData gameData{get;set;}
			[Inject]
			public GameMainController mainController{get;set;}
            private bool isShowAnim = false;
            /// <summary>
            /// Handle of the current PrepareToClose run. CloseBubble stops it before scheduling the
            /// next one.
            /// </summary>
            private Coroutine prepareRoutine;

            protected override void OnRegister()
            {
                closeBubbleTipSignal.AddListener(CloseBubbleTip);
                gameData.OpenBubbleAni.AddListener(FirstAppearTips);
                gameData.HideBubbleSignal.AddListener(HideBubble);
                gameData.ReshowBubbleSignal.AddListener(reshowBubble);
            }
            protected override void OnUnRegister()
            {
                gameData.OpenBubbleAni.RemoveListener(FirstAppearTips);
                closeBubbleTipSignal.RemoveListener(CloseBubbleTip);
                gameData.HideBubbleSignal.RemoveListener(HideBubble);
                gameData.ReshowBubbleSignal.RemoveListener(reshowBubble);
                next = null;
                bubbleTip = null;
                bubbleShowTip = null;
                base.OnUnRegister();
            }

            void Start()
            {
                if (next != null)
                {
                    next.SetActive(false);
                }
                if (bubbleTip != null)
                {
                    bubbleTip.SetActive(false);
                }
                // On the first entry into the Show scene, the alternate tip replaces bubbleTip, so
                // all later show and hide calls act on it.
                if (recordStateModel.firstEnterScene(GameSceneID.Show) && bubbleShowTip != null)
                {
                    bubbleTip = bubbleShowTip;
                }
            }

            void FirstAppearTips()
            {
                // Without a tip nothing animates, not even the next button.
                if (bubbleTip == null)
                {
                    return;
                }
                if (next != null)
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
                    next.SetActive(true);
                    next.transform.localScale = Vector3.zero;
                    // Grows the next button from zero with an elastic ease over one second, then
                    // starts its idle pulse.
                    LeanTween.scale(next, Vector3.one * 1f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
                }
                if (!isShowAnim)
                {   
                    prepareRoutine = StartCoroutine(PrepareToClose());
                }
            }
            void PingpongAnim()
            {
                // Pulses between the current scale and 1.1 indefinitely. While the guide is
                // unfinished, an arrow from the nextguide resource is added beside the button, 60
                // to the right and 56 down.
                LeanTween.scale(next, Vector3.one * 1.1f, 1f).setLoopPingPong();
                if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
                {
                    var tGuideArrow = CCTool.AddChild(next.transform.parent.gameObject, Resources.Load("nextguide") as GameObject);
                    tGuideArrow.transform.localScale = Vector3.one * 0.8f;
                    tGuideArrow.transform.localPosition = next.transform.localPosition + new Vector3(60, -56, 0);
                }

            }

            void ShowGuide()
            {}
            void CloseBubbleTip()
            {
                StartCoroutine(CloseBubble());
            }
            IEnumerator PrepareToClose()
            {
                isShowAnim = true;
                soundManager.PlaySound(CustomSoundMapping.Map.OpenBubble, SoundLayer.Main);
                // Tips not named BubbleBg pop in only once, from 0.1 to full size in half a
                // second. They then enable their gray child image and stay open, outside the close
                // cycle.
                if (bubbleTip.name != "BubbleBg")
                {
                    bubbleTip.SetActive(true);
                    bubbleTip.transform.localScale = Vector3.one * 0.1f;
                    LeanTween.scale(bubbleTip.GetComponent<RectTransform>(), Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
                    yield return new WaitForSeconds(0.5f);
                    bubbleTip.transform.Find("gray").GetComponent<Image>().enabled = true;
                    yield break;

                }

                string locked = string.Empty;
				if (StoreData.Instance.IsSceneLocked(bubbleTip.GetComponent<GameLoadLevelButtonView>().targetSceneId)){
                    locked = "locked";
				}
                else {
                    locked = "unlocked";
                }
                bubbleTip.SetActive(true);
                StopCoroutine(CloseBubble());
                bubbleTip.transform.localScale = Vector3.zero;
                LeanTween.scale(bubbleTip, Vector3.one * 0.8f, 0.5f);
                yield return new WaitForSeconds(0.5f);
                // Pulses between 0.8 and 0.9 for 17 repeats of 0.6 seconds while the routine waits
                // ten seconds. The tip is therefore visible for about 10.5 seconds in total.
                LeanTween.scale(bubbleTip, Vector3.one * 0.9f, 0.6f).setRepeat(17).setLoopPingPong();
                yield return new WaitForSeconds(10f);
                LeanTween.scale(bubbleTip, Vector3.zero, 0.5f);
				bubbleTip.SetActive(false);
                // CloseBubbleTip schedules the next showing twenty seconds later.
                CloseBubbleTip();
            }
            IEnumerator CloseBubble()
            {
                // Stops the pending show routine so the twenty-second wait replaces it. The next
                // showing starts PrepareToClose from the beginning.
                if (prepareRoutine != null)
                {
                    StopCoroutine(prepareRoutine);
                }
                
                yield return new WaitForSeconds(20f);
                prepareRoutine = StartCoroutine(PrepareToClose());
            }
            void reshowBubble()
            {
                // Restarts the cycle only after HideBubble has cleared isShowAnim, so two show
                // routines never run at once.
                if (!isShowAnim)
                {
                    prepareRoutine = StartCoroutine(PrepareToClose());
                }
                
            }
            void HideBubble()
            {
                if (isShowAnim)
                {
                    // Stopping all coroutines also cancels a pending CloseBubble wait. Clearing
                    // isShowAnim lets reshowBubble or FirstAppearTips start a fresh cycle, and
                    // cancelling tweens stops the tip's pulse.
                    StopAllCoroutines();
                    bubbleTip.SetActive(false);
                    isShowAnim = false;
                    LeanTween.cancel(bubbleTip);
                }
            }


        }

        /// <summary>
        /// Parameterless signal. Its dispatch makes a registered GameBubbleView restart the close
        /// wait, so the tip shows again after twenty seconds.
        /// </summary>
        public class CloseBubbleTipSignal: Signal{
            
        }


    }
}
