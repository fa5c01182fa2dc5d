/*
 * A level-load button. A permitted click plays a sound chosen by AudioType, calls the optional
 * OnButtonClick callback with targetSceneId and this GameObject, then dispatches
 * GameLoadLevelSignal with the same ID. When handleBackButton is set, a back-key press also
 * dispatches the signal, but it skips the callback and always uses the common sound. allowTouch
 * gates click, press and release, and ForbidButtonUITouchSignal switches it by layer mask; when
 * useAnimation is set, press and release drive shared animation signals.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameLoadLevelButtonView :  GameView, IUIButton, IBackButtonListener
	{
		[Inject]
		public GameLoadLevelSignal loadLevelSignal {get;set;}
		[Inject]
		public SoundManager soundManager{get;set;}
		[Inject]
		public ForbidButtonUITouchSignal forbidTouchSignal{get;set;}
		[Inject]
		public GameUITouchDownAnimationSignal touchDownAnimSignal{get;set;}
		[Inject]
        public GameUITouchUpAnimationSignal touchUpAnimSignal{get;set;}
        [Inject]
        public BackButtonService backButtonService {get;set;}
		[Inject]
		public GameData mGameData {get;set;}
		[Inject]
		public SendGameSceneIdSignal sendIdSignal{get;set;}

		public GameSceneID targetSceneId;
		public bool handleBackButton;
		/// <summary>
		/// When false, pointer clicks are ignored, but direct calls to OnButtonClicked and the back
		/// key still work.
		/// </summary>
		public bool handleButtonClick = true;
		public string AudioType = "Common";
		/// <summary>
		/// Called before loadLevelSignal dispatches, so a subscriber sees the click first; null
		/// means no callback.
		/// </summary>
		public Action<GameSceneID, GameObject> OnButtonClick;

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

			// Runs whatever handleBackButton holds, so RemoveListener is called even if the view
			// never subscribed, and RemoveListeners may call it again.
			UnSubscribeFromBackButtonEvent();
			forbidTouchSignal.RemoveListener (ForbidTouchSingleCallBack);
			base.OnUnRegister ();
		}

		public void OnButtonClicked(){
			if (allowTouch == false) {
				return;
			}
			if (AudioType == "BuildingButtonClick")
				soundManager.PlaySound (CustomSoundMapping.Map.BuildingButtonClick, SoundLayer.Main, false);
			else if (AudioType == "BubbleClick")
				soundManager.PlaySound (CustomSoundMapping.Map.BubbleClick, SoundLayer.Main, false);
			else
				soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);

            if (OnButtonClick != null) {
                OnButtonClick(targetSceneId, gameObject);
            }
            loadLevelSignal.Dispatch (targetSceneId);
		}

		public void OnPointerClick(PointerEventData eventData) 
		{
			if (handleButtonClick)
				OnButtonClicked ();
		}
	
		public void OnPointerDown(PointerEventData eventData) 
		{
			if (allowTouch == false) {
				return;
			}
			if(useAnimation){
				touchDownAnimSignal.Dispatch(this.transform);
			}
		}

		public void OnPointerUp(PointerEventData eventData) 
		{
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
			// Disables touch when type's bits are a subset of pLayer. Mask A|B with type A gives
			// A|B, which is equal, so touch stops; type C gives a wider value, so nothing changes.
			// Only None re-enables touch.
			if ((pLayer | type) == pLayer) {
				allowTouch = false;
			} 
		}

        protected override void AddListeners()
        {
            base.AddListeners();

            if (this.handleBackButton)
            {
                this.SubscribeToBackButtonEvent();
            }
        }

        protected override void RemoveListeners()
        {

            if (this.handleBackButton)
            {
                this.UnSubscribeFromBackButtonEvent();
            }
            base.RemoveListeners();
        }

        public void SubscribeToBackButtonEvent()
        {
            this.backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            this.backButtonService.RemoveListener(this);
        }


        /// <summary>
        /// Returns true on every path, so the press counts as handled even when handleBackButton is
        /// false or touch is forbidden.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (this.handleBackButton == false)
            {
                return true;
            }

			if (allowTouch == false) {
				return true;
			}

			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main,false);
			loadLevelSignal.Dispatch(targetSceneId);
            return true;
        }

	}
}
