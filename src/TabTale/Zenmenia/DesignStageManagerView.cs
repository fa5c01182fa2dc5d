/*
 * Slides the stage-design panel in or out as the dance step changes, loads the selected category's
 * items prefab beside it, and runs the hand hints that point to a category, an item and the Next
 * button. ProcessDanceStepEvent places the panel and the home button and opens or closes an
 * analytics duration. Picking a DesignStage category starts CreateItemsPrefab, which replaces any
 * earlier items panel. Clicks reported by designStageUIClickedSignal clear the category and item
 * hint flags; the next such click then starts the Next-button step. In that step, players with
 * fewer than two completions see the hint at once, and others see it after 4 idle seconds.
 */
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
	public class DesignStageManagerView : GameView
	{

		#region Fields

		public 		GameObject 	targetUIParent;
		
		[SerializeField]
		private 	GameMusicControl	m_MusicControl;
		/// <summary>
		/// Makes PlayRecordMusic run only the first time a music items panel is built.
		/// </summary>
		private		bool 				m_LastMusicLoaded = false;
		
		/// <summary>
		/// True between the start and end duration events, so each event is logged once per visit
		/// to the step.
		/// </summary>
		private 	bool			isProcessingFlurry;
		
		public 		Vector3 		showPos = Vector3.zero;
		public 		Vector3 		hidePos = Vector3.right*400;

		private 	bool			isSelfStep = false;
		
		private 	GameObject 		targetItemsParent;
		
		public 		GameObject 		targetHomeButton;

		public		GameObject		targetNextButton;
		public		GameObject		particleEffect;

		/// <summary>
		/// Record key whose presence stops the item and category hints; it is written when
		/// DesignDance is reached after the guide is over.
		/// </summary>
		private		string			showStageButtonTipKey = "showStageButtonTip";

		/// <summary>
		/// Hint progress: the category hint and the item hint clear in turn, and then showStep
		/// marks that the Next-button step has begun.
		/// </summary>
		private		bool			showCategoryTip = true;
		private		bool			showItemTip = true;
		public		Transform		categoryUIParent;
		private		bool			showStep = false;

		/// <summary>
		/// Pending 4-second hint timer, stopped before a click restarts the flow and whenever the
		/// Next hint is hidden.
		/// </summary>
		private		Coroutine		showTipCoro;

		#endregion

		#region Injects
		[Inject]
		public ProcessDanceStepSignal danceStepSignal { get; set; }
		
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }
		
		[Inject]
		public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }
		
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		
		[Inject]
		public DownEventSignal downGestureSignal { get; set; }

		[Inject]
		public UpEventSignal upGestureSignal { get; set; }
		
		[Inject]
		public GameMainController mainController { get; set; }
		
		[Inject]
		public MusicManager musicManager { get; set; }

		#endregion

		#region Sys
		protected override void OnRegister ()
		{
			base.OnRegister ();

			if (targetUIParent == null)
			{
				targetUIParent = gameObject;
			}

			danceStepSignal.AddListener(ProcessDanceStepEvent);
			gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
			gameData.checkDesignStageOverSignal.AddListener(ProcessDesignStageOverEvent);
			gameData.designStageUIClickedSignal.AddListener(onUIClickedEvent);

			targetUIParent.transform.localPosition = hidePos;

			// Starting from None keeps the panel hidden and puts the home button at x 60.
			ProcessDanceStepEvent(DanceStep.None);
			gameData.listModelInFading = new System.Collections.Generic.List<string>();
		}
		
		protected override void OnUnRegister ()
		{
			danceStepSignal.RemoveListener(ProcessDanceStepEvent);
			gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
			gameData.checkDesignStageOverSignal.RemoveListener(ProcessDesignStageOverEvent);
			gameData.designStageUIClickedSignal.RemoveListener(onUIClickedEvent);
			downGestureSignal.RemoveListener(onDownGestureEvent);
			upGestureSignal.RemoveListener(onUpGestureEvent);

			base.OnUnRegister ();
		}

		#endregion

		#region Function
		private void ProcessDanceStepEvent (DanceStep pStep)
		{
			isSelfStep = pStep == DanceStep.DesignStage;
			
			var tps = isSelfStep ?  showPos : hidePos;
			targetUIParent.transform.localPosition = tps;

			if (pStep == DanceStep.DesignDance)
			{
				handleNameButtonSignal.Dispatch ("DesignStagePopupClose");
				showItemTip = true;

				// Only the key's presence is checked, so the stored value 0 is enough to turn
				// those hints off for good.
				if (gameData.isGuideOver(recordStateModel.curGuideIndex) && !recordStateModel.HasKey(
					showStageButtonTipKey))
				{
					recordStateModel.SetData(showStageButtonTipKey, 0);
				}
			}

			if (isSelfStep)
			{
				// The home button sits at x 60 on this step, at -60 for PlayDance, DesignDance and
				// Start, and at 60 on any other step.
				targetHomeButton.transform.localPosition = new Vector3(60f, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);
				// Entering the step always selects the music category, which comes back through
				// ProcessCategorySelectEvent and builds the music items.
				gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show_Items_Musics");

				// Coming back after the Next-button step began re-arms the idle hint listeners for
				// players with two or more completions.
				if (showStep && recordStateModel.ShowCompleteTimes >= 2)
				{
					downGestureSignal.AddListener(onDownGestureEvent);
					upGestureSignal.AddListener(onUpGestureEvent);
				}
				
				if (!isProcessingFlurry)
				{
					pluginManager.ShowSceneStartDurationFlurry("Show Stage Design", false);
					isProcessingFlurry = true;
				}
			}
			else
			{
				downGestureSignal.RemoveListener(onDownGestureEvent);
				upGestureSignal.RemoveListener(onUpGestureEvent);
				HideVButtonTip();
				gameData.hideFeedTipHandSignal.Dispatch(1);
				gameData.hideFeedTipHandSignal.Dispatch(2);
				var tpsX = pStep == DanceStep.PlayDance || 
							pStep == DanceStep.DesignDance || pStep == DanceStep.Start? -60f : 60f;
				
				targetHomeButton.transform.localPosition = new Vector3(tpsX, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);

				if (isProcessingFlurry)
				{
					pluginManager.ShowSceneEndDurationFlurry("Show Stage Design", false);
					isProcessingFlurry = false;
				}
			}
		}

		private void ProcessDesignStageOverEvent()
		{
			// The Next button pops from zero to 0.9 scale with an elastic ease, then pulses
			// between 0.9 and 1 without end.
			targetNextButton.transform.localScale = Vector3.zero;

			var evtObj = (GameObject)Instantiate(particleEffect);
			evtObj.layer = targetNextButton.layer;
			evtObj.transform.localScale = Vector3.one;
			evtObj.transform.position = targetNextButton.transform.position;

			// Cancelling first keeps an earlier pulse from running against the new tween.
			LeanTween.cancel(targetNextButton);
			LeanTween.scale(targetNextButton, Vector3.one*0.9f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
		}

		private void PingpongAnim()
		{
			LeanTween.scale(targetNextButton, Vector3.one*1f, 1f).setLoopPingPong();
		}

		private void ProcessCategorySelectEvent (DanceStep pStep, string pName)
		{
			// Only picks for this step that carry a non-empty prefab path are handled.
			if (pStep != DanceStep.DesignStage || string.IsNullOrEmpty(pName))
			{
				return;
			}
			
			gameData.hideFeedTipHandSignal.Dispatch(1);
			StartCoroutine(CreateItemsPrefab(pName));
		}
		
		private IEnumerator CreateItemsPrefab (string pName)
		{
			if (targetItemsParent != null)
			{
				gameData.hideFeedTipHandSignal.Dispatch(1);
				gameData.hideFeedTipHandSignal.Dispatch(2);
				// An old panel left of zero first slides out to x 80 over 0.2 s and is then
				// destroyed.
				if (targetItemsParent.transform.localPosition.x < 0)
				{
					LeanTween.moveLocalX (targetItemsParent, 80f, 0.2f);
					yield return new WaitForSeconds (0.2f);
				}
				
				Destroy (targetItemsParent);
			}
			
			// A missing resource ends the coroutine quietly, which leaves no items panel because
			// the old one is already gone.
			GameObject pResPrefab = Resources.Load (pName, typeof(GameObject)) as GameObject;
			if (pResPrefab == null)
			{
				yield break ;
			}
			targetItemsParent = (GameObject)Instantiate (pResPrefab);

			if (targetItemsParent == null)
			{
				Debug.LogError("Prefab is not exit ! path : "+pName);
				yield break ;
			}
			
			targetItemsParent.transform.SetParent (transform);
			// First sibling, so it draws behind the panel's other children; it enters at x 80 and
			// slides to -200 in 0.2 s.
			targetItemsParent.transform.SetAsFirstSibling ();
			targetItemsParent.transform.localPosition = Vector3.right * 80f;
			targetItemsParent.transform.localScale = Vector3.one;

			LeanTween.moveLocalX(targetItemsParent, -200f, 0.2f);

			if (targetItemsParent.name.Contains("Items_Musics"))
			{
				// Without the music plugin, the grid loses one cell height and the plugin button
				// is hidden.
				if (!m_MusicControl.MusicPluginIsAvailable)
				{
					var grid = targetItemsParent.GetComponentInChildren<UnityEngine.UI.GridLayoutGroup>(true);
					var gridTrans = (RectTransform)grid.transform;
					gridTrans.SetHeight(gridTrans.GetHeight() - grid.cellSize.y);
					var musicButtonTrans = gridTrans.Find("Image_musicPlugin");
					musicButtonTrans.gameObject.SetActive(false);
					grid.enabled = true;
				}
				else
				{
					m_MusicControl.FlurryLogMusicEvent_Scene("UM_Upload_Music_Button_Impression", string.Empty);
					m_MusicControl.FlurryLogMusicEvent_StepCompleted("upload_music_available");
				}
				
				if(!m_LastMusicLoaded)
				{
					// play music at startup
					m_MusicControl.PlayRecordMusic();
					m_LastMusicLoaded = true;
				}
			}

			if (!recordStateModel.HasKey(showStageButtonTipKey) && showItemTip)
			{
				yield return new WaitForSeconds (0.4f);

				// After a 0.4 s wait for the slide-in, the hint points at a fixed child: the
				// fourth one three levels down in music panels, otherwise the third one two levels
				// down.
				var pTrans = targetItemsParent.name.Contains("Items_Musics") ? targetItemsParent.transform.GetChild(0).GetChild(0).GetChild(3) : targetItemsParent.transform.GetChild(0).GetChild(2);

				gameData.showFeedTipHandSignal.Dispatch(1, false, new []{pTrans.position,pTrans.position});
			}
		}

		private void onUIClickedEvent(bool pIsCategoryUI)
		{
			handleNameButtonSignal.Dispatch ("DesignStagePopupClose");

			if (pIsCategoryUI)
			{
				showCategoryTip = false;
				gameData.hideFeedTipHandSignal.Dispatch(2);
			}
			else
			{
				gameData.hideFeedTipHandSignal.Dispatch(1);

				if (!showCategoryTip)
				{
					showItemTip = false;
				}
				
				if (showCategoryTip && !recordStateModel.HasKey(showStageButtonTipKey))
				{
					gameData.showFeedTipHandSignal.Dispatch(2, false, new []{categoryUIParent.GetChild(1).position,categoryUIParent.GetChild(1).position});
				}

				// Players with two or more completions skip both hints on their first item click.
				if (recordStateModel.ShowCompleteTimes >= 2 && !showStep)
				{
					showCategoryTip = false;
					showItemTip = false;
					showStep = false;
				}
			}

			if (showTipCoro != null)
			{
				StopCoroutine(showTipCoro);
			}

			// Runs once, because setting showStep keeps later clicks out of this block.
			if (!showCategoryTip && !showItemTip && !showStep)
			{
				showStep = true;

				if (recordStateModel.ShowCompleteTimes < 2)
				{
					gameData.showFeedTipHandSignal.Dispatch(0, false, new []{targetNextButton.transform.position,targetNextButton.transform.position});
				}
				else
				{
					// These listeners are removed when the step changes, so during this step each
					// touch stops the hint and each release starts the 4-second timer again.
					downGestureSignal.AddListener(onDownGestureEvent);
					upGestureSignal.AddListener(onUpGestureEvent);
					showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
				}
				gameData.checkDesignStageOverSignal.Dispatch();
				var mark = targetNextButton.transform.GetChild(1);

				if (mark != null)
				{
					mark.gameObject.SetActive(false);
				}
			}
		}

		private IEnumerator ShowTipAfterUnhandleTime()
		{
			yield return new WaitForSeconds(4f);
			gameData.showFeedTipHandSignal.Dispatch(0, false, new []{targetNextButton.transform.position,targetNextButton.transform.position});
		}

		private void onDownGestureEvent(FingerDownEvent pEvent)
		{
			HideVButtonTip();
		}

		private void onUpGestureEvent(FingerUpEvent pEvent)
		{
			// Each release starts a fresh idle timer, and the next press stops it through
			// HideVButtonTip.
			showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
		}

		private void HideVButtonTip()
		{
			if (showTipCoro != null)
			{
				StopCoroutine(showTipCoro);
			}
			
			// Hint 0 is the hand pointing at the Next button.
			gameData.hideFeedTipHandSignal.Dispatch(0);
		}
		#endregion
	}
}
