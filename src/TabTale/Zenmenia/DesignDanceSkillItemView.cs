/*
 * Drives one dance-move button in a horizontally scrolling list. A short press selects the move. A
 * mostly horizontal drag scrolls the parent ScrollRect by hand, and a mostly vertical drag lifts
 * the move's icon under a drag parent so GameData can check where it was dropped. OnBeginDrag
 * resets the drag direction and reads layout widths, OnDrag picks a direction once the pointer has
 * moved, and OnEndDrag acts on that direction and puts the icon back. InitLoackStatus rebuilds the
 * lock state from purchases, stored rv rewards and rank; a press on a locked item opens an rv
 * prompt or a store popup instead of selecting it.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using SongSelector;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class DesignDanceSkillItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		#region Fields
		/// <summary>
		/// Identifies this move: it is compared with the indexes carried by the select and tip
		/// signals, and appended to rvFlurryValue to give this item's analytics and reward key.
		/// </summary>
		public		int 			targetAnimIndex;

		/// <summary>
		/// Scale of targetMoveObj captured at registration and restored in OnEndDrag after a drag
		/// that applied targetScale.
		/// </summary>
		private		Vector3			recordScale;

		public		GameObject		targetMoveObj;
		
		public		GameObject		targetDragParent;
		
		/// <summary>
		/// Original parent of targetMoveObj, saved in OnRegister so MoveTargetObj can return the
		/// icon there after a drag.
		/// </summary>
		private		GameObject		targetRecordParent;

		public		GameObject		selectEffectObj;

		[SerializeField]
		private		bool			isSelected;
		
		[SerializeField]
		private		bool			isLocked;
		
		public		GameObject 		mLockekObj;
		
		public		bool			neverLocked;
		
		[SerializeField]
		private		bool			isAdvanced;
		
		private		ScrollRect		scrollRect;
		
		public		bool			useScale = true;
		
		public		Vector3			targetScale = Vector3.one * 1.1f;
		
		public		Vector3			offSetPos = Vector3.zero;

		[SerializeField]
		private		float			dragAngel = 45f;

		/// <summary>
		/// Canvas and grid widths used by SetScrollData; InitUiData re-reads them at every drag
		/// start.
		/// </summary>
		private		float			uiCanvasScalerWith = 1366f;
		private		float			uiGridWith = 1366f;
		private		Vector2			startDragPos = Vector2.zero;

		[SerializeField]
		private		DragDirection	dragDir;

		private		Camera			uiCamera;

		private		const string 	rvFlurryAvailKey = "Impression";
		private 	const string 	rvFlurryClickKye = "Clicks";
		/// <summary>
		/// Not const because OnRegister appends targetAnimIndex, so index 7 gives DanceMove_7.
		/// </summary>
		private 					string 			rvFlurryValue = "DanceMove_";
		
		public 		GameObject 		imageShield;

		public 		bool 			isFirstSkill;

		public 		bool 			useRankLock;
		/// <summary>
		/// True when the current rank level is above rankLockLevel, as set by InitLoackStatus.
		/// </summary>
		private 	bool 			rankLock;
		public 		int 			rankLockLevel;
		public 		GameObject 		rankLockUI;

		public		bool			useRvLock;
		
		/// <summary>
		/// Holds RvIsReady from the last lock refresh; OnPointerUp offers the rv prompt only while
		/// this is true.
		/// </summary>
		private 	bool 			mIsRvReady;

		public 		GameObject 		getFreeObj;
		public 		GameObject 		getFreeEffect;
		
		private		GameObject		tipHand;
		
		/// <summary>
		/// Set when the rv flow paused music that was playing, so RewardResultEvent knows to resume
		/// it.
		/// </summary>
		private 	bool			shouldResumeMusic = false;
		
		#endregion
		
		#region Injects
		[Inject]
		public GameData gameData { get; set; }
		
		[Inject]
		public SoundManager soundManager { get; set; }
		
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }
		
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
		
		[Inject]
		public GamePluginManager pluginManager { get; set; }
		
		[Inject]
		public StoreData storeData { get; set; }
		
		[Inject]
		public GameMainController mainController { get; set; }
		
		[Inject]
		public RequestRewardedAdsSignal requestRvSignal { get; set; }

		[Inject]
		public RewardedAdResultSignal rewardAdResultSignal { get; set; }
		
		[Inject]
		public MusicManager musicManager { get; set; }

		#endregion

		#region Sys
		protected override void OnRegister ()
		{
			base.OnRegister ();
			recordScale = targetMoveObj.transform.localScale;
			// Makes the reward and analytics key unique to this item.
			rvFlurryValue += targetAnimIndex.ToString();
			// The tip hand must be a sibling named Tip_Hand under the same parent; if it is
			// missing, reading .gameObject throws.
			tipHand = transform.parent.FindChild("Tip_Hand").gameObject;
			tipHand.SetActive(false);

			if (getFreeObj != null)
			{
				getFreeObj.SetActive(true);
				getFreeObj.GetComponent<Image>().SetNativeSize();
			}


			// A ScrollRect above this item is used first; otherwise one is searched for below the
			// grandparent.
			scrollRect = GetComponentInParent<ScrollRect>();
			
			if (scrollRect == null)
			{
				scrollRect = transform.parent.parent.GetComponentInChildren<ScrollRect>();
			}
			
			// Camera found among the parents, used to turn pointer screen positions into world
			// positions while dragging.
			uiCamera = GetComponentInParent<Camera>();
			
			targetRecordParent = targetMoveObj.transform.parent.gameObject;

			mLockekObj.SetActive(false);
			selectEffectObj.SetActive(true);
			
			gameData.showSkillItemTipByDisSignal.AddListener(onShowSkillTipByDis);
			gameData.showSkillItemTipSignal.AddListener(onShowSkillItemTip);
			gameData.curDanceSkillSelectSignal.AddListener(ProcessSkillButtonClickEvent);
			refreshRvSignal.AddListener(InitLoackStatus);
			
			// Lock state and lock visuals are computed here once and again on every
			// refreshRvSignal.
			InitLoackStatus();
		}
		
		protected override void OnUnRegister ()
		{
			getFreeEffect = null;
			getFreeObj = null;
			getFreeEffect = null;
			gameData.curDanceSkillSelectSignal.RemoveListener(ProcessSkillButtonClickEvent);
			refreshRvSignal.RemoveListener(InitLoackStatus);
			gameData.showSkillItemTipSignal.RemoveListener(onShowSkillItemTip);
			gameData.showSkillItemTipByDisSignal.RemoveListener(onShowSkillTipByDis);

			base.OnUnRegister ();
		}

		#endregion
		
		#region Interface implement
		public void OnPointerDown (PointerEventData eventData)
		{
			// Computed on the first press by any item as screen pixels per canvas unit; for
			// example, a 2732-pixel screen over a 1366-wide canvas gives 2.
			if(gameData.ScreenUIFactor == 0)
			{
				var canvas = GetComponentInParent<CanvasScaler>();
				gameData.ScreenUIFactor = Screen.width / (canvas.GetComponent<RectTransform>().GetWidth());
			}

			teachStep = gameData.IsTeachStep? 0: 1; // 0 indicated teach step in progress
			gameData.IsTeachStep = false;

			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick);
			
			
			if (imageShield != null)
			{
				// The shield stays up for the whole press and OnPointerUp hides it again.
				imageShield.SetActive(true);
			}
		}
		
		public void OnPointerUp (PointerEventData eventData)
		{
			if (imageShield != null)
			{
				imageShield.SetActive(false);
			}
			
			// Unity still sends pointer-up after a drag, so this flag turns that release into a
			// no-op and a drag never selects the item.
			if (draged)
			{
				draged = false;
				return;
			}
			
			if (isLocked)
			{
				// A locked item takes exactly one path: the rv prompt when rv locking is on and an
				// ad was ready at the last refresh, the rank store when a rank lock holds, or
				// otherwise the dance-move store.
				if (useRvLock && mIsRvReady)
				{
					StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
					{
													
						// In debug mode the popup's result goes straight to RewardResultEvent and
						// no ad is requested.
						if (isDebugMode)
						{
							pluginManager.LogEvent ("Video_Clicked", "Clicks", rvFlurryValue);
							
							RewardResultEvent(success, new GameElementData(GameElementType.State, 
							                                               rvFlurryValue,
							                                               0));
						}
						else
						{
							if(musicManager.MusicIsPlaying())
							{
								musicManager.MusicPause();
								shouldResumeMusic = true;
							}
												
							pluginManager.LogEvent ("Video_Clicked", "Clicks", rvFlurryValue);

							// The listener is added once per request, and RewardResultEvent
							// removes it after handling a result that carries this item's key.
							rewardAdResultSignal.AddListener(RewardResultEvent);
							requestRvSignal.Dispatch(new GameElementData(GameElementType.State, rvFlurryValue, 0));

						}
					}));

					return;
				}
				else if (useRankLock && rankLock)
				{
					gameData.rankStoreLimitIndex = rankLockLevel;
					GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
				}
				else
				{
					gameData.LimitShowSceneProductId = GameProductID.DanceMoves;
					gameData.isLimitShowScene = true;
					GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
				}
				
				return;
			}
			
			// The parent slot's sibling index is logged as the item's position in the list.
			pluginManager.ShowSceneSkillClickFlurry (transform.parent.GetSiblingIndex().ToString());
			
			// Listeners get the new index from the argument, because curDanceSkillIndex is only
			// assigned after the dispatch.
			gameData.curDanceSkillSelectSignal.Dispatch(targetAnimIndex);
			gameData.curDanceSkillIndex = targetAnimIndex;
			gameData.CheckDanceListItemInitDisByPress (targetMoveObj.transform,
			                                           GetComponent<Image>().sprite.texture,
			                                           targetAnimIndex,
			                                           isAdvanced);
			gameData.curDanceShowAnimSignal.Dispatch(gameData.curDanceSkillIndex);

			gameData.IsTeachStep = false;
			// Marks the teaching step as seen; only a value of 0 is changed.
			if (recordStateModel.ShowTeachStep == 0)
			{
				recordStateModel.ShowTeachStep = 1;
			}
		}
		
		public void OnBeginDrag (PointerEventData eventData)
		{
			draged = true;
			// Start position and unscaled time are kept so OnEndDrag can compute a fling velocity;
			// the direction is decided later in OnDrag.
			startDragPos = eventData.position;
			startTime = Time.unscaledTime;
			dragDir = DragDirection.None;
			InitUiData();
		}
		
		public void OnDrag (PointerEventData eventData)
		{
			switch (dragDir)
			{
			case DragDirection.None:
				Vector2 deltaPos = eventData.position - startDragPos;
				
				// The direction stays undecided until the pointer has moved more than 2 pixels,
				// which is a squared length above 4.
				if (Vector2.SqrMagnitude(deltaPos) > 4)
				{
					// Uses absolute components, so the angle is between 0 and 90 degrees for a
					// drag in any direction.
					float angle = (Mathf.Atan2(Mathf.Abs(deltaPos.y), Mathf.Abs(deltaPos.x))) * Mathf.Rad2Deg;
					dragDir = angle > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
					// SetScrollData writes normalized positions directly, so the elastic clamp is
					// off until OnEndDrag sets it back.
					scrollRect.movementType = ScrollRect.MovementType.Unrestricted;

					// Locked items can't be dragged out, so any drag on one only scrolls the list.
					if (isLocked)
					{
						dragDir = DragDirection.Horizontal;
					}
					
					if (dragDir == DragDirection.Vertical)
					{
						if (useScale)
						{
							targetMoveObj.transform.localScale = targetScale;
						}
						
						// Reparenting lifts the icon out of the scrolled content so it can follow
						// the pointer; the reset path of MoveTargetObj puts it back.
						targetMoveObj.transform.SetParent(targetDragParent.transform);
					}
				}
				break;
			case DragDirection.Horizontal:
				SetScrollData(eventData);
				break;
			case DragDirection.Vertical:
				
				MoveTargetObj(eventData.position);
				break;
			}
		}


		private float startTime;
		private bool draged;
		
		public void OnEndDrag (PointerEventData eventData)
		{
			if (dragDir == DragDirection.Vertical)
			{
				gameData.CheckDanceListItemInitDis (uiCamera,
				                                    targetMoveObj.transform,
				                                    GetComponent<Image>().sprite.texture,
				                                    targetAnimIndex,
				                                    isAdvanced);

				gameData.checkDesignDanceOverSignal.Dispatch();

			}
			else if (dragDir == DragDirection.Horizontal)
			{
				
				// Fling speed is the whole drag's displacement divided by its unscaled duration;
				// for example, 300 pixels left in 0.5 s gives -600 on x.
				scrollRect.velocity = (eventData.position - startDragPos)/(Time.unscaledTime - startTime)*1f;
				
				// Negative x velocity is a leftward drag, logged as a right slide, with an extra
				// event when the list is already past 95% of its range.
				if (scrollRect.velocity.x < 0)
				{
					pluginManager.ShowSceneSkillSlideFlurry("Slide_Right");
					
					if (scrollRect.horizontalNormalizedPosition > 0.95f)
					{
						pluginManager.ShowSceneSkillSlideFlurry("Slide_Right_End");
					}
				}
			}

			// These run for every direction, including a drag that never passed the 2-pixel
			// threshold.
			dragDir = DragDirection.None;
			scrollRect.movementType = ScrollRect.MovementType.Elastic;
			MoveTargetObj(eventData.position, true);
	
			if (useScale)
			{
				targetMoveObj.transform.localScale = recordScale;
			}

		}
		#endregion
		
		#region Function
		private void MoveTargetObj(Vector2 pScreenPos, bool pReset = false)
		{
			if (pReset)
			{
				targetMoveObj.transform.SetParent(targetRecordParent.transform);
				targetMoveObj.transform.localPosition = Vector3.zero;
				return;
			}
			
			// Puts the icon at the pointer's world position, then shifts it by offSetPos taken in
			// the icon's own local space, so the offset scales and rotates with the icon.
			Vector3 pos = uiCamera.ScreenToWorldPoint(pScreenPos);
			targetMoveObj.transform.position = pos;
			targetMoveObj.transform.position = targetMoveObj.transform.TransformPoint(offSetPos);
			
		}
		
		private void SetScrollData (PointerEventData eventData)
		{
			// Converts this frame's pixel delta into a change of normalized position. It takes the
			// delta as a share of screen width, scales it to canvas units, and divides by how much
			// wider the grid is than the canvas. For example, 68.3 pixels on a 1366-pixel screen
			// with a 1366 canvas and a 2732 grid gives 0.05. Subtracting it means a leftward drag
			// moves toward the end of the list.
			float percent = (eventData.delta.x / Screen.width) * uiCanvasScalerWith / (uiGridWith - uiCanvasScalerWith);
			scrollRect.horizontalNormalizedPosition -= percent;
		}

		private int teachStep = -1;

		private void InitUiData()
		{
			uiCanvasScalerWith = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetWidth();

			// Finds the grid the same way OnRegister finds the ScrollRect: first above this item,
			// then below the grandparent.
			if (GetComponentInParent<GridLayoutGroup>() == null)
			{
				uiGridWith = transform.parent.parent.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>().GetWidth();
			}
			else
			{
				uiGridWith = GetComponentInParent<GridLayoutGroup>().GetComponent<RectTransform>().GetWidth();
			}
		}
		
		private void InitLoackStatus()
		{
			// All lock visuals are hidden first; the branches below turn on only the one that
			// applies.
			if (mLockekObj != null)
			{
				mLockekObj.SetActive(false);
			}
			
			if (getFreeObj != null)
			{
				getFreeObj.SetActive(false);
			}
			
			if (rankLockUI != null)
			{
				rankLockUI.SetActive(false);
			}
			
			if (neverLocked)
			{
				isLocked = false;
				return;
			}
			
			// Buying either UltimateDance or DanceMoves unlocks every item that isn't neverLocked.
			isLocked = !neverLocked ?
					   !(storeData.IsPurchased(GameProductID.UltimateDance) ||
			             storeData.IsPurchased(GameProductID.DanceMoves)) : isLocked;
			
			if (isLocked)
			{
				if (useRvLock)
				{
					// A reward stored under this item's key by RewardResultEvent keeps the item
					// unlocked.
					isLocked = !gameData.GetExistRvButtonData(rvFlurryValue);
					
					if (isLocked)
					{
						// When an ad is ready, the get-free badge replaces the lock icon;
						// otherwise the lock icon shows.
						mIsRvReady = pluginManager.RvIsReady;
						if (mIsRvReady)
						{
							pluginManager.LogEvent ("Video_Available_Impression", rvFlurryAvailKey, rvFlurryValue);	
						}
						if (mLockekObj != null)
						{
							mLockekObj.SetActive(!mIsRvReady);
						}

						if (getFreeObj != null)
						{
							getFreeObj.SetActive(mIsRvReady);
						}
					}
				}
				else if (useRankLock)
				{
					// The item stays locked only while the current rank level is above
					// rankLockLevel; at or below that level it unlocks.
					rankLock = mainController.curRankLevel > rankLockLevel;
					
					if (rankLockUI != null)
					{
						rankLockUI.SetActive(rankLock);
						// The badge sprite is loaded from Resources by level number, so level 3
						// loads league3.
						var sprite = (Sprite)Resources.Load<Sprite>("league"+rankLockLevel);
						rankLockUI.GetComponent<Image>().sprite = sprite;
						rankLockUI.GetComponent<Image>().SetNativeSize();
						rankLockUI.transform.localPosition = Vector3.down*45f;
					}
					
					isLocked = rankLock;
				}
				else
				{
					if (mLockekObj != null)
					{
						mLockekObj.SetActive(true);
					}
				}
			}
		}
		
		private void RewardResultEvent(bool pResult, GameElementData pData)
		{
			// rewardAdResultSignal is shared by all items, so each one ignores results for other
			// keys and leaves its listener in place.
			if (pData.key != rvFlurryValue)
			{
				return;
			}
			
			if(shouldResumeMusic)
			{
				musicManager.MusicPlay();
			}
			
			if (pResult)
			{
				if (getFreeEffect != null)
				{
					var evtObj = (GameObject)Instantiate(getFreeEffect);
					evtObj.transform.SetParent(transform);
					evtObj.transform.localPosition = Vector3.zero;
					evtObj.transform.localEulerAngles = Vector3.zero;
					evtObj.transform.localScale = new Vector3(160f,130f,1f);
				}
				
				// Storing the key makes InitLoackStatus treat this item as unlocked on the refresh
				// dispatched just below.
				gameData.AddRvGetButtonDatas(rvFlurryValue);
			}

			// The refresh is sent even when the ad failed, so every item recomputes rv readiness.
			refreshRvSignal.Dispatch();
			
			rewardAdResultSignal.RemoveListener(RewardResultEvent);
		}
		
		private void ProcessSkillButtonClickEvent (int pTargetIndex)
		{
			// Every item receives the selection, and only the one with the matching index marks
			// itself selected.
			isSelected = targetAnimIndex == pTargetIndex;
			
			// processSelectEffect stops a second drain coroutine from starting while one is
			// already running on this item.
			if (isSelected && !processSelectEffect)
			{
				StartCoroutine(ShowSelectEffect());
			}
			processSelectEffect = isSelected;
			
			// A deselected item clears its ring at once, and a running coroutine then sees 0 and
			// ends.
			selectEffectObj.GetComponent<Image>().fillAmount = processSelectEffect ?
				selectEffectObj.GetComponent<Image>().fillAmount : 0;
		}
		
		private bool processSelectEffect = false;
		private IEnumerator ShowSelectEffect ()
		{
			processSelectEffect = true;
			
			Image pImage = selectEffectObj.GetComponent<Image>();
			pImage.fillAmount = 1;
			
			while (pImage.fillAmount > 0)
			{
				float pFillAmount = selectEffectObj.GetComponent<Image>().fillAmount;
				// Drains at 1/9.5 per second, so a full ring empties in about 9.5 seconds.
				pFillAmount -= Time.deltaTime * (1/9.5f);
				pFillAmount = Mathf.Clamp(pFillAmount,0f,1f);
				selectEffectObj.GetComponent<Image>().fillAmount = pFillAmount;
				
				yield return new WaitForEndOfFrame();
			}
			processSelectEffect = false;
		}

		private void onShowSkillItemTip(int pIndex)
		{
			// Every item handles this signal: the matching item shows its hand and all the others
			// hide theirs.
			if (targetAnimIndex != pIndex)
			{
				tipHand.SetActive(false);
				return;
			}
			
			tipHand.SetActive(true);
		}

		private void onShowSkillTipByDis(Transform pTrans)
		{
			// An item within 50 local units horizontally of the given transform claims the tip and
			// rebroadcasts its own index.
			if (Mathf.Abs(transform.InverseTransformPoint(pTrans.position).x) < 50)
			{
				gameData.showSkillItemTipSignal.Dispatch(targetAnimIndex);
			}
		}
		#endregion
		
		#region Enum
		/// <summary>
		/// None means the direction is still undecided; it is set at every drag start and end.
		/// </summary>
		private enum DragDirection
		{
			None,
			Horizontal,
			Vertical
		}
		#endregion
	}
}
