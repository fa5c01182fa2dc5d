/*
 * Runs one tappable item in the dance and stage-design menus. A press plays a sound and can scale
 * the item up, and a release restores it. A click on a locked item opens either a rewarded-ad
 * confirm popup or the mini store. Otherwise the click dispatches curDanceItemSelectSignal, and
 * every item listening to it updates its own highlight and its entry in listDesignStageData. Lock
 * state is computed at register time and again on each refreshRvSignal, which RewardResultEvent
 * dispatches once an ad result for this item arrives.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using StrangeIoC.scripts.view;

namespace TabTale.Zenmenia
{
	public class DanceUIItemView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }
		[Inject]
		public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
		[Inject]
		public RequestRewardedAdsSignal requestRvSignal { get; set; }
		[Inject]
		public RewardedAdResultSignal rewardAdResultSignal { get; set; }
		[Inject]
		public GamePluginManager pluginManager { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get;set; }
		[Inject]
		public MusicManager musicManager { get;set; }

		/// <summary>
		/// Key for selection matching, listDesignStageData membership, ad requests and logging; any
		/// name containing "music" also holds the music list during clicks.
		/// </summary>
		[SerializeField]
		private string selfName = string.Empty;

		[SerializeField]
		private DanceStep targetDanceStep;

		public GameObject selectEffectObj;
		private bool isSelect = false;
		/// <summary>
		/// When true, clicking an already selected item dispatches selfName + "unSelect", which
		/// never equals selfName, so this item clears its selection.
		/// </summary>
		[SerializeField]
		private bool enableUnSelect = false;

		public bool neverLocked = true;
		[SerializeField]
		private bool isLocked = false;
		/// <summary>
		/// Chooses the ad path over the store path on click; it is only recomputed while locked, so
		/// after unlocking it keeps its last value, which decides whether a design-stage click goes
		/// to listUsedRvItems or listUsedIapItems.
		/// </summary>
		private bool mIsRvReady = false;
		public GameObject lockEffectObj;
		public GameObject getFreeObj;
		public GameObject getFreeEffect;

		[SerializeField]
		private bool recordSelect = true;

		/// <summary>
		/// When true, clicks on a selected item are dispatched again instead of being swallowed.
		/// </summary>
		[SerializeField]
		private bool workUnderSelect = false;

		[SerializeField]
		private bool useScale = false;
		public Vector3 toScale = Vector3.one * 1.1f;
		/// <summary>
		/// Pointer up always restores this value, not the scale the item had before the press.
		/// </summary>
		private Vector3 recordScale = Vector3.one;

		public bool isDesignStage = false;
		public bool useClick = true;

		public string rvFlurryValue = "Theatre";

		private const string rvFlurryAvailKey = "Impression";
		private const string rvFlurryClickKye = "Clicks";

		/// <summary>
		/// Set only when the ad path paused playing music, so RewardResultEvent resumes music only
		/// if it was playing before.
		/// </summary>
		private bool shouldResumeMusic = false;

		/// <summary>
		/// Each overlay is shown briefly so SetNativeSize can size its image, then hidden;
		/// InitLoackStatus runs after that and decides which overlay stays visible.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister();
			gameData.curDanceItemSelectSignal.AddListener(OnButtonSelectedEvent);

			refreshRvSignal.AddListener(InitLoackStatus);

			if(lockEffectObj != null)
			{
				lockEffectObj.SetActive(true); 
				lockEffectObj.GetComponent<Image>().SetNativeSize ();
				lockEffectObj.SetActive(false); 
			}

			if(getFreeObj != null)
			{
				getFreeObj.SetActive(true); 
				getFreeObj.GetComponent<Image>().SetNativeSize ();
				getFreeObj.SetActive(false); 
			}

			InitLoackStatus();
			Init();
		}

		protected override void OnUnRegister()
		{
			selectEffectObj = null;
			lockEffectObj = null;
			getFreeObj = null;
			getFreeEffect = null;

			refreshRvSignal.RemoveListener(InitLoackStatus);

			gameData.curDanceItemSelectSignal.RemoveListener(OnButtonSelectedEvent);
			base.OnUnRegister();
		}

		/// <summary>
		/// With recordSelect, the selected state survives re-registering because it is read back
		/// from listDesignStageData.
		/// </summary>
		private void Init()
		{
			if(recordSelect)
			{
				isSelect = gameData.listDesignStageData.Contains(selfName);
			}

			if(selectEffectObj != null)
			{
				selectEffectObj.SetActive(isSelect);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// The analytics event fires before the useClick check, so it is logged even when
			// clicks are disabled.
			if(gameData.curDanceStep == DanceStep.DesignStage && recordStateModel.ShowCompleteTimes > 0)
			{
				string lockState = neverLocked ? "free" : (isLocked ? "locked": "unlocked");
				pluginManager.LogEvent("PostFirstTime_Stage_Design_Item_Selected", "Item", selfName + "_" + lockState);
			}

			if(!useClick) return;
			HoldMusicList(false);
			if(isLocked)
			{
				if(mIsRvReady)
				{
					HoldMusicList(true);
					// In debug mode the reward is applied at once without an ad; otherwise the
					// result listener is attached before the request is dispatched, so the result
					// cannot be missed.
					StartCoroutine(pluginManager.ShowWatchRvConfirmPopup(delegate(bool isDebugMode, bool success) {
						if (isDebugMode)
						{
							pluginManager.LogEvent("Video_Clicked", rvFlurryClickKye, rvFlurryValue);
							RewardResultEvent(success, new GameElementData(GameElementType.State, selfName));
							return;
						}
						else
						{
							if(musicManager.MusicIsPlaying())
							{
								musicManager.MusicPause();
								shouldResumeMusic = true;
							}
							pluginManager.LogEvent("Video_Clicked", rvFlurryClickKye, rvFlurryValue);
							rewardAdResultSignal.AddListener(RewardResultEvent);
							requestRvSignal.Dispatch(new GameElementData(GameElementType.State, selfName));
						}
					}));
				}
				else
				{
					// With no ad ready, the store opens limited to the UltimateDance product.
					gameData.LimitShowSceneProductId = GameProductID.UltimateDance;
					gameData.isLimitShowScene = true;
					GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
				}

				return; 
			}

			// Every qualifying click appends selfName again, so these lists can hold duplicates.
			if(isDesignStage && gameData.listUsedRvItems != null)
			{
				gameData.designStageUIClickedSignal.Dispatch(false);
				if(!neverLocked)
				{
					if(mIsRvReady)
					{
						gameData.listUsedRvItems.Add(selfName);
					}
					else
					{
						gameData.listUsedIapItems.Add(selfName);
					}
				}
			}

			if(isSelect && !workUnderSelect)
			{
				if(enableUnSelect)
				{
					gameData.curDanceItemSelectSignal.Dispatch(targetDanceStep, selfName + "unSelect");
				}
				return;
			}

			// Selection is blocked while any fading entry is a substring of selfName; with "hat"
			// fading, "hat_red" is blocked.
			if(gameData.listModelInFading != null)
			{
				bool isInFading = false;
				for (int index = 0; index < gameData.listModelInFading.Count; index++) 
				{
					if (selfName.Contains (gameData.listModelInFading [index])) 
					{
						isInFading = true;
						break;
					}
				}

				if(isInFading)
				{
					return;
				}
			}

			gameData.curDanceItemSelectSignal.Dispatch(targetDanceStep, selfName);
			if(targetDanceStep == DanceStep.PlayDance)
			{
				gameData.IsTeachStep = false;
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if(isDesignStage)
			{
				soundManager.PlaySound(CustomSoundMapping.Map.ShowDesignStage, SoundLayer.Main, false);
			}
			else
			{
				soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
			}

			if(useScale)
			{
				transform.localScale = toScale;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(useScale)
			{
				transform.localScale = recordScale;
			}
		}

		/// <summary>
		/// Every item with the same targetDanceStep hears each dispatch. For example, dispatching
		/// (step, "B") selects B and deselects A and C, and with recordSelect each adds or removes
		/// itself from listDesignStageData.
		/// </summary>
		private void OnButtonSelectedEvent(DanceStep pStep, string pTargetName)
		{
			if(pStep != targetDanceStep || string.IsNullOrEmpty(pTargetName))
			{
				return;
			}

			isSelect = (pTargetName == selfName);
			if(selectEffectObj != null)
			{
				selectEffectObj.SetActive(isSelect);
			}

			if(!recordSelect) return;

			if(!isSelect && gameData.listDesignStageData.Contains(selfName))
			{
				gameData.listDesignStageData.Remove(selfName);
			}
			else if(isSelect && !gameData.listDesignStageData.Contains(selfName))
			{
				gameData.listDesignStageData.Add(selfName);
			}
		}

		/// <summary>
		/// For example, with neverLocked false, UltimateDance not bought and no stored RV entry,
		/// CanShowAds true and RvIsReady true, the item is locked and shows the get-free badge
		/// instead of the lock icon.
		/// </summary>
		private void InitLoackStatus()
		{
			if(neverLocked)
			{
				isLocked = false;
				return;
			}

			isLocked = !(StoreData.Instance.IsPurchased(GameProductID.UltimateDance) || gameData.GetExistRvButtonData(selfName));

			if(isLocked)
			{
				mIsRvReady = recordStateModel.CanShowAds;
				if(mIsRvReady)
				{
					mIsRvReady = pluginManager.RvIsReady;
				}

				if(mIsRvReady)
				{
					pluginManager.LogEvent("Video_Available_Impression", rvFlurryAvailKey, rvFlurryValue);
				}

				if(lockEffectObj != null)
				{
					lockEffectObj.SetActive(!mIsRvReady);
				}

				if(getFreeObj != null)
				{
					getFreeObj.SetActive(mIsRvReady);
				}
				return;
			}

			if(lockEffectObj != null)
			{
				lockEffectObj.SetActive(false);
			}

			if(getFreeObj != null)
			{
				getFreeObj.SetActive(false);
			}
		}

		/// <summary>
		/// Results for other items return early and leave this listener attached until this item's
		/// own result arrives.
		/// </summary>
		private void RewardResultEvent(bool pResult, GameElementData pData)
		{
			if(pData.key != selfName)
			{
				return;
			}

			HoldMusicList(false);

			if(shouldResumeMusic)
			{
                musicManager.MusicPlay();
				shouldResumeMusic = false;
			}

			if(pResult)
			{
				if(getFreeEffect != null)
				{
					GameObject getFree = GameObject.Instantiate(getFreeEffect);
					getFree.transform.SetParent(transform);
					getFree.transform.localPosition = Vector3.zero;
					getFree.transform.localEulerAngles = Vector3.zero;
					getFree.transform.localScale = new Vector3(160, 130, 1); 
				}

				gameData.AddRvGetButtonDatas(selfName);
			}
			// Every listening item re-evaluates its lock and overlays, including this one after
			// AddRvGetButtonDatas.
			refreshRvSignal.Dispatch();
			rewardAdResultSignal.RemoveListener(RewardResultEvent);
		}

		[Inject]
		public GameMusicListHoldSignal musicListHoldSignal { get;set; }
		/// <summary>
		/// Only items whose selfName contains "music" dispatch the hold signal; others ignore it.
		/// </summary>
		private void HoldMusicList(bool hold)
		{
			if(selfName.Contains("music")) musicListHoldSignal.Dispatch (hold);
		}
	}
}
