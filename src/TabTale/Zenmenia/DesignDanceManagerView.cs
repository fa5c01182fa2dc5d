/*
 * Drives the dance-design screen: it slides the dance-list and skill-list panels in or out as the
 * dance step changes, animates dropped skills flying into dance-list slots, and enables the
 * preview and complete buttons as slots fill. Injected signals feed it, with OnRegister
 * subscribing each handler and OnUnRegister removing the same set and resetting designDanceIsFull.
 * Start lays out the skill scroll before calling ProcessDanceStepEvent itself. A teaching drag
 * hint runs as a coroutine while ShowTeachStep is 0. A button hint reappears unhandleTime seconds
 * after its hand animation finishes, tracked through m_CurrTipsButtonGo and showTipCoro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class DesignDanceManagerView : GameView
    {
        public GameObject 	danceListParent;

        public GameObject 	skillListParent;

        public GameObject 	designDancePreviewButtonGo;
        
        public GameObject 	designDanceCompleteButtonGo;

        /// <summary>
        /// Button whose hand hint is showing; while it is null, HideDesignDanceButtonTip and
        /// onTipFinishedEvent do nothing.
        /// </summary>
        private GameObject m_CurrTipsButtonGo = null;
        
        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager {
            get;
            set;
        }
        
        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal{
            get;
            set;
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            danceStepSignal.AddListener(ProcessDanceStepEvent);

            gameData.checkDesignDanceOverSignal.AddListener(CheckDesignDanceOverEvent);
            
            gameData.initDanceListItemDataSignal.AddListener(ProcessInitDanceListItemData);
            
            gameData.showDanceStepTipSignal.AddListener(onShowTipEvent);
            gameData.hideDanceStepTipSignal.AddListener(onHideTipEvent);
            gameData.feedTipHandFinishedSignal.AddListener(onTipFinishedEvent);
            
            nameButtonSignal.AddListener(ProcessNameButtonClick);
        }
        
        /// <summary>
        /// Panel Y targets: the dance list moves to +Y and the skill list to the mirrored -Y, so
        /// one value serves both panels.
        /// </summary>
        public float                        showPosY = 306f;
        public float                        hidePosY = 450f;
        /// <summary>
        /// Seconds after a button hint's hand animation ends before ShowTipAfterUnhandleTime shows
        /// that hint again.
        /// </summary>
        public float                        unhandleTime = 5f;
        
        private List<DanceSkillData>        listDanceSkillDatas;
        
        public GameObject                   tipShield;
        
        public GameObject                   effectParent;
        
        public GameObject                   particleEffect;
        
        private bool                        isProcessingFlurry = false;
        
        private bool                        isSelfStep {set;get;}
        
        private bool                        showTip = false;
        
        private Coroutine                   showTipCoro;
        
        /// <summary>
        /// Ends the ShowTipAfterUnhandleTime loop when true; that coroutine and
        /// HideDesignDanceButtonTip reset it to false.
        /// </summary>
        private bool                        handledTool = false;
        
        private void Start()
        {
            listDanceSkillDatas = new List<DanceSkillData>();
            gameData.curDanceListIndex = 0;

            // Both panels start hidden, the dance list above and the skill list below, matching
            // where ProcessDanceStepEvent sends them for steps other than DesignDance.
            danceListParent.transform.localPosition = new Vector3(danceListParent.transform.localPosition.x, hidePosY, 0);
            skillListParent.transform.localPosition = new Vector3(skillListParent.transform.localPosition.x, -hidePosY, 0);

            CanvasScaler pScaler = skillListParent.GetComponentInParent<CanvasScaler>();
            // The scroll view's width is the canvas width divided by 0.8, e.g. an 800-wide canvas
            // gives 1000.
            float pOffset = pScaler.GetComponent<RectTransform>().GetWidth()/0.8f;

            ScrollRect pRect = skillListParent.GetComponentInChildren<ScrollRect>();
            pRect.GetComponent<RectTransform>().SetWidth(pOffset);

            GridLayoutGroup pGrid = skillListParent.GetComponentInChildren<GridLayoutGroup>();
            // The content width covers every cell plus the gaps between them: 4 cells 100 wide
            // with spacing 10 give 4*100 + 3*10 = 430.
            float pWidth = pGrid.cellSize.x * pGrid.transform.childCount + pGrid.spacing.x * (pGrid.transform.childCount - 1);
            pGrid.GetComponent<RectTransform>().SetWidth(pWidth);
            // The content starts shifted right by its own width, and horizontalNormalizedPosition
            // 0 then puts the scroll at its left end.
            pGrid.GetComponent<RectTransform>().localPosition = Vector3.right * pWidth;

            pRect.horizontalNormalizedPosition = 0f;
            
            // Both buttons start disabled; only the complete button passes tipSelf, which clears
            // any button hint.
            EnableDesignDanceButton(designDanceCompleteButtonGo, false, true);
            EnableDesignDanceButton(designDancePreviewButtonGo, false, false);

            // Runs the step handler once with None so the panels and the selection start in their
            // non-design state.
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            // Cleared because CheckDesignDanceOverEvent compares the previous flag to decide
            // whether the complete button changes state.
            gameData.designDanceIsFull = false;
            gameData.initDanceListItemDataSignal.RemoveListener(ProcessInitDanceListItemData);
            
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);

            gameData.checkDesignDanceOverSignal.RemoveListener(CheckDesignDanceOverEvent);
            
            gameData.showDanceStepTipSignal.RemoveListener(onShowTipEvent);
            gameData.hideDanceStepTipSignal.RemoveListener(onHideTipEvent);
            gameData.feedTipHandFinishedSignal.RemoveListener(onTipFinishedEvent);
            
            nameButtonSignal.RemoveListener(ProcessNameButtonClick);
            
            base.OnUnRegister();
        }

        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            // Only DesignDance shows the skill list; PlayDance shows only the dance list, and
            // every other step hides both panels.
            isSelfStep = pStep == DanceStep.DesignDance;

            float pPosY = isSelfStep ? showPosY : hidePosY;
            LeanTween.moveLocalY(skillListParent, -pPosY, .2f);
                
            if(pStep == DanceStep.DesignDance || pStep == DanceStep.PlayDance)
            {
                pPosY = showPosY;
                LeanTween.moveLocalY(danceListParent, pPosY, .2f);
            }
            else
            {
                pPosY = hidePosY;
                LeanTween.moveLocalY(danceListParent, pPosY, .2f);
            }

            if (isSelfStep)
            {
                if (!isProcessingFlurry)
                {
                    isProcessingFlurry = true;
                }

                // On each entry into design, -1 is dispatched as the selected skill and the skill
                // scroll is rewound to its start.
                gameData.curDanceSkillSelectSignal.Dispatch(-1);
                
                ScrollRect pRect = skillListParent.GetComponentInChildren<ScrollRect>();
                pRect.horizontalNormalizedPosition = 0f;

                // The drag hint starts only while ShowTeachStep is 0; StartShowDragTip keeps it up
                // until that value changes or showTip is cleared.
                if (recordStateModel.ShowTeachStep == 0)
                {
                    showTip = true;
                    StartCoroutine(StartShowDragTip());
                }
                
            }
            else
            {
                // Leaving design sends -1 to the skill hint, the same value StartShowDragTip sends
                // when it ends, and drops any button hint.
                gameData.showSkillItemTipSignal.Dispatch(-1);
                HideDesignDanceButtonTip();
                
                if (isProcessingFlurry)
                {
                    isProcessingFlurry = false;
                }

                if (pStep == DanceStep.PlayDance)
                {
                    // PlayDance stores -100 as the current skill index and dispatches it as the
                    // selection.
                    gameData.curDanceSkillIndex = -100;
                    gameData.curDanceSkillSelectSignal.Dispatch(gameData.curDanceSkillIndex);
                }
                
            }
        }

        /// <summary>
        /// Counts the filled slots (entries of designDanceDataArray that are not negative) and
        /// derives two flags: full when the count reaches listAvailableDanceItem.Count, and
        /// previewable from 4 slots. E.g. 4 of 6 filled enables preview only, while 6 of 6 also
        /// sets full. Buttons are re-animated only when a flag flips, so repeated checks do not
        /// restart tweens or hints. The preview button shows its own hint only while the design is
        /// not full, which leaves the hint to the complete button.
        /// </summary>
        private void CheckDesignDanceOverEvent()
        {
            bool pIsFull = gameData.designDanceIsFull;
            bool pPreiewEnable = gameData.designDanceCanPreview;
            
            int pDanceCount = 0;

            for (int i = 0 ; i < gameData.designDanceDataArray.Length ; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                    continue;

                pDanceCount++;
            }

            gameData.designDanceIsFull = pDanceCount >= gameData.listAvailableDanceItem.Count;

            gameData.designDanceCanPreview = (pDanceCount >= 4);
            
 			//if full changed
 			if(pIsFull != gameData.designDanceIsFull)
                EnableDesignDanceButton(designDanceCompleteButtonGo, gameData.designDanceIsFull, true);
            
 			//if canpreview changed
            if(pPreiewEnable != gameData.designDanceCanPreview)
                EnableDesignDanceButton(designDancePreviewButtonGo, gameData.designDanceCanPreview, !gameData.designDanceIsFull);
        }
        
        /// <summary>
        /// Endless pulse between scales 1 and 1.1; EnableDesignDanceButton stops it through
        /// LeanTween.cancel.
        /// </summary>
        private void PingpongDesignDanceButton(GameObject buttonGo)
        {
            LeanTween.scale(buttonGo, Vector3.one * 1.1f, 1f).setLoopPingPong();
        }

        /// <summary>
        /// Enabling makes the button clickable, hides its second child, spawns particleEffect at
        /// the button and, after an elastic settle, starts the pulse. Disabling turns off the
        /// raycast and restores the child's scale. tipSelf decides whether the button hint is shown
        /// or hidden along with it. Tweens on the button are cancelled first so a pulse from an
        /// earlier call does not keep running.
        /// </summary>
        private void EnableDesignDanceButton(GameObject buttonGo, bool enabled, bool tipSelf)
        {
            LeanTween.cancel(buttonGo);

            if (!enabled)
            {
                buttonGo.transform.localScale = Vector3.one;
                
                buttonGo.GetComponent<Image>().raycastTarget = false;
                
                buttonGo.transform.GetChild(1).localScale = Vector3.one;
                if (tipSelf)
                {
                    HideDesignDanceButtonTip();
                }
                
            }
            else
            {
                buttonGo.transform.localScale = Vector3.one;
                
                buttonGo.GetComponent<Image>().raycastTarget = true;
                
                buttonGo.transform.GetChild(1).localScale = Vector3.zero;
                
                // The particle is given no parent; it only takes the button's layer and world
                // position.
                GameObject targetGo = GameObject.Instantiate(particleEffect);
                targetGo.layer = buttonGo.layer;
                targetGo.transform.localScale = Vector3.one;
                targetGo.transform.position = buttonGo.transform.position;
               
                LeanTween.scale(buttonGo, Vector3.one * 1f, 1.0f).setEase(LeanTweenType.easeOutElastic).onComplete = delegate() {

                    PingpongDesignDanceButton(buttonGo);
                };

                if (tipSelf)
                {
                    ShowDesignDanceButtonTip(buttonGo);
                }
            }
        }
        
        private class DanceSkillData
        {
            public Vector2      targetScreenPos;
            public Texture2D    targetUITexture;
            public int          targetAnimIndex;

            public DanceSkillData(Vector2 pPos,Texture2D pTexture,int pIndex)
            {
                targetScreenPos  = pPos;
                targetUITexture = pTexture;
                targetAnimIndex = pIndex;
            }
        }

        /// <summary>
        /// Clones the source item under effectParent at the same world position and swaps the clone
        /// into pData.fromTrans, so the flight moves and later destroys the copy rather than the
        /// original. Data lacking either transform is ignored.
        /// </summary>
        private void ProcessInitDanceListItemData(DesignDanceEffectData pData)
        {
            if (pData.fromTrans == null || pData.toTrans == null)
            {
                return;
            }
            
            GameObject flyGo = UnityEngine.Object.Instantiate(pData.fromTrans.gameObject) as GameObject;
            flyGo.transform.SetParent(effectParent.transform);
            flyGo.transform.localScale = Vector3.one;
            flyGo.transform.position = pData.fromTrans.position;
            pData.fromTrans = flyGo.transform;
            
            StartCoroutine(ProcessEffectFinished(pData));
        }
        
        /// <summary>
        /// After the 0.3 s flight, initDanceListItemSignal fills the slot and the copy is
        /// destroyed. checkDesignDanceOverSignal is dispatched last, so CheckDesignDanceOverEvent
        /// recounts the slots after every drop.
        /// </summary>
        private IEnumerator ProcessEffectFinished(DesignDanceEffectData pTargetData)
        {
            LeanTween.move(pTargetData.fromTrans.gameObject, pTargetData.toTrans.position, 0.3f);
            
            yield return new WaitForSeconds(0.3f);
                
            gameData.initDanceListItemSignal.Dispatch(pTargetData.targetIndex, pTargetData.targetImage,pTargetData.targetAnimIndex, pTargetData.isAdvanced);
            
            UnityEngine.Object.Destroy(pTargetData.fromTrans.gameObject);
            
            pTargetData = null;
            
            gameData.checkDesignDanceOverSignal.Dispatch();
        }
        
        private static Dictionary<string, int> bkt;
        
        /// <summary>
        /// Sets IsTeachStep, then waits 0.3 s and for as long as IsDelayShowHandTip holds. It then
        /// turns off the skill grid's own raycast and shows hint 0 until ShowTeachStep changes or
        /// onHideTipEvent clears showTip.
        /// </summary>
        private IEnumerator StartShowDragTip()
        {
            gameData.IsTeachStep = true;

            yield return new WaitForSeconds(0.3f);

            while (gameData.IsDelayShowHandTip)
                yield return new WaitForEndOfFrame();

            GridLayoutGroup pGrid = skillListParent.GetComponentInChildren<GridLayoutGroup>();
            pGrid.GetComponent<Image>().raycastTarget = false;
                
            gameData.showSkillItemTipSignal.Dispatch(0);
            
            while (recordStateModel.ShowTeachStep == 0 && showTip)
                yield return new WaitForEndOfFrame();
            
            gameData.showSkillItemTipSignal.Dispatch(-1);
            
            //don't remove this
            yield return new WaitForEndOfFrame();

            gameData.IsTeachStep = false;
                
            //don't remove this
            pGrid.GetComponent<Image>().raycastTarget = true;
        }
        
        /// <summary>
        /// Uses the same gate as the DesignDance branch of ProcessDanceStepEvent.
        /// </summary>
        private void onShowTipEvent(DanceStep pStep)
        {
            if (pStep != DanceStep.DesignDance)
            {
                return;
            }
            
            if (recordStateModel.ShowTeachStep != 0)
            {
                return;
            }

            showTip = true;
            StartCoroutine(StartShowDragTip());

        }

        private void onHideTipEvent(DanceStep pStep)
        {
            // Only clears the flag; StartShowDragTip sees it on its next frame and ends the hint.
            showTip = false;
        }

        /// <summary>
        /// Any current hint is hidden first, so only one button carries the hand at a time; both
        /// positions in the array are the button's, so the hand stays on it.
        /// </summary>
        private void ShowDesignDanceButtonTip(GameObject buttonGo)
        {
            if (buttonGo == null)
                return;

            HideDesignDanceButtonTip();
            m_CurrTipsButtonGo = buttonGo;
            gameData.showFeedTipHandSignal.Dispatch(3, false, new Vector3[] {buttonGo.transform.position, buttonGo.transform.position});
        }

        private void HideDesignDanceButtonTip()
        {
            if (m_CurrTipsButtonGo == null)
                return;

            m_CurrTipsButtonGo = null;
            gameData.hideFeedTipHandSignal.Dispatch(3);
            // Also stops a pending re-show, so hiding the hint cancels the unhandleTime timer.
            handledTool = false;
            
            if (showTipCoro != null)
            {
                StopCoroutine(showTipCoro);
            }
        }

        /// <summary>
        /// Reacts only when hint 3's hand finishes while a button hint is active, and restarts the
        /// re-show timer.
        /// </summary>
        private void onTipFinishedEvent(int pIndex)
        {
            if (pIndex != 3)
                return;

            if (m_CurrTipsButtonGo == null)
                return;

            if (showTipCoro != null)
            {
                StopCoroutine(showTipCoro);
            }
            
            showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
        }

        /// <summary>
        /// Waits unhandleTime seconds and then shows the same button's hint once, e.g. unhandleTime
        /// 5 started at Time.time 10 re-shows on the first frame after 15. ShowDesignDanceButtonTip
        /// resets handledTool through HideDesignDanceButtonTip, so handledTool is set true after
        /// that call to end the loop.
        /// </summary>
        private IEnumerator ShowTipAfterUnhandleTime()
        {
            float pTimeCount = Time.time + unhandleTime;
            handledTool = false;
            bool pWork = false;

            while (!handledTool)
            {
                if (pTimeCount < Time.time && !pWork)
                {
                    ShowDesignDanceButtonTip(m_CurrTipsButtonGo);
                    handledTool = true;
                    pWork = true;
                }
 
                yield return new WaitForEndOfFrame();
            }
            
        }
        
        /// <summary>
        /// A click on either design button removes the button hint; other names are ignored.
        /// </summary>
        private void ProcessNameButtonClick(string pButtonName)
        {
            switch (pButtonName)
            {
                case "PlayDancePreivew":
                case "DanceComplete":
                    HideDesignDanceButtonTip();
                    break;
            }
        }
    }
}
