/*
 * Animates a scene's star progress bar as gold arrives, keeping progress in gameData per sceneId
 * with a ceiling of 100. AddValue queues each gold-move-finished amount, and a single
 * addStatuesValue coroutine drains the queue. For each amount it adds to the stored total at once,
 * then fills the bar one point every 0.03 seconds. When the stored value reaches exactly 100, it
 * requests the scene gift, counts the completion and logs progress events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameAddValueView : GameView, IDragHandler
    {
        public Animation starAnima;
        public Image BarImage;
        public GameSceneID sceneId;
        public Text scoreText;
        public GameObject Effect;
        /// <summary>
        /// True while addStatuesValue is draining ScoreList. AddValue starts the coroutine only
        /// when this is false.
        /// </summary>
        bool isAddValue = false;
        int maxValue = 100;
        /// <summary>
        /// First-in first-out queue of pending amounts, stored as boxed ints.
        /// </summary>
        ArrayList ScoreList = new ArrayList();

        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GoldMoveFinishSignal mGoldMoveFinishSignal{ get; set; }
        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal{ get; set; }
        [Inject]
        public GameRecordStateModel gameRecordStateModel { get; set; }
        [Inject]
        public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal{ get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public ProgressBarScoreSignal progressbarScore { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            if (scoreText != null)
            {
                // The text starts at zero whatever the stored scene value is, until the first
                // amount is processed.
                scoreText.text = "0/100";
            }

            mGoldMoveFinishSignal.AddListener(AddValue);
        }

        protected override void OnUnRegister()
        {
            mGoldMoveFinishSignal.RemoveListener(AddValue);
            starAnima = null;
            BarImage = null;
            scoreText = null;
            Effect = null;
            base.OnUnRegister();
        }
        public void OnDrag(PointerEventData eventData)
        {

        }
		
		void AddValue(int value)
		{
            // Restarts the star animation and its child particles on every arrival, including when
            // the bar is already full.
            if (starAnima.isPlaying)
            {
                starAnima.Stop();
                if (starAnima.GetComponentInChildren<ParticleSystem>() != null)
                {
                    starAnima.GetComponentInChildren<ParticleSystem>().Stop();
                }
            }
            starAnima.Play();
            if(starAnima.GetComponentInChildren<ParticleSystem>() != null)
            {
                starAnima.GetComponentInChildren<ParticleSystem>().Play();
            }
            
			ScoreList.Add(value);
			if(!isAddValue)
            {
				StartCoroutine("addStatuesValue");
            }
		}
        
		IEnumerator addStatuesValue()
		{
			isAddValue = true;
			
			float value = 0;
			
            for (; ScoreList.Count>0; )
            {
				
				
				int temp = (int)ScoreList[0];
				ScoreList.RemoveAt(0);
				// With the bar already full, the stored value is clamped and the coroutine ends
				// without clearing isAddValue. While it stays true, later arrivals are only
				// queued.
				if (gameData.GetSceneValue(sceneId) >= maxValue)
				{
					scoreText.text = maxValue.ToString() + "/" + maxValue.ToString();
					gameData.SetSceneValue(sceneId, maxValue);
					yield break;
				}
				
				float tempImageValue = gameData.GetSceneValue(sceneId);
				// The stored total rises at once; the loop below only animates the bar towards it.
				gameData.AddSceneValue(sceneId , temp);
				float averageValue = 1f;
				
				// Steps one point per 0.03 seconds until the added amount is shown or the bar
				// reaches 100. Example: stored 90 and amount 15 give ten steps, 91 to 100, and the
				// stored 105 is clamped to 100 below.
				for (;value < temp && tempImageValue < maxValue;)
				{
					value += averageValue;
					tempImageValue += averageValue;
					
					BarImage.fillAmount = tempImageValue / maxValue;
					if (scoreText != null)
					{
						scoreText.text = ((int)tempImageValue).ToString() + "/" + maxValue.ToString();
					}
					
					yield return new WaitForSeconds(0.03f);
				}
				
				scoreText.text = gameData.GetSceneValue(sceneId).ToString() + "/" + maxValue.ToString();
				value = 0;
				
				BarImage.fillAmount = gameData.GetSceneValue(sceneId) / maxValue;
				
				if (gameData.GetSceneValue(sceneId) >= maxValue)
				{
					gameData.SetSceneValue(sceneId, maxValue);
					scoreText.text = maxValue.ToString() + "/" + maxValue.ToString();
					
					// show Effect when the star slitter is complete..
					if (Effect != null)
					{
						Effect.SetActive(true);
						StartCoroutine("CloseEffect");
					}
				}
				// Listeners receive the clamped progress as an integer after each amount.
				progressbarScore.Dispatch ((int)gameData.GetSceneValue(sceneId));
                if (sceneId == GameSceneID.Dress && !gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
                {
                    pluginManager.LogEvent("First_Time_Flow_DU_Progress","Progress", gameData.GetSceneValue(sceneId).ToString());
                }
                // sumit gift...
                if (gameData.GetSceneValue(sceneId).Equals(100f))
                { 
                    if (sceneId == GameSceneID.TrainingRoom)
                    {
                        mainController.SetGymAchievements(1);
                    }
                    gameRequestGiftSignal.Dispatch(sceneId);
                    gameRecordStateModel.AddSceneComplteCount(sceneId);
                    giftGoldMoveFinishSignal.Dispatch();
                    if (sceneId == GameSceneID.Dress && !gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
                    {
                        pluginManager.LogEvent("First_Time_Flow_DU_Completed");
                    }

                    if (gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
                    {
                        pluginManager.LogEvent("Scene_Completed_After_1st_Time_Flow", "scene",pluginManager.GetFlurryStringBySceneId(sceneId));
                    }
                }
				// One frame passes between queued amounts.
				yield return new WaitForEndOfFrame();
			}
			
			isAddValue = false;
		}

        IEnumerator CloseEffect()
        {
            // Hides the completion effect two seconds after it was shown.
            yield return new WaitForSeconds(2f);
            Effect.SetActive(false);
        }
    }


    /// <summary>
    /// Carries the scene's progress value after each processed amount.
    /// </summary>
    public class ProgressBarScoreSignal : Signal<int>
    {
    }
}
