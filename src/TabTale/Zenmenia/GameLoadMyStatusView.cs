/*
 * A status button that dispatches GameLoadMyStatusSignal with myStatusType on click, but only
 * while canClick is set and the main controller's isCanDrag is true. Clicks are debounced for 0.6
 * seconds, and pointer down plays the click sound under the same two conditions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameLoadMyStatusView : GameView,IPointerDownHandler, IPointerClickHandler
	{
		[Inject]
		public GameLoadMyStatusSignal loadMyStatusSignal {get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}
		[Inject]
		public CanClickButtonSignal canClickButtonSignal{get;set;}
		[Inject]
		public GameMainController mainCtrl{get;set;}

		private bool canClick;
		public MyStatusType myStatusType;

		protected override void OnRegister()
		{
			base.OnRegister();
			canClick = true;
			canClickButtonSignal.AddListener (ForbidTouchSingleCallBack);
		}

		protected override void OnUnRegister()
		{
			canClickButtonSignal.RemoveListener (ForbidTouchSingleCallBack);
			base.OnUnRegister();
		}

		private bool isProcessPopup = false;
		public void OnPointerClick(PointerEventData eventData) 
		{
			if (isProcessPopup)
				return;
			
			// The lockout starts before the canClick check, so a refused click still blocks clicks
			// for 0.6 seconds. Invoke finds EnableButtonEvent by name, so renaming that method
			// breaks the reset.
			isProcessPopup = true;
			Invoke ("EnableButtonEvent", 0.6f);
			if (canClick == false || mainCtrl.isCanDrag == false)
				return;

			loadMyStatusSignal.Dispatch(myStatusType);
		}

		public void OnPointerDown(PointerEventData eventData) 
		{
			if (canClick == false || mainCtrl.isCanDrag == false) {
				return;
			}
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main,false);
		}

		private void ForbidTouchSingleCallBack(){
			canClick = true;
		}

		private void EnableButtonEvent()
		{
			isProcessPopup = false;
		}
	}
}
