/*
 * A UI button that, on a permitted click or back-key press, plays a click sound and dispatches
 * SendGameSceneIdSignal with targetSceneId. allowTouch gates touch, and ForbidButtonUITouchSignal
 * switches it by comparing its layer mask with this button's type while the view is registered.
 * When useAnimation is set, pointer down and up dispatch shared animation signals carrying this
 * transform. The button joins BackButtonService only if handleBackButton is true when listeners
 * are added.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;

public class GameLoadLevelMapButtonView :  GameView, IUIButton, IBackButtonListener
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
	public bool handleButtonClick = true;
	/// <summary>
	/// Chooses the click sound: "BuildingButtonClick" and "BubbleClick" pick their own sounds, and
	/// any other value falls back to the common click.
	/// </summary>
	public string AudioType = "Common";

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

		// Runs whatever handleBackButton holds, so RemoveListener is called even for a view that
		// never subscribed.
		UnSubscribeFromBackButtonEvent();
		forbidTouchSignal.RemoveListener (ForbidTouchSingleCallBack);
		base.OnUnRegister ();
	}

	/// <summary>
	/// Public so it can be called directly. It still honours allowTouch, while the
	/// handleButtonClick check applies only to the pointer path.
	/// </summary>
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
		sendIdSignal.Dispatch (targetSceneId);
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
		// Disables touch when every bit of type is also set in pLayer. For a mask of A|B, type A
		// gives A|B, which is equal, so touch stops; type C gives A|B|C, which is unequal, so
		// allowTouch stays as it was. Only None turns touch back on.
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
	/// Returns true on every path, even when handleBackButton is false or touch is forbidden. It
	/// always uses the common click sound, whatever AudioType holds.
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
		sendIdSignal.Dispatch(targetSceneId);
		return true;
	}
}
