/*
 * Makes a hair-dye swatch draggable onto the main character. While an unlocked swatch is dragged
 * over a collider on the hair, each drag event nudges the hair material's _Discolor toward the
 * swatch colour and fills a progress bar. Lock state comes from a purchase or an earlier rewarded
 * video, and locked swatches route clicks and drag starts to a video or the mini store. When the
 * colour is reached or the drag ends, the colour is saved to the record model, the first comb use
 * triggers the pay animation, and the swatch snaps back.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale.Publishing;
using UnityEngine.UI;
using System.Collections;

namespace TabTale.Zenmenia
{
	public class GameSalonDyeItemView : GameView, IPointerClickHandler, IBeginDragHandler,IDragHandler,IEndDragHandler 
	{
		/// <summary>
		/// Scale of the swatch while idle; targetScale is used while it is dragged.
		/// </summary>
		public float initScale = 1f;
		public float targetScale = 1.2f;

		[Inject]
		public PayItemAnimationSignal mPayItemAnimationSignal {get;set;}

		[Inject]
		public GamePlayerDressController dressController {get;set;}

		[Inject]
		public PlayIdleAniSignal mPlayIdleAniSignal {get;set;}

		[Inject]
		public SoundManager soundManager {get;set;}

		[Inject]
		public GameData gameData{ get; set;}

		[Inject]
		public InventoryStateModel inventoryStateModel{ get; set;}

		[Inject]
		public IRewardedAds rewardedAds{ get; set;}

		[Inject]
		public GamePluginManager pluginManager { get; set; }

		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal {get;set;}

		[Inject]
		public RewardedAdResultSignal rewardAdResultSignal{ get; set;} 

		[Inject]
		public RequestRewardedAdsSignal requestRvSignal{ get; set;}

		[Inject]
        public ChangeNextItemSignal mChangeNextItemSignal { get; set; }

		[Inject]
		public ChangeMaterialColorSignal mChangeMaterialColorSignal { get; set; }

		[Inject]
		public ChangeButtonSelectSignal mChangeButtonSelectSignal { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public StoreUpdatePriceSignal m_RequestUpdatePriceSignal { get; set; }

        private GameCharacterController characterController;
        /// <summary>
        /// Resting local position captured at registration; the swatch returns here after each
        /// drag.
        /// </summary>
        Vector3 initPosition;
		Camera UICamera;
		public GameObject mCollider;
		/// <summary>
		/// Alternative drop target, used instead of mCollider when SetColliderBox finds the
		/// matching item already worn by the character.
		/// </summary>
		public GameObject CompleteCollier;
		private bool isCanDrag = true;
		public AssetColorType hairColor;
        /// <summary>
        /// Defaults to true, so the lock check is skipped unless the inspector clears it.
        /// </summary>
        public bool isNeverLock = true;
        private bool mIsUnlocked = false;
		private bool mIsRvReady = false;
		public GameObject getFreeEffect;
		public GameObject mLockedObj;
		public GameObject mGetFreeObj;
		public GameProductID targetProductId = GameProductID.AllItems;

		public GameObject progressBarImg;

		/// <summary>
		/// Its text is parsed as an integer. A value of 0 makes the swatch return to rest as soon
		/// as the colour is reached; any other value leaves it under the pointer.
		/// </summary>
		public Text CombIsCompleteValue;

		/// <summary>
		/// Parsed as an integer flag. It is set to "1" on the first comb use and reset to "0" in
		/// OnEnable, and while it is non-zero every input handler returns early.
		/// </summary>
		public Text IsChangeValue;

		private Color currentColor = Color.white;

		private Color pTargetColor = new Color (0, 0, 0, 0);

		public Color initColor;

		/// <summary>
		/// Colour change per second in each channel, applied in ChangeColor.
		/// </summary>
		private float speed=0.5f;

		private Material currentMaterial;

		private bool isCanPlayPar = true;

		/// <summary>
		/// index names the channel that drives the progress bar (1 r, 2 g, 3 b). maxValue is that
		/// channel's distance to the target at the first step of a drag, and initValue is its value
		/// at that step. A maxValue of 0 means the distance is not yet measured.
		/// </summary>
		private int index;

		private float maxValue;

		private float initValue;

		/// <summary>
		/// Resets per-show state and re-checks the lock. The refresh and price-update signals are
		/// subscribed only while enabled, matching OnDisable.
		/// </summary>
		void OnEnable()
		{
			isCanDrag = true;
			mCollider.SetActive(true);
			CompleteCollier.SetActive(false);
			mLockedObj.SetActive (false);
			mGetFreeObj.SetActive (false);
			progressBarImg.SetActive (false);
			InitLoackStatus ();
			refreshRvSignal.AddListener (InitLoackStatus);
			m_RequestUpdatePriceSignal.AddListener (InitLoackStatus);
			IsChangeValue.text="0";
			isCanPlayPar=true;
			maxValue=0;
		}

		private void OnDisable()
		{
			refreshRvSignal.RemoveListener (InitLoackStatus);
			m_RequestUpdatePriceSignal.RemoveListener (InitLoackStatus);
			mCollider.SetActive(false);
			CompleteCollier.SetActive(false);
		}

		protected override void OnRegister ()
		{
			base.OnRegister ();
			// Needs the character and the camera named here to exist when the view registers;
			// drags use this camera to map screen points to world positions.
			characterController=dressController.GetCharacterControllerByName ("MainCharacter");
			initPosition=transform.localPosition;
			UICamera=GameObject.Find ("Camera_UI").GetComponent<Camera> ();
		}

		protected override void OnUnRegister ()
		{
			UICamera=null;
			base.OnUnRegister ();
		}

		/// <summary>
		/// The swatch is unlocked when it is never-locked, when a video was watched for this colour
		/// (keyed by the AssetColorType name), or when targetProductId is purchased. A locked
		/// swatch shows the video badge if ads are allowed and a video is loaded, otherwise the
		/// lock icon.
		/// </summary>
		private void InitLoackStatus()
		{
            if (isNeverLock)
            {
                mIsUnlocked = true;
                return;
            }
            else
            {
                if (gameData.GetExistRvButtonData(hairColor.ToString()) || StoreData.Instance.IsPurchased(targetProductId))
                {
                    mIsUnlocked = true;
                }
                else
                {
                    mIsUnlocked = false;
                }
            }
			if (!mIsUnlocked) 
			{
				mIsRvReady = recordStateModel.CanShowAds;
				if (mIsRvReady) 
				{
                    mIsRvReady = pluginManager.RvIsReady;
				}
				if (mIsRvReady) 
				{
					pluginManager.ButtonHairSalonRvAvailableRecord("HairDye_" + hairColor);
				}
				mLockedObj.SetActive (!mIsRvReady);
				mGetFreeObj.SetActive (mIsRvReady);
			} 
			else 
			{
				mLockedObj.SetActive (false);
				mGetFreeObj.SetActive (false);
			}
		}

		/// <summary>
		/// Ignored while the IsChangeValue flag is set, and does nothing for unlocked swatches. A
		/// locked swatch with a video ready opens the confirm popup. Debug mode applies the result
		/// directly; otherwise the swatch listens for the result and then requests the video.
		/// Without a video, the mini store opens.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (int.Parse (IsChangeValue.text) != 0)
				return;
			if (!mIsUnlocked) {
				if (mIsRvReady) {
                    StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                    {
                        if (isDebugMode)
                        {
                            pluginManager.ButtonHairSalonRvClickedRecord("HairDye_" + hairColor);
                            RewardResultEvent(success, new GameElementData(GameElementType.State, hairColor.ToString(), 0));
                        }
                        else
                        {
                            pluginManager.ButtonHairSalonRvClickedRecord("HairDye_" + hairColor);
                            rewardAdResultSignal.AddListener(RewardResultEvent);
                            requestRvSignal.Dispatch(new GameElementData(GameElementType.State, hairColor.ToString(), 0));
                        }
                    }));
				}
				else 
				{
					GameMainController.Instance.ShowPopup ("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
				}

			}
		}

		/// <summary>
		/// Starting a drag on a locked swatch requests the video at once, without the confirm popup
		/// used on click, or opens the mini store. For an unlocked swatch it picks the collider and
		/// stores the hair's current colour as initColor, so OnEndDrag can tell whether anything
		/// changed. It then pauses the idle animation and enlarges and tilts the swatch.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!mIsUnlocked) 
			{
				if (mIsRvReady) 
				{
					pluginManager.ButtonHairSalonRvClickedRecord ("HairDye_" + hairColor);
					rewardAdResultSignal.AddListener (RewardResultEvent);
					requestRvSignal.Dispatch (new GameElementData (GameElementType.State, hairColor.ToString(), 0));
				} 
				else 
				{
					GameMainController.Instance.ShowPopup ("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
				}
				return;
			}
			if (int.Parse (IsChangeValue.text) != 0)
				return;
			if(isCanDrag)
			{
				SetColliderBox ();
				var target=characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
				initColor=target.targetMats[0].GetColor("_Discolor");
				currentColor=initColor;
				mPlayIdleAniSignal.Dispatch(false);
				transform.localScale=new Vector3(targetScale,targetScale,transform.localScale.z);
				transform.localEulerAngles=new Vector3(0,0,30);
			}
		}

		/// <summary>
		/// If any direct child of MainCharacter has a name containing the given item name,
		/// CompleteCollier becomes the drop target; otherwise mCollider does. Nothing changes when
		/// the character is missing.
		/// </summary>
		void SetColliderBox()
		{
			if(GameObject.Find("MainCharacter")==null)
				return;
			bool isHairChange=false;
			foreach (Transform trans in GameObject.Find("MainCharacter").transform) {
				if(trans.name.Contains("hairsalon_hair_item_002"))
				{
					isHairChange=true;
					break;
				}
			}
			if(isHairChange)
			{
				mCollider.SetActive(false);
				CompleteCollier.SetActive(true);
			}
			else
			{
				mCollider.SetActive(true);
				CompleteCollier.SetActive(false);
			}
		}

		/// <summary>
		/// Follows the pointer and casts a line along z from -50 to 50 through the swatch position.
		/// Only a hit on a target collider starts the loop sound and advances the colour by one
		/// step.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if (!mIsUnlocked)
				return;
			if (int.Parse (IsChangeValue.text) != 0)
				return;
			if(isCanDrag)
			{
				transform.position = UICamera.ScreenToWorldPoint(eventData.position);
				if(transform.localScale.x!=targetScale)
				{
					transform.localScale=new Vector3(targetScale,targetScale,transform.localScale.z);
					transform.localEulerAngles=new Vector3(0,0,30);
				}
				RaycastHit hit;
				Vector3 up=new Vector3(transform.position.x,transform.position.y,-50);
				Vector3 down=new Vector3(transform.position.x,transform.position.y,50);
				Debug.DrawLine(up,down,Color.red);  //这行代码只是为了在scene视图中可以看到射线的方向
				if(Physics.Linecast(up,down,out hit))               //这里用了Unity的内置方法来检测该射线
				{
					if((hit.transform!=null&&hit.transform.gameObject==mCollider)
						||(hit.transform.gameObject==CompleteCollier))
					{
						if(GetComponent<AudioSource>()!=null)
						if(!GetComponent<AudioSource>().isPlaying)
							PlaySoundEffect(true);
						MoveToTargetColor();
					}
				}
			}
		}

		/// <summary>
		/// Runs once per drag event over the hair, so the colour advances in per-event steps.
		/// Example with current (0.2, 0.5, 0.9), target (0.8, 0.5, 0.1) and a step of 0.01: after
		/// the step r is 0.21 (distance 0.59), g is 0.5 (distance 0) and b is 0.89 (distance 0.79).
		/// The &lt;= comparisons pick the largest distance, with later channels winning ties. That
		/// gives index 3, initValue 0.89 and maxValue 0.79, and the bar fills as |b - 0.89| / 0.79.
		/// </summary>
		void MoveToTargetColor()
		{
             
			progressBarImg.SetActive(true);
            pTargetColor = dressController.GetTargetColorByColorType(hairColor);
			var target=characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
			currentMaterial = target.targetMats[0];
			currentColor=currentMaterial.GetColor("_Discolor");

			// Already at the target, so nothing changes and the bar keeps its fill.
			if (currentColor == pTargetColor)
				return;
			
			// The three-argument constructor gives the new colour an alpha of 1.
			currentColor = new Color (ChangeColor(currentColor.r,pTargetColor.r), ChangeColor(currentColor.g,pTargetColor.g), ChangeColor(currentColor.b,pTargetColor.b));

			if(maxValue==0)
			{
				maxValue=Mathf.Abs(currentColor.r-pTargetColor.r);
				initValue=currentColor.r;
				index=1;
				if(maxValue<=Mathf.Abs(currentColor.g-pTargetColor.g))
				{
					maxValue=Mathf.Abs(currentColor.g-pTargetColor.g);
					initValue=currentColor.g;
					index=2;
				}
				if(maxValue<=Mathf.Abs(currentColor.b-pTargetColor.b))
				{
					maxValue=Mathf.Abs(currentColor.b-pTargetColor.b);
					initValue=currentColor.b;
					index=3;
				}
			}

			if(index==1)
			{
				progressBarImg.GetComponent<Image>().fillAmount=Mathf.Abs(currentColor.r-initValue)/maxValue;
			}
			if(index==2)
			{
				progressBarImg.GetComponent<Image>().fillAmount=Mathf.Abs(currentColor.g-initValue)/maxValue;
			}
			if(index==3)
			{
				progressBarImg.GetComponent<Image>().fillAmount=Mathf.Abs(currentColor.b-initValue)/maxValue;
			}

			// Every hair material gets the colour, though only the first was read.
			foreach (var child in target.targetMats) {
				child.SetColor("_Discolor",currentColor);
			}

			// On reaching the target it saves the colour as comma-separated r,g,b,a and hides the
			// bar. It fires the pay animation (true only on the first comb use, which is then
			// recorded) and the material-changed signal, and stops the sound. Setting isCanPlayPar
			// to false stops OnEndDrag from saving again.
			if (currentColor == pTargetColor) 
			{
				isCanPlayPar = false;
				// With a completion value of 0, the first comb use also sets the IsChangeValue
				// flag, which blocks input, and the swatch snaps back at once.
				if(int.Parse(CombIsCompleteValue.text)==0)
				{
					recordStateModel.GirlHairColor=currentColor.r+","+currentColor.g+","+currentColor.b+","+currentColor.a;
					progressBarImg.SetActive(false);
					if(!recordStateModel.GetBool("First_Use_Comb"))
					{
						IsChangeValue.text="1";
						mPayItemAnimationSignal.Dispatch(true);
						recordStateModel.SetData("First_Use_Comb",true);
					}else{
						mPayItemAnimationSignal.Dispatch(false);
					}
					mChangeMaterialColorSignal.Dispatch();
					PlaySoundEffect(false);
					transform.localScale=new Vector3(initScale,initScale,transform.localScale.z);
					transform.localPosition=initPosition;
					transform.localEulerAngles=new Vector3(0,0,0);
				}
				else
				{
					recordStateModel.GirlHairColor=currentColor.r+","+currentColor.g+","+currentColor.b+","+currentColor.a;
					progressBarImg.SetActive(false);
					if(!recordStateModel.GetBool("First_Use_Comb"))
					{
						mPayItemAnimationSignal.Dispatch(true);
						recordStateModel.SetData("First_Use_Comb",true);
					}else{
						mPayItemAnimationSignal.Dispatch(false);
					}
					mChangeMaterialColorSignal.Dispatch();
					PlaySoundEffect(false);
				}
			}
		}

		/// <summary>
		/// Waits half a second, then allows dragging again.
		/// </summary>
		IEnumerator SetDrag()
		{
			yield return new WaitForSeconds(0.5f);
			isCanDrag=true;
		}

		/// <summary>
		/// Moves one channel toward the target by deltaTime times speed and snaps to the target
		/// once within 0.02. With deltaTime 0.02 the step is 0.01, so 0.5 moving toward 0.8 becomes
		/// 0.51. From 0.785 the step gives 0.795, which is within 0.02 of 0.8, so 0.8 is returned.
		/// </summary>
		float ChangeColor(float origin,float target)
		{
			if (origin > target)
				origin -= Time.deltaTime*speed;
			else if (origin < target)
			{
				origin += Time.deltaTime*speed;
			}
			if (Mathf.Abs(origin - target)<0.02f)
				return target;
			return origin;
		}

		/// <summary>
		/// If the colour moved but was not completed, it saves the partial colour and fires the
		/// same signals as completion. If the colour is unchanged, or completion already handled
		/// it, the handler only stops the sound and re-arms isCanPlayPar. Either way the bar
		/// measurement is cleared and the swatch returns to its rest pose.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			if (!mIsUnlocked)
				return;
			if (int.Parse (IsChangeValue.text) != 0)
				return;
			if(isCanDrag)
			{
				if(initColor==currentColor)
				{
					isCanPlayPar=false;
				}

				if(isCanPlayPar)
				{
					recordStateModel.GirlHairColor=currentColor.r+","+currentColor.g+","+currentColor.b+","+currentColor.a;
					if(!recordStateModel.GetBool("First_Use_Comb"))
					{
						if(int.Parse(CombIsCompleteValue.text)==0)
						{
							IsChangeValue.text="1";
						}
						mPayItemAnimationSignal.Dispatch(true);
						recordStateModel.SetData("First_Use_Comb",true);
					}else{
						mPayItemAnimationSignal.Dispatch(false);
					}
					mChangeMaterialColorSignal.Dispatch();
					PlaySoundEffect(false);
				}else{
					PlaySoundEffect(false);
					isCanPlayPar=true;
				}
				maxValue=0;
				progressBarImg.SetActive(false);
				transform.localScale=new Vector3(initScale,initScale,transform.localScale.z);
				transform.localPosition=initPosition;
				transform.localEulerAngles=new Vector3(0,0,0);
			}
		}

		/// <summary>
		/// Does nothing when the music layer is muted or there is no AudioSource. The loop starts
		/// on the first hit and stops at completion or at the end of the drag.
		/// </summary>
		private void PlaySoundEffect(bool pStart)
		{
			if (soundManager.IsLayerMuted (SoundLayer.Music))
				return;
			if (GetComponent<AudioSource > () == null)
				return;
			if (pStart)
				GetComponent<AudioSource > ().Play();
			else
				GetComponent<AudioSource > ().Stop ();
		}

		/// <summary>
		/// Filters the shared ad result by this swatch's colour name. On success it spawns the
		/// effect beside the swatch under its parent and records the colour as unlocked by video.
		/// The refresh dispatch re-runs InitLoackStatus on every enabled swatch, and the listener
		/// is removed so each request is handled once.
		/// </summary>
		private void RewardResultEvent(bool pResult, GameElementData pData)
		{
			if (pData.key != hairColor.ToString ())
				return; 
			if (pResult) 
			{
				if (getFreeEffect != null)
				{
					GameObject effect = GameObject.Instantiate<GameObject>(getFreeEffect);
					effect.transform.SetParent(transform.parent);
					effect.transform.localPosition = transform.localPosition;
					effect.transform.localEulerAngles = Vector3.zero;
					effect.transform.localScale = new Vector3(160,130,1);
				}
				gameData.AddRvGetButtonDatas (hairColor.ToString ());
			}
			refreshRvSignal.Dispatch ();
			rewardAdResultSignal.RemoveListener (RewardResultEvent);
		}
	}
}
