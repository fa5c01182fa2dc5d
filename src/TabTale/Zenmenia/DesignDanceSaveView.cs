/*
 * Runs the save sequence for a designed dance as a chain of timed steps. SaveDance opens the
 * saving popup and flies each unlocked dance-list item into a target, then marks the dance saved
 * and opens the skill popup. Closing the skill popup opens the saved popup, which closes after 4 s
 * or on Back and dispatches DanceSaveFinishSignal. m_Status tracks the stage, gating Update's
 * sprite cycling, the saved popup's closing and whether Back is claimed.
 */
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class DesignDanceSaveView : GameView, IBackButtonListener
    {
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public DanceSaveFinishSignal danceSaveFinishSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            SubscribeToBackButtonEvent();
        }

        protected override void RemoveListeners()
        {
            UnSubscribeFromBackButtonEvent();
            base.RemoveListeners();
        }

        /// <summary>
        /// Non is idle; ShowSkill is set while the skill popup is up, so neither Update nor Back
        /// acts then.
        /// </summary>
        private enum Status
        {
            Non,
            ShowSaving,
            ShowSkill,
            ShowSaved
        }

		private Status m_Status = Status.Non;
		#region SavingPopup
		[SerializeField]
		private TallenorUIPopupView m_SavingPopup = null;
		[SerializeField]
        private Image m_SavingImage = null;
		[SerializeField]
		private Sprite[] m_SavingSprites = null;
        private int m_SavingCurrSpriteIndex = 0;
        private float m_SavingCurrSpriteTime = 0;
		[SerializeField]
        private float m_SavingSpriteSwitchTime = 0.5f;
		[SerializeField]
		private Transform m_StepItemTargetTrans = null;
		[SerializeField]
		private Image m_SavedImage = null;
		[SerializeField]
		private float m_StepItemFlyTime = 0.5f;
		[SerializeField]
		private GameObject m_FlashGo = null;

        /// <summary>
        /// Cycles the saving sprites every m_SavingSpriteSwitchTime seconds, only during
        /// ShowSaving; with 3 sprites, index 2 wraps to 0.
        /// </summary>
        void Update()
        {
            switch (m_Status)
            {
                case Status.ShowSaving:
                    m_SavingCurrSpriteTime += Time.deltaTime;
                    if (m_SavingCurrSpriteTime >= m_SavingSpriteSwitchTime)
                    {
                        SwitchSavingSprite((m_SavingCurrSpriteIndex + 1) % m_SavingSprites.Length);
                    }
                    break;
            }
        }

        public void SaveDance()
        {
            // Sprite 0 is shown at once and the timer is reset, so the first switch comes a full
            // interval later.
            m_Status = Status.ShowSaving;
            m_SavingPopup.gameObject.SetActive(true);
            SwitchSavingSprite(0);
            StartCoroutine(FlyDanceStep());
        }

        private void SaveFinish()
        {
            m_Status = Status.Non;
			danceSaveFinishSignal.Dispatch();
        }

		private void SwitchSavingSprite(int index)
		{
			m_SavingCurrSpriteIndex = index;
			m_SavingImage.sprite = m_SavingSprites[m_SavingCurrSpriteIndex];
            m_SavingCurrSpriteTime = 0;
		}

		private void DanceSaved()
		{
			m_SavingImage.gameObject.SetActive(false);
			m_SavedImage.gameObject.SetActive(true);
			LeanTween.moveLocalX(m_FlashGo, 212f, 0.5f);
		}

		/// <summary>
		/// Items fly one after another, each waiting m_StepItemFlyTime before it is hidden; items
		/// with no DesignDanceListItemView, or locked ones, are skipped and cost no time. Each item
		/// is reparented under m_StepItemTargetTrans, then moved to this view's position at half
		/// scale.
		/// </summary>
		private IEnumerator FlyDanceStep()
		{
			Transform[] stepItemTranses = gameData.danceListItemPosArray;
			for (int i = 0; i < stepItemTranses.Length; i++)
			{
				GameObject itemGo = stepItemTranses[i].gameObject;
				DesignDanceListItemView item = itemGo.GetComponent<DesignDanceListItemView>();
				if (item == null || item.IsLocked)
				{
					continue;
				}
            
				item.deleteButton.SetActive(false);
				item.tipEffectObj.SetActive(false);
				itemGo.transform.SetParent(m_StepItemTargetTrans);
				LeanTween.move(itemGo, this.transform.position, m_StepItemFlyTime).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scale(itemGo, Vector3.one * 0.5f, m_StepItemFlyTime);
				yield return new WaitForSeconds(m_StepItemFlyTime);
				itemGo.SetActive(false);
			}
        
			DanceSaved();
			yield return new WaitForSeconds(2f);
			// Leaving ShowSaving stops the sprite cycling before the popup disappears; the 0.5 s
			// wait comes before the skill popup.
			m_Status = Status.ShowSkill;
			m_SavingPopup.DisappearPopupView();
            yield return new WaitForSeconds(0.5f);

            ShowSkillPopup();
		}

        private void ShowSavedPopup()
        {
            m_Status = Status.ShowSaved;
            m_SavedPopup.gameObject.SetActive(true);
            StartCoroutine(AutoHideSavedPopup());
        }

        /// <summary>
        /// The status check lets this run once, whichever of AutoHideSavedPopup or the Back button
        /// comes first, since SaveFinish resets the status to Non.
        /// </summary>
        public void HideSavedPopup()
        {
            if (m_Status != Status.ShowSaved)
                return;

            m_SavedPopup.DisappearPopupView();
            SaveFinish();
        }

        IEnumerator AutoHideSavedPopup()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(4f);

            HideSavedPopup();
        }
        #endregion

		#region SavedPopup
		[SerializeField]
        private TallenorUIPopupView m_SavedPopup = null;
		#endregion

		#region SkillPopup
		[Inject]
		public IModalityManager		        modalityManager				{get;set;}

		[Inject]
		public GameRecordStateModel			recordStateModel			{get;set;}

		[Inject]
		public GameRequestGiftSignal 		gameRequestGiftSignal		{get;set;}
		
		IModalHandle			            m_SkillPopupHandle;

		private void ShowSkillPopup()
		{
			m_SkillPopupHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab", IModalMaskType.NonMasked), true, false);
			m_SkillPopupHandle.CloseCompleteEvent += onSkillPopupClose;
		}

		/// <summary>
		/// Unsubscribing and clearing the handle means a repeated close event cannot open the saved
		/// popup twice.
		/// </summary>
		private void onSkillPopupClose(IModalHandle pHandle)
		{
			if(m_SkillPopupHandle != null)
			{
				m_SkillPopupHandle.CloseCompleteEvent -= onSkillPopupClose;
				m_SkillPopupHandle = null;
                ShowSavedPopup();
			}
		}
		#endregion

		[Inject]
		public IBackButtonService					backButtonService				{get;set;}

		public void SubscribeToBackButtonEvent ()
		{
			backButtonService.AddListener(this);
		}
		

		public void UnSubscribeFromBackButtonEvent ()
		{
			backButtonService.RemoveListener(this);
		}

        /// <summary>
        /// Returns true to consume Back only in the saved stage, and false in every other stage.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (m_Status == Status.ShowSaved)
            {
                HideSavedPopup();
                return true;
            }
            return false;
        }
    }
}

/// <summary>
/// Dispatched with no payload once the save sequence ends.
/// </summary>
public class DanceSaveFinishSignal : Signal
{
	
}
