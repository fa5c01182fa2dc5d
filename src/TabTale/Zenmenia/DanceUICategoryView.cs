/*
 * Category button for one dance step. A click broadcasts its step and name on
 * curDanceCategorySelectSignal. Each listening button for that step then shows selectSprite if the
 * name matches and its registered sprite otherwise. Pointer down always broadcasts the name on the
 * press signal but plays the click sound only when enableClick is set. A
 * UICategoryButtonSelectSignal deselects the button, and selecting a PlayDance button clears
 * GameData.IsTeachStep.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class DanceUICategoryView : GameView,IPointerDownHandler,IPointerUpHandler,IPointerClickHandler
    {
        #region Signal

        [Inject]
        public GameData gameData { get; set ; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public HideMakeupDragToolViewSignal hideDragToolSignal { get; set; }

        #endregion

        #region Merge view data

        [Inject]
        public TallenorUICategoryData selfCategoryData { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public UICategoryButtonSelectSignal buttonSelectSignal { get; set; }

        #endregion

        /// <summary>
        /// The button reacts only to selection events for this step.
        /// </summary>
        [SerializeField] private DanceStep targetDanceStep;

		[SerializeField]
		private string selfName = string.Empty;

		private Sprite recordSprite;
        public Sprite selectSprite;

        Image targetImage;
	
		bool isSelect;

		public bool enableClick = true;

		protected override void OnRegister()
		{
		    base.OnRegister();

            gameData.curDanceCategorySelectSignal.AddListener(OnButtonSelectedEvent);
            buttonSelectSignal.AddListener(CategoryButtonSelectEvent);

            targetImage = GetComponent<Image>();
			// The sprite present at registration is kept as the unselected look.
			recordSprite = targetImage.sprite;
		}
		
		protected override void OnUnRegister()
		{
            gameData.curDanceCategorySelectSignal.RemoveListener(OnButtonSelectedEvent);
            buttonSelectSignal.RemoveListener(CategoryButtonSelectEvent);

            base.OnUnRegister();
        }
		
		public void OnPointerDown(PointerEventData eventData)
		{
            // The press signal is sent even when clicks are disabled.
            gameData.curDanceButtonUIPressSignal.Dispatch(selfName);

            if (!enableClick)
            {
                return;
            }

			soundManager.PlaySound (CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
		}

		public void OnPointerUp(PointerEventData eventData)
		{

		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!enableClick) {
				return;
			}
			// A button that is already selected ignores clicks, so clicking it again sends no
			// signal.
			if (isSelect) {
				return;
			}

			gameData.designStageUIClickedSignal.Dispatch (true);
            gameData.curDanceCategorySelectSignal.Dispatch(targetDanceStep, selfName);
		}

		private void OnButtonSelectedEvent(DanceStep pStep, string pTargetName)
		{
            // Events for other steps and empty names are ignored; "none", as sent by
            // AutoDestoryUIView, is not empty, so it deselects every button for that step.
            if (pStep != targetDanceStep || string.IsNullOrEmpty(pTargetName))
            {
                return;
            }

            isSelect = (pTargetName == selfName);
            targetImage.sprite = isSelect ? selectSprite : recordSprite;

		    if (isSelect && targetDanceStep == DanceStep.PlayDance)
		    {
		        gameData.IsTeachStep = false;
		    }
        }

        void CategoryButtonSelectEvent(TallenorUICategoryData pTargetData)
        {
            // Any category data on this signal deselects the button; the argument itself is not
            // read.
            isSelect = false;
            targetImage.sprite = recordSprite;
        }
    }
}
