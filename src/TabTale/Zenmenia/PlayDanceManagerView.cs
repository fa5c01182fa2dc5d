/*
 * Runs the play-dance UI panel. On each dance-step change it slides the pause button in or out,
 * and it brackets the PlayDance step with start and end duration events. When showEffectUISingal
 * fires, the panel slides to showPos and, after 0.2 s, dispatches a PlayDance category selection
 * for the particle items prefab. Each PlayDance category selection replaces the item strip with a
 * new instance loaded from Resources, sliding the old one out first. A hand tip is then shown on
 * the first item until gameData.IsTeachStep is cleared or about 4.7 s pass.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class PlayDanceManagerView : GameView
	{
        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }

        public GameObject targetUIParent;
        /// <summary>
        /// True while the current dance step is PlayDance.
        /// </summary>
        private bool isSelfStep = false;
        private GameObject targetItemsParent = null;
        public GameObject pauseButtonObj;
        public GameObject secondTipObj;
        public GameObject handParent;
        public Vector3 showPos = Vector3.zero;
        public Vector3 hidePos = Vector3.right * 400;
        /// <summary>
        /// Keeps the duration start and end events paired: a start is sent only when none is open,
        /// and an end only when one is.
        /// </summary>
        bool isProcessingFlurry = false;

		public PlayDanceManagerView ()
		{
		}

        protected override void OnRegister()
        {
            base.OnRegister();

            if (targetUIParent == null)
            {
                targetUIParent = this.gameObject;
            }

            // The tip stays hidden until StartShowTipEffect shows it after an item strip is built.
            secondTipObj.SetActive(false);

            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.showEffectUISingal.AddListener(ProcessShowUIEvent);
            gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);

            // The panel starts off-screen, and the None step slides the pause button to -60
            // without opening a duration event.
            targetUIParent.transform.localPosition = hidePos;
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.showEffectUISingal.RemoveListener(ProcessShowUIEvent);
            gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);

            base.OnUnRegister();
        }

        void ProcessDanceStepEvent(DanceStep pStep)
        {
            isSelfStep = pStep == DanceStep.PlayDance;

            // The pause button slides to x 50 during PlayDance and to -60 for any other step, over
            // 0.2 s.
            var tmpX = isSelfStep ? 50f : -60f;
            LeanTween.moveLocalX(pauseButtonObj, tmpX, 0.2f);

            if (isSelfStep == true)
            {
                // Repeated PlayDance dispatches do not restart the duration event.
                if (isProcessingFlurry == false)
                {
                    pluginManager.ShowSceneStartDurationFlurry("Show Dance", false);
                    isProcessingFlurry = true;
                }
            }
            else
            {
                if (isProcessingFlurry == true)
                {
                    pluginManager.ShowSceneEndDurationFlurry("Show Dance", false);
                    isProcessingFlurry = false;
                }
            }
        }

        void ProcessShowUIEvent()
        {
            LeanTween.moveLocal(this.targetUIParent, showPos, 0.2f);

            StartCoroutine(StartProcessForFisrtTime());
        }

        IEnumerator StartProcessForFisrtTime()
        {
            // Waits for the 0.2 s slide-in to finish before the items are requested.
            yield return new WaitForSeconds(0.2f);

            // This dispatch reaches ProcessCategorySelectEvent below, which builds the particle
            // item strip.
            gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.PlayDance, "UIPrefabs/Show_Items_Particles");
        }

        void ProcessCategorySelectEvent(DanceStep pStep, string pName)
        {
            if (pStep != DanceStep.PlayDance || string.IsNullOrEmpty(pName))
            {
                return;
            }

            StartCoroutine(CreateItemsPrefab(pName));
        }

        IEnumerator CreateItemsPrefab(string pName)
        {
            // Flags that the item strip is being rebuilt; it is cleared once the new strip is
            // placed.
            gameData.processingCurDanceItems = true;

            if (targetItemsParent != null)
            {
                // The old strip is slid back to x 80 only if it is currently shown (x below 0),
                // and the 0.2 s tween is awaited before it is destroyed.
                if (targetItemsParent.transform.localPosition.x < 0)
                {
                    LeanTween.moveLocalX(targetItemsParent, 80f, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }

                Destroy(targetItemsParent);
            }

            GameObject pResPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;
            if (pResPrefab == null)
            {
                yield break;
            }

            targetItemsParent = GameObject.Instantiate<GameObject>(pResPrefab);

            if (targetItemsParent == null)
            {
                Debug.LogError("Prefab is not exit ! path : " + pName);
                yield break;
            }

            targetItemsParent.transform.SetParent(this.transform);
            // Moves the new strip three sibling places earlier; e.g. index 5 becomes 2, while an
            // index below 3 is left as is.
            if (targetItemsParent.transform.GetSiblingIndex() >= 3)
            {
                targetItemsParent.transform.SetSiblingIndex(targetItemsParent.transform.GetSiblingIndex() - 3);
            }
            // The strip starts off to the right at x 80 and slides in to -185 over 0.2 s.
            targetItemsParent.transform.localPosition = Vector3.right * 80;
            targetItemsParent.transform.localScale = Vector3.one;

            LeanTween.moveLocalX(targetItemsParent, -185, 0.2f);

            gameData.processingCurDanceItems = false;

            StartCoroutine(StartShowTipEffect());
        }

        IEnumerator StartShowTipEffect()
        {
            yield return new WaitForSeconds(0.3f);

            secondTipObj.SetActive(true);

            // The hand is placed on the first grandchild of the strip, which needs the prefab to
            // have at least one child with a child.
            handParent.transform.position = targetItemsParent.transform.GetChild(0).GetChild(0).position;
            handParent.SetActive(true);

            gameData.IsTeachStep = true;
            // Waits until other code clears IsTeachStep or 4.7 s elapse, then clears it and hides
            // the tip and the hand.
            float pTime = Time.time + 4.7f;
            while (gameData.IsTeachStep && pTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }
            gameData.IsTeachStep = false;
            secondTipObj.SetActive(false);

            handParent.SetActive(false);
        }
    }
}
