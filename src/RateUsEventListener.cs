/*
 * Button handlers for a rate-us popup. Close, later and now each play the click sound, clear
 * GameData.isCanShowRateUs, dispatch the close signal and a button-state signal with true, then
 * animate the popup away. Only RateUsNow also records the choice in the record model. The exit
 * animation shrinks the PopupContent child, or the whole object if that child is absent, and then
 * closes the AppModalView.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;
using strange.extensions.signal.impl;

public class RateUsEventListener: GameView
{
	[Inject]
	public RateUsCloseSignal rateUsClose{ get; set;}
	
	[Inject]
	public SoundManager soundManager{ get; set;}
	
	[Inject]
	public GameRecordStateModel mGameRecordStateModel{ get; set;}
	
	[Inject]
	public GameData gameData{ get; set;}
	
	[Inject]
	public SetButtonStateSignal SetButtonStateSignal{ get; set;}
	protected override void OnRegister()
	{
		base.OnRegister();
		
	}
	
	protected override void OnUnRegister()
	{
		// Unused assets are unloaded when the popup is removed.
		Resources.UnloadUnusedAssets();
		base.OnUnRegister();
	}
	
	
	public void RateUsClose()
	{
		soundManager.PlaySound(new List<string>(){"1.01"}, SoundLayer.Main, false);
		
		gameData.isCanShowRateUs = false;
		rateUsClose.Dispatch();
		this.SetButtonStateSignal.Dispatch(true);
		
		popupViewDisAppear ();
		
	}
	
	public void RateUsLater()
	{
		Debug.Log ("Later");
		soundManager.PlaySound(new List<string>(){"1.01"}, SoundLayer.Main, false);
		
		gameData.isCanShowRateUs = false;
		rateUsClose.Dispatch();
		this.SetButtonStateSignal.Dispatch(true);
		
		popupViewDisAppear();
		
		
	}
	
	public void RateUsNow()
	{	
		Debug.Log ("Now");
		soundManager.PlaySound(new List<string>(){"1.01"}, SoundLayer.Main, false);
		
		// Only the "now" choice is saved through setCanRateus.
		mGameRecordStateModel.setCanRateus(false, true);
		
		gameData.isCanShowRateUs = false;
		rateUsClose.Dispatch();
		this.SetButtonStateSignal.Dispatch(true);
		
		popupViewDisAppear();
		
	}
	
	public void popupViewDisAppear()
	{
		// The backdrop becomes transparent at once while the content shrinks.
		GetComponent<Image>().color = Color.clear;
		Transform popupContent = this.transform.FindChild ("PopupContent");
		if(popupContent == null){
			// Ignores time scale so the 0.5 s tween still runs while the game is paused.
			LeanTween.scale(this.gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
		}else{
			LeanTween.scale(popupContent.gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
		}
	}
	
	void popupDisappear(){
		
		GetComponent<AppModalView>().Close();
	}
}
public class RateUsCloseSignal : Signal
{
}
