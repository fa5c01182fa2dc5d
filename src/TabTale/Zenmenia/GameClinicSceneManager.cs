/*
 * Runs the clinic scene. It builds a separate character in a default outfit that keeps the saved
 * eye colour, eyebrows and hair, and hides the shared dressed character while the scene is
 * registered. Tool signals start coroutines that set Animator bools and poll layer 0 until the
 * target state is entered and left. Each tool use then marks its item complete and emits drag,
 * star and up/down signals, and the win animation plays on the eighth accepted use. Between uses,
 * a self-restarting idle coroutine plays a look animation at random intervals, and Update starts
 * any sound mapped to a freshly started clip. Unregistering removes the listeners, resets clinic
 * data, removes the temporary character and restores the shared character's visibility.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using System;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using strange.extensions.context.api;
using SimpleJSON;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Carries whether clinic items may be dragged: false is dispatched when a tool animation
	/// starts, and true when PlayAniFinish runs.
	/// </summary>
	public class IsClinicCanDragSignal:Signal<bool>
	{
	}

	public class GameClinicSceneManager:GameView 
	{				
		//动画播放对象
		public Animation CupAnim;
		public Animation IceBagAnim;
		public Animation TowelAnim;
		public Animation PillAnim;
		/// <summary>
		/// Set from an accepted PlayAni call until PlayAniFinish; while it is set, further PlayAni
		/// calls are ignored, so only one tool animation runs at a time.
		/// </summary>
		bool isPlaying=false;
		/// <summary>
		/// Full Animator state path that PlayCharaterAni polls for each item; Corron and Spray
		/// share the Spray state.
		/// </summary>
		Dictionary<GameClinicItemId,string>mCharacterClinicAniNames;
		/// <summary>
		/// Animator bool parameter that triggers each item's state; Corron and Spray share IsSpray.
		/// </summary>
		Dictionary<GameClinicItemId,string>mCharacterClinicStateNames;
		/// <summary>
		/// Last polled layer-0 state, shared by every animation coroutine; each one overwrites it
		/// while polling, and its length is then used to wait out the current clip.
		/// </summary>
		AnimatorStateInfo animatorInfo;
		Animator charaterAnimator;
		public RuntimeAnimatorController targetAnimatorController;
		Transform mCharacterTrans;
		GameCharacterController characterController;
		/// <summary>
		/// Active state of the shared character when the scene registered, restored in
		/// OnUnRegister.
		/// </summary>
		bool characterActiveStatus;

		/// <summary>
		/// Overlay materials appended to the head mesh in InitCharacter; MaterialColorFade lowers
		/// their alpha after the ice bag and the injector.
		/// </summary>
		public Material faceMaterial;
		public Material headMaterial;

		//冰块
		public ParticleSystem IceBagPar;

		/// <summary>
		/// Created or reused at the end of InitCharacter; until then PlayAnimAudio returns early.
		/// </summary>
		private AudioSource audioSource;
		/// <summary>
		/// Maps a clip name to a sound name under Resources/Sounds; InitData creates it empty, so a
		/// sound plays only for entries added to it.
		/// </summary>
		private Dictionary<string, string> dicCharacterAnimAudio;
		private GameSceneID mCurSceneId = GameSceneID.Clinic;

		/// <summary>
		/// First argument of the star signal for each item; InitData sets 5 for all eight items.
		/// </summary>
		private Dictionary<GameClinicItemId, int>GameGenerateItemCount=new Dictionary<GameClinicItemId, int>();
		/// <summary>
		/// Second argument of the star signal (13 for every item); its Count of 8 is also the use
		/// total that triggers the win.
		/// </summary>
		private Dictionary<GameClinicItemId,int>GameGenerateItemValue = new Dictionary<GameClinicItemId, int> ();
		/// <summary>
		/// Hair asset copied from the shared character in OnRegister; InitCharacter uses a default
		/// hair while this is still empty.
		/// </summary>
		string hairId = string.Empty;

		[Inject]
		public GamePlayerDressController dressController{ get; set ;}
        [Inject]
        public GameData gameData { get; set; }
		[Inject]
		public IsClinicCanDragSignal mIsCanDragSignal{ get ; set ;}
		[Inject]
		public ClinicPlayAniSignal mClinicPlayAniSignal{ get ; set ;}
		[Inject]
		public GenerateStarSingal mGenerateStarSingal{ get ; set ;}
		[Inject]
		public PlayStandLoopSignal mPlayStandLoopSignal{ get ; set ;}
		[Inject]
		public StopPlayStandLoopSignal mStopPlayStandLoopSignal{ get ; set ;}
		[Inject]
		public PlaySparyAnimSingal mPlaySparyAnimSingal{ get ; set ;}
		[Inject]
		public GameMakeupController makeupController{ get ; set ;}
		[Inject]
		public ClinicItemUpDownStateSignal mClinicItemUpDownStateSignal{ get ; set ;}
        [Inject]
        public GameMainController gameMainController { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }

		//记录获得的星星数
        [Inject]
        public GameRecordStateModel gameRecordStateModel { get; set; }
		//获取哪个部位已完成
		public Dictionary<GameClinicItemId,bool> ItemCompleteState=new Dictionary<GameClinicItemId, bool>();
        /// <summary>
        /// Clip name last read by PlayAnimAudio.
        /// </summary>
        private string mCurAnimName = string.Empty;

		/// <summary>
		/// Raised on every accepted PlayAni call, not once per distinct item, so using the same
		/// tool twice also counts toward the 8 uses that trigger the win.
		/// </summary>
		int itemCompleteCount=0;

		/// <summary>
		/// Character setup runs as a coroutine because it must wait frames for the clothes to load.
		/// </summary>
		protected override void Start ()
        {
            base.Start();

            StartCoroutine(InitCharacter());       
		}

		/// <summary>
		/// Creates the clinic character and dresses it. It waits until the clothes are built, then
		/// applies morphs, adds the head overlays and prepares the audio source.
		/// </summary>
		private IEnumerator InitCharacter()
		{
            // Made current on the dress controller so that the dress requests below and later ones
            // target this character.
            characterController = dressController.CreateNewCharaterTrans("Stooge_0", DressPersonType.tallenor, 0);
            GameMorphController pMorphController = characterController.GetComponent<GameMorphController>();
            // Ensures a morph controller exists before the morph values are dispatched below.
            if (pMorphController == null)
            {
                pMorphController = characterController.gameObject.AddComponent<GameMorphController>();
            }
            dressController.mCurCharacterController = characterController;
			mCharacterTrans = characterController.transform;
			//这里因为不想什么都没穿，就简单穿身体和头，最好是有个初始衣服的概念。
			characterController.RequestNewClothByDesign("head_001", false);
			characterController.RequestNewClothByDesign("body_001", false);
            characterController.RequestNewClothByDesign("eyelash_002", false);
            characterController.RequestNewClothByDesign("eyeshadow_001_1", false);
            characterController.RequestNewClothByDesign("hospitalgown_001_1", false);
			// Uses the hair read from the shared character if one was found, otherwise a default
			// hair.
			if (hairId != string.Empty) {
				characterController.RequestNewClothByDesign (hairId,false);
			} else {
				characterController.RequestNewClothByDesign("hair_002_1", false);
			}
						
			string eyecolorID = string.Empty;
			string eyebrowID = string.Empty;
			// Scans the current role's saved dress record; if several ids contain the same
			// keyword, the last match wins.
			string[] pTargetItemIds = gameData.GetCharacterDressRecord (gameData.curRole).ToArray ();
			foreach (string pId in pTargetItemIds) {
				if (pId.Contains ("eyecolor")) {
					eyecolorID = pId;
                }
				if (pId.Contains ("eyebrow")) {
					eyebrowID = pId;
				}
			}
			if (eyecolorID != string.Empty) {
				characterController.RequestNewClothByDesign(eyecolorID, false);
            } else {
                characterController.RequestNewClothByDesign("eyecolor_001_1", false);
            }
			if (eyebrowID != string.Empty) {
				characterController.RequestNewClothByDesign(eyebrowID, false);
            } else {
                characterController.RequestNewClothByDesign("eyebrow_001_1", false);
            }
			mCharacterTrans.localPosition = Vector3.zero;
			charaterAnimator = mCharacterTrans.GetComponent<Animator>();
			// The clinic controller supplies the states and bool parameters that every coroutine
			// in this class polls and sets.
			charaterAnimator.runtimeAnimatorController = targetAnimatorController;

            // Morphs and materials need the built meshes, so this polls each frame until all
            // requested clothes report ready.
            while(!characterController.IsAllClothReady)
            {
				yield return new WaitForEndOfFrame();
			}

			gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);
			yield return new WaitForEndOfFrame();
			//修改材质
			if(faceMaterial != null && headMaterial != null)
			{
				TallenorAssetData HeadAssetData = characterController.GetDressupStatusRef(AssetCategoryType.Basic_Head);
				// Copies the first head renderer's materials and appends the face and head
				// overlays. For example, 3 existing materials give an array of 5, with the face
				// overlay at index 3 and the head overlay at index 4.
				Material[] headMaterials = new Material[HeadAssetData.targetSMRs[0].materials.Length+2];
				for(int i=0;i<HeadAssetData.targetSMRs[0].materials.Length;i++){
					headMaterials[i] = HeadAssetData.targetSMRs[0].materials[i];
				}
				headMaterials[headMaterials.Length-1] = headMaterial;
				headMaterials[headMaterials.Length-2] = faceMaterial;

				// Alpha is reset to 1 because these material assets keep the alpha left by an
				// earlier fade.
				headMaterial.SetColor("_Color",new Color(1f,1f,1f,1f));
				faceMaterial.SetColor("_Color",new Color(1f,1f,1f,1f));
				HeadAssetData.targetSMRs[0].sharedMaterials =headMaterials;
			}

			//防止crew角色的特殊情况
			characterController.GetComponent<GameAnimtorController> ().isCrew = false;

			//动作音效
			audioSource = GetComponent<AudioSource> () == null ? gameObject.AddComponent<AudioSource> () : GetComponent<AudioSource> ();
			// Sounds start only when PlayAnimAudio calls Play, and spread 0 keeps the stereo
			// spread at its narrowest.
			audioSource.playOnAwake = false;
			audioSource.spread = 0;
		}   

        /// <summary>
        /// Starts the background music, subscribes to the tool signals, fills the lookup tables,
        /// hides the shared character and starts the idle cycle.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

			mClinicPlayAniSignal.AddListener (PlayAni);
			mPlayStandLoopSignal.AddListener (PlayStandLoop);
			mStopPlayStandLoopSignal.AddListener (StopPlayStandLoop);
			mPlaySparyAnimSingal.AddListener (StartPlaySprayAnima);

			InitData ();
            StartCoroutine(StartFlurryEvent());

			// The shared character is hidden while the clinic runs; its current active state is
			// saved so OnUnRegister can restore it.
			if (dressController.mCharacterTrans != null) {
				TallenorAssetData assData = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.HairSalon_Hair);
				// Keeps the previous hairId when the shared character has no hair entry or no
				// asset id.
				hairId = assData?.targetAssetId ?? hairId;
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive (false);
			}
			// Started by name so that StopCoroutine("PlayIdleAnima") elsewhere can stop it.
			StartCoroutine ("PlayIdleAnima");

            //气泡动画
            gameData.OpenBubbleAni.AddListener(ChangeBubbleText);
        }

        /// <summary>
        /// Waits for the scene transition, then records the scene entry and starts the duration
        /// event with the current lock state; a locked scene also starts the unlock watcher.
        /// </summary>
        private IEnumerator StartFlurryEvent()
        {
            while (!gameMainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
            pluginManager.StartSceneEntryFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
            if (StoreData.Instance.IsCurSceneLock)
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Polls each frame until the scene unlocks; if another scene is current by then, it ends
        /// without changing the duration event.
        /// </summary>
        private IEnumerator waitSceneUnlock()
        {
            while (StoreData.Instance.IsCurSceneLock)
            {
                yield return new WaitForEndOfFrame();
            }
            if (GameData.Instance.CurSceneID != mCurSceneId)
            {
                yield break;
            }
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// Ends the duration event with the current lock state, stopping the unlock watcher first
        /// if the scene is still locked.
        /// </summary>
        protected override void OnUnRegister()
        {
            if (StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }

			//气泡动画
			gameData.OpenBubbleAni.RemoveListener(ChangeBubbleText);

			mClinicPlayAniSignal.RemoveListener (PlayAni);
			// Clears the clinic progress so that the next visit starts from zero.
			gameData.InitClinicData ();
			gameData.SetSceneValue (GameSceneID.Clinic, 0);
            mPlayStandLoopSignal.RemoveListener(PlayStandLoop);
            mStopPlayStandLoopSignal.RemoveListener(StopPlayStandLoop);
			mPlaySparyAnimSingal.RemoveListener (StartPlaySprayAnima);
			makeupController.Clean ();

			if(charaterAnimator != null)
			{
				charaterAnimator.runtimeAnimatorController = null;
			}
			targetAnimatorController = null;

			// Makes the shared character current again before the clinic character is removed.
			dressController.mCurCharacterController = dressController.mCharacterController;
			dressController.RemoveCharacterController (characterController.selfCharacterName);

			if (dressController.mCharacterTrans != null) {
				dressController.mCharacterTrans.gameObject.SetActive (characterActiveStatus);
			}

			base.OnUnRegister();
                     
		}

		/// <summary>
		/// 播放动作音效.
		/// </summary>
		private void PlayAnimAudio()
		{
			// Called every frame. It plays the sound mapped to the current layer-0 clip only while
			// the state's normalized time is at most 0.001, that is, right as a state begins, so a
			// sound is not restarted mid-clip. A muted Main layer stops any playing sound instead.
			if (audioSource == null)
				return;
			if(soundManager.IsLayerMuted(SoundLayer.Main) && audioSource.isPlaying)
            {
                audioSource.Stop();
                return;
            }
			AnimatorClipInfo[] clipInfos = charaterAnimator.GetCurrentAnimatorClipInfo (0);
			if (clipInfos.Length == 0)
				return;
			AnimatorStateInfo currStateInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
			// Once a state has run past its start, nothing changes and any sound already playing
			// continues.
			if (currStateInfo.normalizedTime > 0.001f)
			{
				return;
			}
			mCurAnimName = clipInfos[0].clip.name;
			string audioName = GetCharacterAnimAudio (mCurAnimName);
			if (string.IsNullOrEmpty (audioName))
			{
				audioSource.Stop ();
				return;
			}
			// Loads the clip from Resources each time; a missing resource stops playback instead
			// of failing.
			AudioClip audioClip = Resources.Load ("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;
			if (audioClip == null)
			{
				audioSource.Stop ();
				return;
			}
			audioSource.clip = audioClip;
			audioSource.Play ();
		}

		/// <summary>
		/// Update is the only caller of PlayAnimAudio.
		/// </summary>
		private void Update()
		{
			PlayAnimAudio ();
		}

		/// <summary>
		/// Returns an empty string when no sound is mapped, which PlayAnimAudio treats as "stop".
		/// </summary>
		public string GetCharacterAnimAudio (string pTargetAnimName)
		{
			return (dicCharacterAnimAudio.ContainsKey (pTargetAnimName) ? dicCharacterAnimAudio [pTargetAnimName] : string.Empty);
		}

		//初始化动画
		void InitData()
		{
			//已经完成部位的次数
			itemCompleteCount = 0;
			// Add throws on duplicate keys, so InitData can run only once per instance; OnRegister
			// is its only caller.
			GameGenerateItemCount.Add(GameClinicItemId.Corron,5);
			GameGenerateItemCount.Add(GameClinicItemId.IceBag,5);
			GameGenerateItemCount.Add(GameClinicItemId.Injector,5);
			GameGenerateItemCount.Add(GameClinicItemId.Pill,5);
			GameGenerateItemCount.Add(GameClinicItemId.Spray,5);
			GameGenerateItemCount.Add(GameClinicItemId.Stethoscope,5);
			GameGenerateItemCount.Add(GameClinicItemId.Termomete,5);
			GameGenerateItemCount.Add(GameClinicItemId.Perspective,5);		
			
			GameGenerateItemValue.Add(GameClinicItemId.Corron,13);
			GameGenerateItemValue.Add(GameClinicItemId.IceBag,13);
			GameGenerateItemValue.Add(GameClinicItemId.Injector,13);
			GameGenerateItemValue.Add(GameClinicItemId.Pill,13);
			GameGenerateItemValue.Add(GameClinicItemId.Spray,13);
			GameGenerateItemValue.Add(GameClinicItemId.Stethoscope,13);
			GameGenerateItemValue.Add(GameClinicItemId.Termomete,13);
			GameGenerateItemValue.Add(GameClinicItemId.Perspective,13);	
			//播放的动画名称序列表
			mCharacterClinicAniNames = new Dictionary<GameClinicItemId, string>();
			// Corron reuses the Spray state.
			mCharacterClinicAniNames.Add (GameClinicItemId.Corron,"Base Layer.Spray");
			mCharacterClinicAniNames.Add (GameClinicItemId.IceBag,"Base Layer.IceBag");
			mCharacterClinicAniNames.Add (GameClinicItemId.Injector,"Base Layer.Injection");
			mCharacterClinicAniNames.Add (GameClinicItemId.Pill,"Base Layer.Pill");
			mCharacterClinicAniNames.Add (GameClinicItemId.Spray,"Base Layer.Spray");
			mCharacterClinicAniNames.Add (GameClinicItemId.Stethoscope,"Base Layer.Stethoscope");
			mCharacterClinicAniNames.Add (GameClinicItemId.Termomete,"Base Layer.Thermometer");
			mCharacterClinicAniNames.Add (GameClinicItemId.Perspective,"Base Layer.Smile");
			//播放的动画状态序列表
			mCharacterClinicStateNames = new Dictionary<GameClinicItemId, string>();
			mCharacterClinicStateNames.Add (GameClinicItemId.Corron,"IsSpray");
			mCharacterClinicStateNames.Add (GameClinicItemId.IceBag,"IsIceBag");
			mCharacterClinicStateNames.Add (GameClinicItemId.Injector,"IsInjection");
			mCharacterClinicStateNames.Add (GameClinicItemId.Pill,"IsEatPill");
			mCharacterClinicStateNames.Add (GameClinicItemId.Spray,"IsSpray");
			mCharacterClinicStateNames.Add (GameClinicItemId.Stethoscope,"IsStethoscope");
			mCharacterClinicStateNames.Add (GameClinicItemId.Termomete,"IsThermometer");
			mCharacterClinicStateNames.Add (GameClinicItemId.Perspective,"IsSmile");
			//已经完成的状态列表

			ItemCompleteState.Add (GameClinicItemId.Corron,false);
			ItemCompleteState.Add (GameClinicItemId.IceBag,false);
			ItemCompleteState.Add (GameClinicItemId.Injector,false);
			ItemCompleteState.Add (GameClinicItemId.Pill,false);
			ItemCompleteState.Add (GameClinicItemId.Spray,false);
			ItemCompleteState.Add (GameClinicItemId.Stethoscope,false);
			ItemCompleteState.Add (GameClinicItemId.Termomete,false);
			ItemCompleteState.Add (GameClinicItemId.Perspective,false);

			//动作音效
			dicCharacterAnimAudio = new Dictionary<string, string>();
		}

		/// <summary>
		/// Set by PlayStandLoop to suppress the random idle animation; cleared by
		/// StopPlayStandLoop.
		/// </summary>
		bool isPlaingIdle;//是否是在播放站立动画
		/// <summary>
		/// 播放动画
		/// </summary>
		/// <param name="itemid">Itemid.</param>
		public void PlayAni(GameClinicItemId itemid)
		{
			// Accepted calls count the use, block dragging and restart PlayCharaterAni by name.
			if(isPlaying)
				return;
			itemCompleteCount++;
			isPlaying = true;
			mIsCanDragSignal.Dispatch (false);//播放动画的同时，不可拖动
			StopCoroutine ("PlayCharaterAni");//停止当前工具动画的播放
			// Cleared before the new tool animation starts.
			charaterAnimator.SetBool ("IsPlayAin",false);
			StartCoroutine("PlayCharaterAni", itemid);
		}

		/// <summary>
		/// 播放角色该工具动画
		/// </summary>
		/// <param name="itemid">Itemid.</param>
		private IEnumerator PlayCharaterAni(GameClinicItemId itemid)
		{
			// Perspective, Spray and Corron are completed at once, so their star and drag signals
			// fire before the reaction plays; only a smile or the win follows.
			if (itemid == GameClinicItemId.Perspective|| itemid == GameClinicItemId.Spray|| itemid == GameClinicItemId.Corron)
			{
				PlayAniFinish (itemid);
				StopCoroutine ("PlayIdleAnima");//停止站立动画的播放
				// Example: the eighth accepted use makes itemCompleteCount 8, equal to the Count
				// of GameGenerateItemValue, so Win plays instead of Smile.
				if (itemCompleteCount == GameGenerateItemValue.Count) {
					//播放胜利动画
					charaterAnimator.Play("Win",0,0);
					charaterAnimator.SetBool ("IsWin", true);
					while (!animatorInfo.IsName("Win"))
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
						yield return new WaitForEndOfFrame ();
					}
					TowelAnim.Play ("prop_maojin_shengli");
					charaterAnimator.SetBool ("IsWin", false);
					// Waits out the Win clip; unlike the other branch, this one still restarts the
					// idle cycle afterwards.
					yield return new WaitForSeconds (animatorInfo.length);
				} else {
					//播放微笑动画
					charaterAnimator.SetBool ("IsPlayAin",false);
					charaterAnimator.SetBool ("IsSmile",true);
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
					//保证动画进入状态机
					while (!animatorInfo.IsName("Base Layer.Smile"))
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
						yield return new WaitForEndOfFrame ();
					}
					charaterAnimator.SetBool ("IsSmile",false);
					yield return new WaitForSeconds (animatorInfo.length);
					charaterAnimator.SetBool ("IsPlayAin",true);
				}
				StartCoroutine("PlayIdleAnima");
			}
			else
			{
				// Other tools start their prop animations before the character animation. Injector
				// has none, and Stethoscope waits 1 second first.
				switch (itemid)
                {
                    case GameClinicItemId.Injector:
						break;
					case GameClinicItemId.Stethoscope:
					//出去需要延迟一下，这是动画时间来决定的，不要调。
					yield return new WaitForSeconds(1.0f);
						break;
					case GameClinicItemId.Pill:
						CupAnim.Play();
						PillAnim.Play();
					TowelAnim.Play ("prop_maojin_chiyao");
						break;
					case GameClinicItemId.IceBag:
						IceBagAnim.Play();
					// The ice bag fades the head overlay; the injector's face overlay fade starts
					// in PlayAniFinish.
					StartCoroutine ("MaterialColorFade",headMaterial);
						break;
				}

				//停止站立动画的播放
				StopCoroutine ("PlayIdleAnima");

				// Sets the item's bool and waits until its state is entered. It then clears the
				// bools so the state is not retriggered, and waits until the state is left before
				// completing the item.
				string stateName = mCharacterClinicStateNames[itemid];
				string animatorInfoName = mCharacterClinicAniNames [itemid];
				charaterAnimator.SetBool ("IsPlayAin",true);
				charaterAnimator.SetBool (stateName,true);
				animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
				//保证动画进入状态机
					while (!animatorInfo.IsName(animatorInfoName))
				{
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
					yield return new WaitForEndOfFrame ();
				}
				charaterAnimator.SetBool (stateName,false);
				charaterAnimator.SetBool ("IsPlayAin",false);
				//切换回正常动画
				while (animatorInfo.IsName(animatorInfoName))
				{
					animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
					yield return new WaitForEndOfFrame ();
				}
				//延迟一帧
				yield return new WaitForEndOfFrame();
				PlayAniFinish (itemid);
					// Same win check as above, but Win is reached through the IsWin transition
					// instead of a forced Play.
					if (itemCompleteCount == GameGenerateItemValue.Count)
				{
					charaterAnimator.SetBool ("IsWin", true);
					//保证动画进入状态机
					while (!animatorInfo.IsName("Win"))
					{
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
						yield return new WaitForEndOfFrame ();
					}
					TowelAnim.Play ("prop_maojin_shengli");
					charaterAnimator.SetBool ("IsWin",false);
					yield return new WaitForSeconds (animatorInfo.length);
				}else{
					yield return new WaitForSeconds (animatorInfo.length);
					// Restores IsPlayAin, which was cleared when the tool state was entered.
					if (charaterAnimator.GetBool ("IsPlayAin") != true) {
						charaterAnimator.SetBool ("IsPlayAin", true);
					}
				}
				//播放站立动画
				if (itemCompleteCount != GameGenerateItemValue.Count) {
					StartCoroutine ("PlayIdleAnima");
				}
			}
		}



		/// <summary>
		/// Marks the item done, then checks both groups of four items. While fewer than 8 uses have
		/// been counted, a finished group sends its signal: Down for Corron, IceBag, Spray and
		/// Perspective, Up for Injector, Termomete, Pill and Stethoscope. For example, once the
		/// first group is done after 4 uses, Down is sent, and it is sent again on each later
		/// finish until the eighth use.
		/// </summary>
		void PlayAniFinish(GameClinicItemId itemid)
		{
			ItemCompleteState [itemid] = true;
			if (itemCompleteCount < ItemCompleteState.Count
			    && ItemCompleteState [GameClinicItemId.Corron]
			    && ItemCompleteState [GameClinicItemId.IceBag]
			    && ItemCompleteState [GameClinicItemId.Spray]
			    && ItemCompleteState [GameClinicItemId.Perspective]) {
				mClinicItemUpDownStateSignal.Dispatch (MoveType.Down);
			}

			if (itemCompleteCount < ItemCompleteState.Count
			    && ItemCompleteState [GameClinicItemId.Injector]
			    && ItemCompleteState [GameClinicItemId.Termomete]
			    && ItemCompleteState [GameClinicItemId.Pill]
			    && ItemCompleteState [GameClinicItemId.Stethoscope]) {
				mClinicItemUpDownStateSignal.Dispatch (MoveType.Up);
			}
			isPlaying = false;
			mIsCanDragSignal.Dispatch (true);//动画播放完毕，允许拖动
			// Dispatches 5 and 13 for every item, as set in InitData.
			mGenerateStarSingal.Dispatch(GameGenerateItemCount[itemid],GameGenerateItemValue[itemid]);
			//注射物恢复
			if (itemid == GameClinicItemId.Injector) {
				StartCoroutine ("MaterialColorFade", faceMaterial);
			}
		}

		/// <summary>
		/// Alpha lost per second, so a fade from 1 to 0 takes about 2 seconds.
		/// </summary>
		float fadeSpeed = 0.5f;
		IEnumerator MaterialColorFade(Material mat)
		{
			// Only a material whose name contains "head" waits 1.5 seconds, shows the ice
			// particles and then destroys them once its fade ends.
			if (mat.name.ToLower ().Contains ("head")) {
				yield return new WaitForSeconds (1.5f);
				IceBagPar.gameObject.SetActive (true);
			}
			// Lowers the alpha by the frame time each frame and stops once it reaches 0 or less.
			while (mat.GetColor ("_Color").a > 0)
			{
				mat.SetColor("_Color",new Color(1f,1f,1f,mat.GetColor("_Color").a-Time.deltaTime* fadeSpeed));
				yield return new WaitForEndOfFrame();
			}
			if (mat.name.ToLower ().Contains ("head")) {
				if (IceBagPar != null) {
					Destroy (IceBagPar.gameObject);
				}
			}
		}


		/// <summary>
		/// 开始站立动画的播放
		/// </summary>
		void PlayStandLoop()
		{
			// Stops the random idle cycle and clears the look bool so the stand loop can hold.
			isPlaingIdle = true;
			StopCoroutine ("PlayIdleAnima");
			charaterAnimator.SetBool ("IsPlayAin",true);
			charaterAnimator.SetBool (idleStateName,false);
		}

		/// <summary>
		/// 停止站立动画的播放
		/// </summary>
		void StopPlayStandLoop()
		{
			isPlaingIdle = false;
			// Restarts the idle cycle, which begins with a new random wait.
			StartCoroutine ("PlayIdleAnima");
		}

		/// <summary>
		/// 播放喷药动画
		/// </summary>
		void StartPlaySprayAnima()
		{
			// The bool is cleared now and set again one frame later by PlaySprayAnima, so the
			// Animator sees a change and a repeated request retriggers the state.
			charaterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],false);
			StopCoroutine ("PlaySprayAnima");
			StartCoroutine ("PlaySprayAnima");
		}

		/// <summary>
		/// Waits for the Spray state, lets its clip length pass, then clears the bool.
		/// </summary>
		private IEnumerator PlaySprayAnima()
		{
			yield return new WaitForEndOfFrame ();
			charaterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],true);
			animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
			//保证动画进入状态机
			while (!animatorInfo.IsName(mCharacterClinicAniNames[GameClinicItemId.Spray]))
			{
				animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForSeconds (animatorInfo.length);
			charaterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],false);
		}

		string idleStateName = "IsLook";
		string idleAnimName = "Base Layer.Stand_Look";
		private IEnumerator PlayIdleAnima()
		{
			// The integer Range excludes its maximum, so the wait is 2 to 5 whole seconds.
			int random = UnityEngine.Random.Range (2, 6);
			yield return new WaitForSeconds(random);
			// Exits without rescheduling if the stand loop started during the wait.
			if (isPlaingIdle == true) {
				yield break;
			}
			charaterAnimator.SetBool ("IsPlayAin",false);
			charaterAnimator.SetBool (idleStateName,true);
			//毛巾动画
			TowelAnim.Play("prop_maojin_daiji02");
			animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
					//保证动画进入状态机
					while (!animatorInfo.IsName(idleAnimName) && isPlaingIdle == false) {
						animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo (0);
						yield return new WaitForEndOfFrame ();
			}
			charaterAnimator.SetBool(idleStateName,false);
			// When interrupted, it stops the towel animation and ends without rescheduling.
			if (isPlaingIdle == true) {
				TowelAnim.Stop();
				yield break;
			}
			yield return new WaitForSeconds(animatorInfo.length);
			charaterAnimator.SetBool ("IsPlayAin",true);
			// Reschedules itself by name, so the idle cycle repeats until it is stopped or
			// suppressed.
			StartCoroutine("PlayIdleAnima");
		}

        /// <summary>
        /// Records an app-close event whenever focus is lost, as OnApplicationQuit does on quit.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
            }
        }

        private void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
        }

		/// <summary>
		/// Once the current star count reaches the maximum, the next button leads to Show with
		/// sceneIcon[0]; otherwise it leads to Spa with sceneIcon[1]. This needs at least two
		/// sprites.
		/// </summary>
		private void ChangeBubbleText(){
			if (gameRecordStateModel.currentStar >= gameRecordStateModel.maxStar) {
				nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneID.Show;
				nextButtonText.text = GameLocalization.Get ("txt_traning_to_show");
				Icon.sprite = sceneIcon [0];
			} else {
				nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneID.Spa;
				nextButtonText.text = GameLocalization.Get ("txt_clinic_message");
				Icon.sprite = sceneIcon [1];
			}
			Icon.SetNativeSize();
		}

        /// <summary>
        /// Inspector references used only by ChangeBubbleText.
        /// </summary>
        public GameObject nextButton;
		public Image Icon;
        public Sprite[] sceneIcon;
        public Text nextButtonText;
	}
}
