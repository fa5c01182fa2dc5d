/*
 * Runs one slot of the designed dance sequence, bound to entries in gameData arrays by
 * targetIndex. InitItemEvent fills the slot with a move's texture and animation index and makes it
 * current, and setDanceItemListItemDataSignal refills or clears it from designDanceDataArray.
 * During the DesignDance step a filled, unlocked slot can be dragged: it is reparented under
 * targetDragParent and follows the pointer. On release, drags longer than 50 pixels go to
 * CheckChangeDanceListItemData, and the slot snaps back to where it was registered. Lock state
 * depends on two purchases and is rechecked on refreshRvSignal.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using StrangeIoC.scripts.view;

namespace TabTale.Zenmenia
{
	public class DesignDanceListItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get;set; }
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
		[Inject]
		public ProcessDanceStepSignal processDanceStepSignal { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }
		[Inject]
		public StoreData storeData { get; set; }

		public GameObject lockEffectObj;
		public GameObject tipEffectObj;
		public GameObject selectEffectObj;
		public GameObject deleteButton;
		public GameObject targetDragParent;

		/// <summary>
		/// Parent and local position are captured in OnRegister, before any drag reparents the
		/// slot, and MoveTargetObj uses them to put it back.
		/// </summary>
		private GameObject targetRecordParent = null;
		private Vector3 recordPos = Vector3.zero;

		/// <summary>
		/// Offset in the slot's own local space, applied after the slot is moved under the pointer.
		/// </summary>
		public Vector3 offsetPos = Vector3.zero;

		[SerializeField]
		private int targetIndex = 0;
		/// <summary>
		/// A value of -1 marks an empty slot; otherwise it is the animation index written into
		/// designDanceDataArray.
		/// </summary>
		private int targetAnimIndex = -1;

		[SerializeField]
		private bool isLocked = false;
		public bool neverLocked = false;
		private bool isTipShow = false;
		private Vector2 startDragPos = Vector2.zero;

		private Camera uiCamera;

		/// <summary>
		/// True only while the slot holds a move, so drag handlers ignore empty slots.
		/// </summary>
		private bool isInit = false;

		public GameObject imageShield;

		public bool IsLocked
		{
			get
			{
				return isLocked;
			}
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			gameData.initDanceListItemSignal.AddListener(InitItemEvent);
			gameData.curDanceListSelectSignal.AddListener(ProcessDanceListItemSelectedEvent);
			gameData.curDanceListSelectByIndexSignal.AddListener(ProcessDanceListItemSelectByIndexEvent);
			gameData.setDanceItemListItemDataSignal.AddListener(ProcessDanceListItemChangeEvent);
			processDanceStepSignal.AddListener(ProcessDanceStepEvent);

			// GetComponentInParent also checks this object; the camera found converts pointer
			// positions to world space.
			uiCamera = GetComponentInParent<Camera>();
			// These objects, lockEffectObj and targetDragParent are used without null checks, so
			// they must be assigned.
			tipEffectObj.SetActive(false);
			selectEffectObj.SetActive(false);
			deleteButton.SetActive(false);

			targetRecordParent = transform.parent.gameObject;
			recordPos = transform.localPosition;

			refreshRvSignal.AddListener(InitLoackStatus);
			InitLoackStatus();

			Init();
		}

		protected override void OnUnRegister()
		{
			gameData.initDanceListItemSignal.RemoveListener(InitItemEvent);
			gameData.curDanceListSelectSignal.RemoveListener(ProcessDanceListItemSelectedEvent);
			gameData.curDanceListSelectByIndexSignal.RemoveListener(ProcessDanceListItemSelectByIndexEvent);
			gameData.setDanceItemListItemDataSignal.RemoveListener(ProcessDanceListItemChangeEvent);
			refreshRvSignal.RemoveListener(InitLoackStatus);
			processDanceStepSignal.RemoveListener(ProcessDanceStepEvent);
			base.OnUnRegister();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if(gameData.curDanceStep != DanceStep.DesignDance)
			{
				return;
			}

			if(imageShield != null)
			{
				imageShield.SetActive(true);
			}
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);

			// A locked slot opens the store limited to DanceTime instead of starting a drag.
			if(isLocked)
			{
				gameData.LimitShowSceneProductId = GameProductID.DanceTime;
				gameData.isLimitShowScene = true;
				GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
				return;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(gameData.curDanceStep != DanceStep.DesignDance)
			{
				return;
			}

			if(imageShield != null)
			{
				imageShield.SetActive(false);
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if(gameData.curDanceStep != DanceStep.DesignDance)
			{
				return;
			}

			if(isLocked || !isInit) return;
			tipEffectObj.SetActive(false);
			deleteButton.SetActive(false);
			selectEffectObj.SetActive(false);
			startDragPos = eventData.position;
			transform.SetParent(targetDragParent.transform);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if(gameData.curDanceStep != DanceStep.DesignDance)
			{
				return;
			}

			if(isLocked || !isInit) return;
			MoveTargetObj(eventData.position);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if(gameData.curDanceStep != DanceStep.DesignDance)
			{
				return;
			}

			if(isLocked || !isInit) return;

			// The squared distance 2500 is a 50-pixel threshold: a (30,40) move gives 2500 and
			// counts as a tap, while (40,40) gives 3200 and is handled as a drop.
			if(Vector2.SqrMagnitude(eventData.position - startDragPos) > 2500)
			{
				gameData.CheckChangeDanceListItemData(uiCamera, targetIndex, this.transform);
				gameData.checkDesignDanceOverSignal.Dispatch();
			}
			// The slot always snaps back, and the highlights are then refreshed for the current
			// index.
			MoveTargetObj(eventData.position, true);
			ProcessDanceListItemSelectedEvent(gameData.curDanceListIndex);
		}

		private void MoveTargetObj(Vector2 pScreenPos, bool pReset = false)
		{
			if(pReset)
			{
				transform.SetParent(targetRecordParent.transform);
				transform.localPosition = recordPos;
				return;
			}

			// The Vector2 becomes a point with z 0 before conversion.
			Vector3 worldPostion = uiCamera.ScreenToWorldPoint(pScreenPos);
			transform.position = worldPostion;
			// TransformPoint applies offsetPos with the slot's own rotation and scale.
			transform.position = transform.TransformPoint(offsetPos);
		}

		/// <summary>
		/// A locked or empty slot writes -1 and clears its advanced flag. The slot always registers
		/// its transform, and an unlocked slot adds its index to listAvailableDanceItem once;
		/// nothing here removes it.
		/// </summary>
		private void Init()
		{
			gameData.designDanceDataArray[targetIndex] = (isLocked || !isInit) ? -1 : targetAnimIndex;
			gameData.designDanceAdvancedArray[targetIndex] = (isLocked || !isInit) ? false : gameData.designDanceAdvancedArray[targetIndex];
			gameData.danceListItemPosArray[targetIndex] = this.transform;

			if(!isLocked && !gameData.listAvailableDanceItem.Contains(targetIndex))
			{
				gameData.listAvailableDanceItem.Add(targetIndex);
			}
		}

		private void InitItemEvent(int pTargetIndex, Texture2D pTexture, int pIndex, bool pIsAdvanced)
		{
			if(pTargetIndex != targetIndex)
			{
				return;
			}

			if(isLocked)
			{
				gameData.LimitShowSceneProductId = GameProductID.DanceTime;
				gameData.isLimitShowScene = true;
				GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
				return;
			}

			// The pivot is at the centre, and SetNativeSize sizes the image to the texture.
			GetComponent<Image>().sprite = Sprite.Create(pTexture, new Rect(0, 0, pTexture.width, pTexture.height), Vector2.one * 0.5f);
			GetComponent<Image>().color = Color.white;
			GetComponent<Image>().SetNativeSize();

			targetAnimIndex = pIndex;

			gameData.designDanceDataArray[targetIndex] = pIndex;
			gameData.designDanceAdvancedArray[targetIndex] = pIsAdvanced;
			isInit = true;
			selectEffectObj.SetActive(true);
			deleteButton.SetActive(true);
			// The tip is always shown here because the index was just set; the dispatch then turns
			// the tip off on every other slot.
			gameData.curDanceListIndex = targetIndex;
			tipEffectObj.SetActive(gameData.curDanceListIndex == targetIndex);
			gameData.curDanceListSelectByIndexSignal.Dispatch(gameData.curDanceListIndex);
		}

		/// <summary>
		/// Empty slots only record isTipShow and leave their overlays unchanged.
		/// </summary>
		private void ProcessDanceListItemSelectedEvent(int pTargetIndex)
		{
			isTipShow = (pTargetIndex == targetIndex);

			if(targetAnimIndex < 0) return;

			tipEffectObj.SetActive(isTipShow);
			deleteButton.SetActive(true);
			selectEffectObj.SetActive(true);
		}

		/// <summary>
		/// Only the matching slot writes curDanceListIndex, so a dispatch for an unknown index
		/// clears every tip and leaves the index unchanged.
		/// </summary>
		private void ProcessDanceListItemSelectByIndexEvent(int pSortIndex)
		{
			bool selected = (pSortIndex == targetIndex);
			tipEffectObj.SetActive(selected);
			if(selected)
			{
				gameData.curDanceListIndex = targetIndex;
			}
		}

		/// <summary>
		/// The animation index is read from designDanceDataArray, so the sender must write it
		/// first. A negative value or a null texture clears the slot and forces -1.
		/// </summary>
		private void ProcessDanceListItemChangeEvent(int pTargetIndex, Texture2D pTexture)
		{
			if(targetIndex != pTargetIndex)
			{
				return;
			}

			targetAnimIndex = gameData.designDanceDataArray[pTargetIndex];
			isInit = (targetAnimIndex >= 0);

			if(targetAnimIndex < 0 || pTexture == null)
			{
				gameData.designDanceDataArray[pTargetIndex] = -1;
				GetComponent<Image>().sprite = null;
				GetComponent<Image>().color = Color.clear;
				selectEffectObj.SetActive(false);
				deleteButton.SetActive(false);
				tipEffectObj.SetActive(false);
				isInit = false;
				return;
			}

			GetComponent<Image>().sprite = Sprite.Create(pTexture, new Rect(0, 0, pTexture.width, pTexture.height), Vector2.one * 0.5f);
			GetComponent<Image>().color = Color.white;
			GetComponent<Image>().SetNativeSize();
			selectEffectObj.SetActive(true);
			deleteButton.SetActive(true);
			tipEffectObj.SetActive(gameData.curDanceListIndex == targetIndex);
		}

		/// <summary>
		/// For example, if either UltimateDance or DanceTime is purchased, or neverLocked is set,
		/// the slot is unlocked. Init then republishes this slot's array entries to match.
		/// </summary>
		private void InitLoackStatus()
		{
            isLocked = !(storeData.IsPurchased(GameProductID.UltimateDance) || storeData.IsPurchased(GameProductID.DanceTime));
			if(neverLocked)
			{
				isLocked = false;
			}

			lockEffectObj.SetActive(isLocked);
			Init();
		}

		/// <summary>
		/// Empty slots ignore step changes, and any step other than these two leaves the overlays
		/// unchanged.
		/// </summary>
		private void ProcessDanceStepEvent(DanceStep pStep)
		{
			if(!isInit) return;

			bool isCur = gameData.curDanceListIndex == targetIndex;
			switch(pStep)
			{
			case DanceStep.PlayDance:
				tipEffectObj.SetActive(false);
				selectEffectObj.SetActive(false);
				deleteButton.SetActive(false);
				break;
			case DanceStep.DesignDance:
				tipEffectObj.SetActive(isCur);
				selectEffectObj.SetActive(true);
				deleteButton.SetActive(true);
				break;
			}
		}
	}
}
