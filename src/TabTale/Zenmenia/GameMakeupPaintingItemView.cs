/*
 * A scroll-list cell for one painting makeup asset. It shows the asset's icon and decides whether
 * the item is locked by purchase, by rewarded video or by rank. It then sends pointer input to a
 * shared drag tool, to the parent ScrollRect, or to an unlock popup. Init arrives by signal after
 * OnRegister and fills makeupAssetData, the lock flags and scrollRect, which every pointer handler
 * reads afterwards. A rewarded-video success records the asset in gameData, and refreshRvSignal
 * then makes every listening item re-evaluate its lock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TabTale.Zenmenia;

using StrangeIoC.scripts.api;
using TabTale.Publishing;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.context.impl;
using strange.extensions.injector.api;

using TabTale;
using TabTale.Analytics;
using TabTale.Utilities;

using System.Linq;
namespace TabTale.Zenmenia
{
	public class GameMakeupPaintingItemView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject] public TallenorAssetData makeupAssetData { get; set; }
		[Inject] public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }
		[Inject] public GamePlayerDressController dressController { get; set; }
		
		[Inject] public RequestAssetIconSignal requestIconSignal { get; set; }
		[Inject] public ResultAssetIconSignal resultIconSignal { get; set; }
		
		[Inject] public UIItemInitFinishedSignal itemInitFinishedSigal { get; set; }
		[Inject] public InitMakeupDragToolViewSignal initMakeupDragToolSignal { get; set; }
		
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }
		[Inject] public GameData gameData { get; set; }
		[Inject] public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }
		[Inject] public RequestPlayAnimSignal requestAnimSignal { get; set; }
		
		[Inject] public IRewardedAds rewardedAds { get; set; }
		
		/// <summary>
		/// Store product checked when the asset is locked by default; once it is purchased,
		/// InitLoackStatus treats the item as unlocked.
		/// </summary>
		public GameProductID targetProductId = GameProductID.AllItems; 
		
		public GameObject mLockekObj;
		public GameObject mGetFreeObj;
		public GameObject mSelectObj;
		public Image mTargetImage;

		/// <summary>
		/// Read by OnPointerUp and OnDrag: when false, a release or a horizontal drag starts the
		/// unlock flow instead of the drag tool.
		/// </summary>
		private bool mIsUnlocked = false;
		private bool mIsRvReady = false;
		private bool mIsSelect = false;
		
		SkinnedMeshRenderer targetMeshRender;

		public GameObject getFreeEffect;
		[Inject] public RequestRefreshButtonRvSignal refreshRvSignal {get; set;}
		[Inject] public RequestRewardedAdsSignal requestRvSignal { get; set; }
		[Inject] public RewardedAdResultSignal rewardAdResultSignal { get; set; }
		[Inject] public SoundManager soundManager {get; set;}

		/// <summary>
		/// Reset to None at the start and end of each drag, then set once per gesture by OnDrag
		/// after the pointer moves far enough.
		/// </summary>
		[SerializeField] private DragDirection dragDir = DragDirection.None;
		private ScrollRect scrollRect;
		private float startTime = 0;

		private GameMakeupDragToolView gameMakeupDragToolView;
		public GameObject rankLockUI;
		private bool useRvLock = false;
		private bool useRankLock = false;
		private int rankLockLevel;
		private bool rankLock = false;

		private EventSystem eventsys;
		/// <summary>
		/// Star counts indexed by gameRecord.makeupSceneTimes: values 1 to 3 use indexes 0 to 2,
		/// and any other value uses index 3. RVstarVale is used for lock-by-default assets and
		/// starVale for the rest.
		/// </summary>
		private int[] starVale = new int[]{35,25,25,25};
		private int[] RVstarVale = new int[] { 35, 35, 35, 35};
		/// <summary>
		/// When false, a release on a locked item opens the unlock flow; otherwise OnPointerUp only
		/// clears it back to false.
		/// </summary>
		private bool isDraged = false;
		[Inject] public GamePluginManager pluginManager { get; set; }
		[Inject] public GameRecordStateModel gameRecord { get; set; }
		[Inject] public GenerateStarSingal mGenerateStarSingal { get; set; }
		[Inject] public GameRecordStateModel recordStateModel { get; set; }
		[Inject] public GameMainController mainController { get; set; }

		/// <summary>
		/// Angle from the horizontal, in degrees, above which a drag counts as vertical. At 60, an
		/// offset of (10, 20) gives atan2(20, 10) ≈ 63.4°, so the drag is vertical.
		/// </summary>
		[SerializeField] private float dragAngel = 60;
		/// <summary>
		/// Both defaults are replaced in InitUiData; the difference between the two heights is the
		/// scrollable extent used by SetScrollData.
		/// </summary>
		private float uiCanvasScalerHeight = 768f;
		private float uiGridHeight = 768f;

		private Vector2 startDragPos = Vector2.zero;

		#region implemented abstract members of View

		/// <summary>
		/// Subscribes before the Init signal can arrive. The drag tool is found by the scene object
		/// name "ItemDragedToolButton", so that object must exist at registration. Since
		/// mIsUnlocked is still false here, all three overlays start hidden.
		/// </summary>
		protected override void OnRegister ()
		{
			base.OnRegister ();

			makeupItemInitSignal.AddListener(Init);
			itemSelectSignal.AddListener(ItemButtonSelectedEvent);
			refreshRvSignal.AddListener(InitLoackStatus);
			gameData.CloseSelect.AddListener(closeSelect);
			gameMakeupDragToolView = GameObject.Find("ItemDragedToolButton").GetComponent<GameMakeupDragToolView>();
			mLockekObj.SetActive(mIsUnlocked);
			mGetFreeObj.SetActive(false);
			mSelectObj.SetActive(false);
		}

		/// <summary>
		/// Reports the category as finished before dropping its listeners.
		/// </summary>
		protected override void OnUnRegister ()
		{
			itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
			
			makeupItemInitSignal.RemoveListener(Init);
			itemSelectSignal.RemoveListener(ItemButtonSelectedEvent);
			refreshRvSignal.RemoveListener(InitLoackStatus);
			gameData.CloseSelect.RemoveListener(closeSelect);
			getFreeEffect = null;
			targetMeshRender = null;
			mLockekObj = null;
			mGetFreeObj = null;
			mSelectObj = null;
			base.OnUnRegister ();
		}

		#endregion

		void Start()
		{
			eventsys = EventSystem.current;
		}
		
		enum DragDirection
		{
			None,
			Horizontal,
			Vertical
		}

		/// <summary>
		/// The listener is removed after the first call, so each item keeps only the first asset
		/// dispatched after it registers. The icon, lock and layout are set up in that order, and
		/// the item is highlighted when its asset matches gameData.lastPaintingData.
		/// </summary>
		void Init(TallenorAssetData pTargetTallenorAssetData)
		{
			makeupAssetData = pTargetTallenorAssetData;
			useRvLock = makeupAssetData.AssetsHolder.useRvLock;
			useRankLock = makeupAssetData.AssetsHolder.useRankLock;
			rankLockLevel = makeupAssetData.AssetsHolder.rankLevel;
			InitIcon();
			InitLoackStatus();
			InitUiData();
			
			if(gameData.lastPaintingData == makeupAssetData.targetAssetId)
			{
				mIsSelect = true;
			}
			
			mSelectObj.SetActive(mIsSelect);
			
			makeupItemInitSignal.RemoveListener(Init);
		}
		
		void InitIcon()
		{
			// Does nothing when there is no image entry. Otherwise the whole texture at the first
			// image path becomes the sprite, with its pivot at the bottom-left corner, and the
			// Image is resized to the texture's size.
			if(makeupAssetData == null || makeupAssetData.AssetsHolder.imageHolderList.Count < 1) return;
			
			string imagePath = makeupAssetData.AssetsHolder.imageHolderList[0].imagePath;
			Debug.LogWarning("--------"+imagePath);
			
			Sprite targetSprite = new Sprite();
			Texture2D iconTexture = Resources.Load(imagePath, typeof(Texture2D)) as Texture2D;
			targetSprite = Sprite.Create(iconTexture, new Rect(0f, 0f, iconTexture.width, iconTexture.height), Vector2.zero);
			
			mTargetImage.sprite = targetSprite;
			mTargetImage.color = Color.white;
			
			mTargetImage.SetNativeSize();
		}

		/// <summary>
		/// Also runs on refreshRvSignal. The item is unlocked when the asset is not locked by
		/// default or its product is purchased. Otherwise the rewarded-video lock is checked before
		/// the rank lock, and an item with neither shows the plain lock icon.
		/// </summary>
		void InitLoackStatus()
		{
			// Hides every overlay first, so a re-run leaves only the badge for the current state.
			mLockekObj.SetActive(false);
			mGetFreeObj.SetActive(false);
			rankLockUI.SetActive(false);

			if (!makeupAssetData.lockDefault)
			{
				mIsUnlocked = true;
			} else
			{
				mIsUnlocked = StoreData.Instance.IsPurchased(targetProductId);
			}
			
			if (!mIsUnlocked)
			{
				
				if (useRvLock)
				{
					// An asset already earned through a rewarded video counts as unlocked.
					mIsUnlocked = gameData.GetExistRvButtonData(makeupAssetData.targetAssetId);
					
					if (!mIsUnlocked)
					{
						// The get-free badge needs both ad permission and a ready ad; otherwise
						// the lock icon shows instead.
						mIsRvReady = recordStateModel.CanShowAds;
						if (mIsRvReady)
						{
							mIsRvReady = pluginManager.RvIsReady;
						}
						
						if (mIsRvReady)
						{
							pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
						}
						
						mLockekObj.SetActive(!mIsRvReady);
						mGetFreeObj.SetActive(mIsRvReady);
						mGetFreeObj.GetComponent<Image>().SetNativeSize();
					}
				}
				else
				{
					if (useRankLock)
					{
						// Locked when the current rank level is greater than rankLockLevel; for
						// example, current 5 against 3 locks. The badge sprite is loaded by the
						// name "league" plus the level, such as "league3".
						rankLock = mainController.curRankLevel > rankLockLevel;
						rankLockUI.SetActive(rankLock);
						Sprite tempSprite = Resources.Load<Sprite>("league" + rankLockLevel);
						rankLockUI.GetComponent<Image>().sprite = tempSprite;
						rankLockUI.GetComponent<Image>().SetNativeSize();
						mIsUnlocked = !rankLock;
					}
					else
					{
						mLockekObj.SetActive(true);
					}
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
		}

		public void OnPointerClick1(PointerEventData eventData)
		{ 
		}

		/// <summary>
		/// Broadcasts the selection so every item of the same category updates its highlight in
		/// ItemButtonSelectedEvent, then passes the press on to the drag tool.
		/// </summary>
		public void OnPointerDown (PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
		
			gameData.destroyGes.Dispatch();

			itemSelectSignal.Dispatch(makeupAssetData);
			gameMakeupDragToolView.OnPointerDown(eventData);
		}


		public void OnPointerUp(PointerEventData eventData)
		{	
			// Shows the image in the drag tool's clone under the sibling "changeImage" again; a
			// horizontal drag hides it.
			transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
			gameMakeupDragToolView.OnPointerUp(eventData);
			if(!isDraged && !mIsUnlocked)
			{
				eventsys.enabled = false;
				eventsys.enabled = true;
				gameMakeupDragToolView.OnEndDrag(eventData);
				// Unlock flow: the rewarded-video popup when that lock applies and an ad is ready;
				// otherwise the rank store when rank-locked; otherwise the masked mini store.
				if (useRvLock && mIsRvReady)
				{
					// In debug mode the popup result is applied at once. Otherwise
					// RewardResultEvent subscribes before the ad request, so the result is caught,
					// and it unsubscribes itself when the result arrives.
					StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool success) =>
						{
							if (isDebugMode)
							{
								pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
								RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
							}
							else
							{
								pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
								rewardAdResultSignal.AddListener(RewardResultEvent);
								requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
							}
						}));
				}
				else if (useRankLock && rankLock)
				{
					// Set before the popup opens, so the rank store can read the required level.
					gameData.rankStoreLimitIndex = rankLockLevel;
					GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
				}
				else
				{
					GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
				}
			}
			else
			{
				isDraged = false;
			}
		}
		/// <summary>
		/// The start position and time serve both to classify the direction and to compute the
		/// fling velocity in OnEndDrag.
		/// </summary>
		public void OnBeginDrag (PointerEventData eventData)
		{
			dragDir = DragDirection.None;
			
			startDragPos = eventData.position;
			startTime = Time.time;
			
			gameMakeupDragToolView.OnBeginDrag(eventData);
		}

		public void OnDrag (PointerEventData eventData)
		{
			switch (dragDir)
			{
			case DragDirection.None:
				Vector2 offset = eventData.position - startDragPos;
				
				//计算此次拖动方向
				if (Vector2.SqrMagnitude(offset) > 4)
				{
					float angle = Mathf.Atan2(Mathf.Abs(offset.y), Mathf.Abs(offset.x)) * Mathf.Rad2Deg;
					dragDir = (angle > dragAngel) ? DragDirection.Vertical : DragDirection.Horizontal;
				}
				break;

			// On a locked item, a horizontal drag ends the drag and runs the same unlock flow as a
			// release.
			case DragDirection.Horizontal:
				if (!mIsUnlocked)
				{
					eventsys.enabled = false;
					eventsys.enabled = true;
					OnEndDrag(eventData);
					if (useRvLock && mIsRvReady)
					{
						StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool success) =>
							{
								if (isDebugMode)
								{
									pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
									RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
								}
								else
								{
									pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
									rewardAdResultSignal.AddListener(RewardResultEvent);
									requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
								}
							}));
					}
					else if (useRankLock && rankLock)
					{
						gameData.rankStoreLimitIndex = rankLockLevel;
						GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
					}
					else
					{
						GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
					}
				}
				else
				{
					// Hides the tool image while the drag tool follows the pointer; OnEndDrag and
					// OnPointerUp show it again.
					transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = false;
					gameMakeupDragToolView.OnDrag(eventData);
				}
				break;

			case DragDirection.Vertical:
				// This item takes the drag events itself, so vertical drags move the ScrollRect by
				// hand.
				SetScrollData(eventData);
				break;
			}
		}

		public void OnEndDrag (PointerEventData eventData)
		{
			gameMakeupDragToolView.OnEndDrag(eventData);
			
			// The fling velocity is the total displacement divided by the elapsed time; for
			// example, 300 units in 0.5 s gives 600 per second, on both axes.
			if (dragDir == DragDirection.Vertical)
			{
				float tempTime = Time.time;
				scrollRect.velocity = (eventData.position - startDragPos)/(tempTime-startTime) * 1.0f;
			}
			
			transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
			dragDir = DragDirection.None;
			scrollRect.movementType = ScrollRect.MovementType.Elastic;
		}


		/// <summary>
		/// Turns a pointer delta in screen pixels into canvas units, divides by the scrollable
		/// extent, then halves the result. Example: a 20 px delta on a 1536 px screen with a 768
		/// canvas gives 10 units; a grid of 1768 leaves an extent of 1000, so the position moves by
		/// 0.005. The grid must be taller than the canvas.
		/// </summary>
		private void SetScrollData(PointerEventData eventData)
		{
			float offsetV = eventData.delta.y / Screen.height * uiCanvasScalerHeight / (uiGridHeight - uiCanvasScalerHeight);
			scrollRect.verticalNormalizedPosition += offsetV * 0.5f;
		}
		/// <summary>
		/// Uses a ScrollRect on an ancestor, else the one three levels up. The grid height comes
		/// from an ancestor GridLayoutGroup, else from the first one under the grandparent.
		/// </summary>
		void InitUiData()
		{
			scrollRect = GetComponentInParent<ScrollRect>();
			if (scrollRect == null)
			{
				scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
			}

			uiCanvasScalerHeight = (GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetHeight());

			if (GetComponentInParent<GridLayoutGroup>() == null)
			{
				uiGridHeight = transform.parent.parent.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
			}
			else
			{
				uiGridHeight = GetComponentInParent<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
			}
		}
		/// <summary>
		/// Every item listens to the same result signal, so results for other assets are ignored.
		/// On success, the effect is spawned as a child at a fixed scale, and the asset is recorded
		/// so that InitLoackStatus treats it as unlocked. The refresh and the unsubscribe happen
		/// whether or not the ad succeeded.
		/// </summary>
		private void RewardResultEvent(bool pResult, GameElementData pData)
		{
			if (pData.key != makeupAssetData.targetAssetId)
			{
				return;
			}
			
			if (pResult)
			{
				if (getFreeEffect != null) 
				{
					GameObject tempEffect = (GameObject)GameObject.Instantiate(getFreeEffect);
					tempEffect.transform.SetParent(this.transform);
					tempEffect.transform.localPosition = Vector3.zero;
					tempEffect.transform.localEulerAngles = Vector3.zero;
					tempEffect.transform.localScale = new Vector3(160f, 130f, 1.0f);
				}
				gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
			}
			
			refreshRvSignal.Dispatch();
			rewardAdResultSignal.RemoveListener(RewardResultEvent);
		}
		
		/// <summary>
		/// Puts the main texture of the first material into the "_DetailTex3" slot and unloads the
		/// texture it replaces. lastPaintingData is set before the material loads, so it changes
		/// even when the texture is null.
		/// </summary>
		void AddPaintingImage()
		{
			if (makeupAssetData.AssetsHolder.materialHolderList == null || makeupAssetData.AssetsHolder.materialHolderList.Count < 1) return;
			
			requestAnimSignal.Dispatch(dressController.mCharacterController.selfCharacterName, MengedByAnimId.Play);
			
			gameData.lastPaintingData = makeupAssetData.targetAssetId;
			Texture originTexture = targetMeshRender.material.GetTexture("_DetailTex3");
			
			Material tempMaterial = Resources.Load(makeupAssetData.AssetsHolder.materialHolderList[0].materialPath, typeof(Material)) as Material;
			Texture currentTexture = tempMaterial.mainTexture;
			
			if(currentTexture == null) return;
			
			targetMeshRender.material.SetTexture("_DetailTex3", currentTexture);
			
			if(originTexture != null) Resources.UnloadAsset(originTexture);

			// The two record lists are parallel and share indexes. Removing the same index from
			// both keeps the pairs aligned, and re-adding moves this category to the end, so each
			// category appears at most once.
			if(gameData.MakeupToolsRecordList.Contains(makeupAssetData.targetCategoryType))
			{
				int index = gameData.MakeupToolsRecordList.IndexOf(makeupAssetData.targetCategoryType);
				gameData.MakeupToolsRecordList.Remove(makeupAssetData.targetCategoryType);
				gameData.MakeupToolsRecordNameList.RemoveAt(index);
			}
			gameData.MakeupToolsRecordNameList.Add(makeupAssetData.targetAssetId);
			gameData.MakeupToolsRecordList.Add(makeupAssetData.targetCategoryType);

		}

		/// <summary>
		/// Empties the texture slot and removes this category's pair from both record lists.
		/// </summary>
		void RemovePaintingImage()
		{
			gameData.lastPaintingData = string.Empty;
			Texture originTexture = targetMeshRender.material.GetTexture("_DetailTex3");
			targetMeshRender.material.SetTexture("_DetailTex3", null);
			if(originTexture != null) Resources.UnloadAsset(originTexture);
			
			if(gameData.MakeupToolsRecordList.Contains(makeupAssetData.targetCategoryType))
			{
				int index = gameData.MakeupToolsRecordList.IndexOf(makeupAssetData.targetCategoryType);
				gameData.MakeupToolsRecordList.Remove(makeupAssetData.targetCategoryType);
				gameData.MakeupToolsRecordNameList.RemoveAt(index);
			}
		}

		/// <summary>
		/// Reacts only to selections in this item's category. The first time an asset is selected,
		/// it sends a star signal with the count for the scene number, using 7 for lock-by-default
		/// assets and 5 otherwise, and records the asset in changedDress so the signal is not sent
		/// again. It then aims the camera and applies the texture.
		/// </summary>
		void ItemSelectedEvent(TallenorAssetData pTargetAssetData)
		{
            //根据该item的CategoryType和传过来的CategoryType进行判断
			if(pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType)
			{
				return;
			}
			
			mIsSelect = (pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId);
			mSelectObj.SetActive(mIsSelect);

			if(!mIsSelect) return;

			if(!dressController.changedDress.Contains(makeupAssetData.targetAssetId))
			{
				int num = 0;
				if (makeupAssetData.lockDefault)
				{
					switch(gameRecord.makeupSceneTimes)
					{
					case 1:
						num = RVstarVale[0];
						break;
						
					case 2:
						num = RVstarVale[1];
						break;
						
					case 3:
						num = RVstarVale[2];
						break;
						
					default:
						num = RVstarVale[3];
						break;
					}
					mGenerateStarSingal.Dispatch(7, num);
				}
				else
				{
					switch(gameRecord.makeupSceneTimes)
					{
					case 1:
						num = starVale[0];
						break;
						
					case 2:
						num = starVale[1];
						break;
						
					case 3:
						num = starVale[2];
						break;
						
					default:
						num = starVale[3];
						break;
					}
					mGenerateStarSingal.Dispatch(5, num);
				}
				dressController.changedDress.Add(makeupAssetData.targetAssetId);
			}
			
			// The camera moves to the category position over 0.3 s with ease-out, while the field
			// of view changes at once.
			LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
			Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);

			dressController.mCurCharacterController.MakeCharacterFaceToCamera(null, null);
			AddPaintingImage();
		}
		
		/// <summary>
		/// The drag tool is set up only by the selected item, but every item of the matching
		/// category starts the same camera tween.
		/// </summary>
		void ItemButtonSelectedEvent(TallenorAssetData pTargetAssetData)
		{
			//根据该item的CategoryType和传过来的CategoryType进行判断
			if(pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType)
			{
				return;
			}
			
			mIsSelect = (pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId);
			mSelectObj.SetActive(mIsSelect);

			if(mIsSelect)
			{
				initMakeupDragToolSignal.Dispatch(makeupAssetData);
			}

			LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
			Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
		}
		
		public void closeSelect()
		{
		}
	}
}
