/*
 * Moves the game to another scene behind a transition animation, optionally showing an
 * interstitial ad on the way. Execute opens the store as a popup instead of loading a scene, and
 * ignores requests while a previous transition is unfinished. Otherwise it retains itself, records
 * the previous scene and runs LoadNewSceneProcess on the main controller. That coroutine plays the
 * transition in, announces the scene end, switches through the Empty scene, may show an ad,
 * switches to the target, waits out any requested delay, plays the transition out and cleans up.
 * OnSceneLoadFinished then resets the flags, dispatches the finished signal and releases the
 * command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;
using strange.extensions.command.impl;
namespace TabTale.Zenmenia
{
	public class GameLoadLevelButtonCommand : Command
	{	
		/// <summary>
		/// Resources path of the transition prefab, which is instantiated fresh for every load.
		/// </summary>
		private string targetSceneTransitionResName = "UI Scene Transition";
		private string targetSceneName;
		/// <summary>
		/// These flags are set by listener callbacks and polled each frame by the coroutine.
		/// </summary>
		private bool mIsInterstitlaAdClosed		= false;
		private bool delayLoadLevel				= false;
		private bool isNewSceneLoaded			= false;
		private bool delayPlayEnd				= false;

		#region Life Cycle 
		[Inject]
		public GameData mData {get;set;}
		
		[Inject]
		public GameMainController mainCtrl { get; set;}
		
		[Inject]
		public GameSceneID targetSceneId {get;set;}

		[Inject]
		public GameDelayLoadLevelSignal delaySignal{ get; set;}

		[Inject]
		public GameLoadLevelFinishedSignal fishedSignal{ get; set;}

		[Inject]
		public RequestInterstitialSignal requestInterstitialSignal{ get; set;}

		[Inject]
		public LocationClosedSignal interstitialAdResultSignal{ get; set;}

		[Inject]
		public InventoryStateModel inventoryStateModel{ get; set;}

		[Inject]
		public TabTale.Publishing.ILocationManager locationManager{ get; set;}

		[Inject]
		public GameSceneLockMaskSignal lockMaskSignal{ get; set;} 

		[Inject]
		public SoundManager soundManager{ get; set;}

		[Inject]
		public MusicManager musicManager{ get; set;}

		[Inject]
		public GameRecordStateModel recordStateModel{ get; set;}

		[Inject]
		public StoreData storeData{ get; set;}

		public override void Execute()
		{
			Debug.LogWarning("Scene ID = " + targetSceneId);
			if (targetSceneId == GameSceneID.Store) {
				GameMainController.Instance.ShowPopup ("UIPrefabs/NormalStorePrefab", IModalMaskType.Masked);
				return;
			}

			// SceneTranstionFinished is false from the start of LoadNewSceneProcess until
			// OnSceneLoadFinished. A request made during a transition therefore returns before
			// Retain, leaving nothing to release.
			if (mainCtrl.SceneTranstionFinished == false)
			{
				return;
			}

			Retain();
			
			// Subscribed before the coroutine starts so the incoming scene can raise
			// delayLoadLevel while it loads. The listener is removed in OnSceneLoadFinished.
			delaySignal.AddListener(OnFinishedLoadSignalEvent);
			
			mData.lastSceneId = mData.CurSceneID;
			
			mData.CurSceneID = targetSceneId;
			// Each scene left is added to RateusSceneList only once; repeat scenes are skipped.
			if(!mData.RateusSceneList.Contains(mData.lastSceneId) )
			{
				mData.RateusSceneList.Add(mData.lastSceneId);
			}
			targetSceneName = mData.GetSceneName(targetSceneId);

			mainCtrl.StartCoroutine(LoadNewSceneProcess());

			// Counted once per accepted load; store requests and dropped requests are not counted.
			recordStateModel.EnterSceneCountWithRankPopClose++;
		}
		
		IEnumerator LoadNewSceneProcess()
		{
			mainCtrl.SceneTranstionFinished = false;
			GameData.Instance.GameSceneIsSwitching = true;
		
			
			isNewSceneLoaded = false;
			
			GameObject pTransition = GameObject.Instantiate(Resources.Load(targetSceneTransitionResName , typeof(GameObject))) as GameObject;
			
			// Kept across scene switches so the same animator can play Out after the target loads.
			// It is destroyed by hand further down.
			GameObject.DontDestroyOnLoad(pTransition);
			
			Animator LoadingAnimator = pTransition.GetComponent<Animator>();
			LoadingAnimator.Play("In" , 0 , 0);


			// Gives the In animation 1.5 seconds before the current scene is told to end.
			// Listeners can then hold the switch by keeping mData.delayEndScene true.
			yield return new WaitForSeconds(1.5f);
			mData.endSceneSignal.Dispatch(targetSceneId);
			yield return new WaitForEndOfFrame();
			while (mData.delayEndScene)
			{
				yield return new WaitForEndOfFrame();
			}
			GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
			// Passing through the Empty scene unloads the old scene before any ad is shown and
			// before the target loads.
			GameApplication.Instance.SceneManager.SwitchScene("Empty");
			while(isNewSceneLoaded == false)
			{
				yield return new WaitForEndOfFrame();
			}	
			GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

			soundManager.StopSoundLayer(SoundLayer.Main);

			yield return new WaitForEndOfFrame();
			// The ad plays with every sound layer muted and music paused. Afterwards music resumes
			// only if it was playing, and the layers are unmuted only if the music layer was
			// unmuted before.
			if(CanShowInsterstitial)
			{
				mIsInterstitlaAdClosed = false;
				bool pAudioMuteStatus = soundManager.IsLayerMuted(SoundLayer.Music);
				soundManager.MuteAllLayers();

				bool shouldResumeMusic = musicManager.MusicIsPlaying();

				if(shouldResumeMusic)
				{
					musicManager.MusicPause();
				}
				interstitialAdResultSignal.AddListener( OnInterstitialAdResutl );
				
				locationManager.Show(ApplicationLocation.SceneTransitions);
				
				// There is no timeout: the wait ends only when the closed signal reports the
				// Interstitial or SceneTransitions location.
				while(mIsInterstitlaAdClosed == false)
				{
					yield return new WaitForEndOfFrame();
				}
				interstitialAdResultSignal.RemoveListener( OnInterstitialAdResutl );

				if(shouldResumeMusic)
				{
					musicManager.MusicPlay();
				}

				if(pAudioMuteStatus == false)
				{	
					soundManager.UnMuteAllLayers( true );
				}else
				{
					soundManager.MuteAllLayers();
				}
				soundManager.StopSoundLayer(SoundLayer.Main);
			}
			
			yield return new WaitForSeconds(1);
			// Reset before the second switch so that this wait reacts only to the target scene's
			// load.
			isNewSceneLoaded = false;
			
			GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
			GameApplication.Instance.SceneManager.SwitchScene(targetSceneName);
			while(isNewSceneLoaded == false)
			{
				yield return new WaitForEndOfFrame();
			}	
			GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;
			
			// delayLoadLevel follows the last bool sent on the delay signal. While it is true, the
			// Out animation is held back.
			while (delayLoadLevel)
			{
				yield return new WaitForEndOfFrame();
			}
			LoadingAnimator.Play("Out" , 0 , 0);
			yield return  new WaitForSeconds( 1f );
			
			GameObject.Destroy(pTransition);
			
			yield return new WaitForEndOfFrame();
			// Unloading unused assets and forcing a garbage collection frees what the old scene
			// left behind.
			Resources.UnloadUnusedAssets();
			GC.Collect();
			yield return new WaitForEndOfFrame();
			OnSceneLoadFinished();			
		}
		
		/// <summary>
		/// All of these must hold: the controller allows interstitials, the guide is over, ads are
		/// enabled, neither No Ads nor Full Version has been bought, and a SceneTransitions ad is
		/// ready. Even then, only the listed target scenes return true; any other scene, Store
		/// included, returns false.
		/// </summary>
		private bool CanShowInsterstitial
		{
			get
			{
				if( mainCtrl.shouldShowInsterstitial == false ){ return false; }
				if( mData.isGuideOver( recordStateModel.curGuideIndex ) == false ){ return false; }
				if( recordStateModel.CanShowAds == false || storeData.IsPurchased(GameProductID.NoAds) == true || storeData.IsPurchased(GameProductID.FullVersion) == true){ return false; }
				if( locationManager.IsReady(ApplicationLocation.SceneTransitions) == false ){ return false; }
				
				switch( targetSceneId )
				{
				case GameSceneID.Dress:
				case GameSceneID.Spa:
				case GameSceneID.MakeUp:
				case GameSceneID.PhotoStudio:
				case GameSceneID.Home:
				case GameSceneID.HairSalon:
				case GameSceneID.Clinic:
				case GameSceneID.Restaurant:
				case GameSceneID.TrainingRoom:
				case GameSceneID.Show:
				case GameSceneID.SelectCrew:
					return true;
					
				case GameSceneID.Map:
				case GameSceneID.CoverPage:
				case GameSceneID.MainScene:
					return true;
					
				default :
					return false;
				}
			}
		}
				
		private void OnInterstitialAdResutl( LocationResult pLocationResult )
		{
			if( pLocationResult.location == ApplicationLocation.Interstitial ||  pLocationResult.location == ApplicationLocation.SceneTransitions )
			{
				mIsInterstitlaAdClosed = true;
			}
		}
		
		private void OnSceneLoadFinished()
		{
			if (EventSystem.current != null)
			{
				// Sets the drag threshold to half a centimetre in pixels. At 326 dpi that is 0.5 ×
				// 326 / 2.54 ≈ 64.2, truncated to 64. Screen.dpi is 0 when unknown, which gives a
				// threshold of 0.
				EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
			}
		
			delaySignal.RemoveListener(OnFinishedLoadSignalEvent);
			fishedSignal.Dispatch();
			// Clears the transition flags before Release, so the next load request is accepted.
			mainCtrl.SceneTranstionFinished = true;
			GameData.Instance.GameSceneIsSwitching = false;
			lockMaskSignal.Dispatch(true);
			Release();
		}
		
		private void OnFinishedLoadSignalEvent(bool pResult)
		{
			delayLoadLevel = pResult;
		}
		
		/// <summary>
		/// Used for both scene switches; it only sets the flag the coroutine polls.
		/// </summary>
		private void OnNewSceneLoaded(string pSceneName)
		{
			Debug.LogWarning("New Scene Loaded! " + pSceneName);
			isNewSceneLoaded = true;
		}
		#endregion 
	}
}
