/*
 * Slides a target object to toPos and destroys it once the pointer has been away for delayTime
 * seconds. It then dispatches the dance category select signal with targetDanceStep and "none".
 * Hovering pauses the countdown, and leaving restarts it from the full delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class AutoDestoryUIView : GameView,IPointerEnterHandler,IPointerExitHandler
	{
		public GameObject targetDestoryObj = null;
		public float delayTime = 2f;

		private float recordTime = 0;

		private bool worked = false;

		public bool afterMove = false;

		public Vector3 toPos = Vector3.zero;

        public DanceStep targetDanceStep;

		[Inject]
		public GameData gameData { get; set;}


		protected override void OnRegister()
		{
		    base.OnRegister();
		    
			// The countdown starts when the view registers.
			recordTime = Time.time + delayTime;
		}
		
		protected override void OnUnRegister()
		{
			targetDestoryObj = null;
		    base.OnUnRegister();
		}

		void Update(){
			if (worked) {
				return;
			}

			// Fires once; worked blocks later frames until a pointer exit resets it.
			if (recordTime < Time.time) {
				worked = true;
				// afterMove selects a 0.2 s move instead of 0.1 s.
				float time = afterMove ? 0.2f : 0.1f;
				LeanTween.moveLocal (targetDestoryObj, toPos, time).setDestroyOnComplete(true);

                gameData.curDanceCategorySelectSignal.Dispatch(targetDanceStep, "none");
			}
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			worked = true;
		}
		public void OnPointerExit (PointerEventData eventData)
		{
			recordTime = Time.time + delayTime;
			worked = false;
		}
	}
}
