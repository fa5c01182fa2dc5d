/*
 * A button that dispatches GameForParentSignal on a permitted click and plays the common click
 * sound on pointer down. When useAnimation is set, press and release fire shared animation
 * signals. allowTouch gates all three handlers, and ForbidButtonUITouchSignal switches it while
 * the view is registered.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameForParentButtonView :  GameView, IUIButton
	{
		[Inject]
		public GameForParentSignal forParentSignal {get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}
		[Inject]
		public ForbidButtonUITouchSignal forbidTouchSignal{get;set;}
		[Inject]
		public GameUITouchDownAnimationSignal touchDownAnimSignal{ get; set; }
		[Inject]
		public GameUITouchUpAnimationSignal touchUpAnimSignal{ get; set; }

		[SerializeField]
		private ButtonLayerType _type = ButtonLayerType.None;
		public ButtonLayerType type
		{
			get{ return _type; }
			set{ _type = value; }
		}

		[SerializeField]
		private bool _useAnimation = true;
		public bool useAnimation
		{
			get{ return _useAnimation; }
			set{ _useAnimation = value; }
		}

		[SerializeField]
		private bool _allowTouch = true;
		public bool allowTouch
		{
			get{ return _allowTouch; }
			set{ _allowTouch = value; }
		}


		protected override void OnRegister(){
			base.OnRegister ();
			forbidTouchSignal.AddListener (ForbidTouchSingleCallBack);
		}

		protected override void OnUnRegister ()
		{
			forbidTouchSignal.RemoveListener (ForbidTouchSingleCallBack);
			base.OnUnRegister ();
		}

		public void OnPointerClick(PointerEventData eventData) 
		{
			Debug.LogWarning("OnPointerClick");
			if (allowTouch == false) {
				return;
			}
			forParentSignal.Dispatch ();
		}

		public void OnPointerDown(PointerEventData eventData) 
		{
			Debug.LogWarning("OnPointerDown");
			if (allowTouch == false) {
				return;
			}
			// The sound plays on press, so it sounds even when no click follows.
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main,false);
			if(useAnimation){
				touchDownAnimSignal.Dispatch(this.transform);
			}
		}

		public void OnPointerUp(PointerEventData eventData) 
		{
			Debug.LogWarning("OnPointerUp");
			if (allowTouch == false) {
				return;
			}
			if(useAnimation){
				touchUpAnimSignal.Dispatch(this.transform);
			}
		}
		private void ForbidTouchSingleCallBack(ButtonLayerType pLayer){
			if (pLayer == ButtonLayerType.None) {
				allowTouch = true;
				return;
			}
			// Forbids touch when each bit of type is also set in pLayer, for example type A under
			// mask A|B. A mask lacking any of type's bits leaves allowTouch unchanged, and only
			// None re-enables it.
			if ((pLayer | type) == pLayer) {
				allowTouch = false;
			} 
		}
	}
}
