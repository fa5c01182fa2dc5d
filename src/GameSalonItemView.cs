/*
 * Drives one selectable tile in the hair salon list, holding either a hair style or a hair colour
 * depending on the serialized type. Init receives the item data, loads the icon, marks the tile
 * selected if it matches the selection stored in GameData, and then works out whether the tile is
 * locked. A click on a locked tile leads to a rewarded-video offer or a store popup. A click on an
 * unlocked tile writes the choice into GameData and dispatches signals, so every tile refreshes
 * its highlight and style tiles recolour. Rewarded-video results and the shared refresh signal
 * re-run the lock check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;

public class GameSalonItemView : GameView, IPointerDownHandler, IPointerClickHandler
{
	public SalonItemType type;
	public SalonItemData itemData;
	public GameObject mLockekObj;

	public GameObject mGetFreeObj;
	/// <summary>
	/// Set by InitLoackStatus; OnPointerClick uses it to choose between the unlock flow and
	/// selection.
	/// </summary>
	private bool mIsUnlocked;
	public GameObject mSelectObj;
	public Image mTargetImage;
	/// <summary>
	/// Set by InitButtonSelectStatus and ItemButtonSelectEvent. InitLoackStatus also treats a
	/// selected locked item as unlocked, so the selection must be computed first.
	/// </summary>
	private bool mIsSelect;
	/// <summary>
	/// Refreshed only on the rewarded-video lock path. It is true when ads may be shown and the
	/// plugin reports a video loaded.
	/// </summary>
	private bool mIsRvReady = false;
	[Inject]
	public RequestAssetIconSignal requestIconSignal { get; set; }
	[Inject]
	public ResultAssetIconSignal resultIconSignal{ get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel{ get; set; }

	[Inject]
	public GameData gameData{ get; set; }

	[Inject]
	public IRewardedAds rewardedAds{ get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal {get;set;}

	[Inject]
	public RequestRewardedAdsSignal requestRvSignal{ get; set;}

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal{ get; set;} 

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
	public GameMainController mainController { get; set; }


	/// <summary>
	/// Hides all lock overlays until Init runs InitLoackStatus, and subscribes to the selection and
	/// refresh signals that OnUnRegister removes again.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.mSelectItemSignal.AddListener (ItemButtonSelectEvent);
		refreshRvSignal.AddListener (InitLoackStatus);
		mLockekObj.SetActive (false);
		mGetFreeObj.SetActive (false);
		rankLockUI.SetActive (false);
		mSelectObj.SetActive (mIsSelect);
	}
	/// <summary>
	/// Besides undoing the OnRegister subscriptions, drops the hair-colour listener that Init adds
	/// only for style tiles, then asks Unity to unload assets that are no longer referenced.
	/// </summary>
	protected override void OnUnRegister ()
	{
		getFreeEffect = null;
		gameData.mSelectItemSignal.RemoveListener (ItemButtonSelectEvent);
		refreshRvSignal.RemoveListener (InitLoackStatus);
		if (type == SalonItemType.HairType)
			gameData.mChangeHairTypeColorSignal.RemoveListener (ChangeHairTypeColor);
		base.OnUnRegister ();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Gives feedback on press only: plays the click sound and dispatches the hide signal with 1,
	/// before any lock or selection logic in OnPointerClick runs.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData) 
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
		gameData.hideFeedTipHandSignal.Dispatch(1);

	}


	/// <summary>
	/// Listener for the colour-selection signal; Init subscribes it only on style tiles. With
	/// ChangeColorSpecial the tile swaps to a separate material named iconName, underscore,
	/// colorIndex, so iconName "hair_a" with colorIndex 2 loads "hair_a_2". Otherwise it keeps or
	/// reloads the base material and tints it through the _Discolor property with the chosen
	/// colour.
	/// </summary>
	private void ChangeHairTypeColor(SalonItemData data)
	{
		if (type == SalonItemType.Color)
			return;
		Material curMaterial = mTargetImage.material;
		if (data.ChangeColorSpecial)
		{
			string type = itemData.iconName+"_"+data.colorIndex;
			// Reloads only when the current material's name differs, then resizes the rect to the
			// new main texture.
			if (!curMaterial.name.Equals (type))
			{
				Material materialObj = Instantiate (Resources.Load(type, typeof(Material))) as Material;
				mTargetImage.material= materialObj;
				mTargetImage.GetComponent<RectTransform>().SetSize(new Vector2(mTargetImage.mainTexture.width, mTargetImage.mainTexture.height));
			}
		}
		else 
		{
			if (!curMaterial.name.Equals (itemData.iconName))
			{
				string type = itemData.iconName;
				Material materialObj = Instantiate (Resources.Load(type, typeof(Material))) as Material;
				mTargetImage.material= materialObj;
				mTargetImage.GetComponent<RectTransform>().SetSize(new Vector2(mTargetImage.mainTexture.width, mTargetImage.mainTexture.height));
			}
			mTargetImage.material.SetColor ("_Discolor", data.color);
		}
	}

	/// <summary>
	/// For a locked tile with a rewarded-video lock and a loaded video, a confirm popup runs. In
	/// debug mode the reward result is applied directly; otherwise the tile listens for the ad
	/// result before requesting the video keyed by iconName. A rank-locked tile opens the rank
	/// store. Any other locked tile opens the mini store, including a video-locked tile with no
	/// video ready. Unlocked, unselected tiles store themselves as the current selection.
	/// </summary>
	public void OnPointerClick (PointerEventData eventData)
	{
		if (!mIsUnlocked )
		{
			if (useRvLock && mIsRvReady) {
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                {
                    if (isDebugMode)
                    {
                        pluginManager.LogEvent("Video_Clicked", "Clicks", string.Format("{0}_{1}", "Hair", rvValue));
                        RewardResultEvent(success, new GameElementData(GameElementType.State, itemData.iconName, 0));
                    }
                    else
                    {
                        pluginManager.LogEvent("Video_Clicked", "Clicks", string.Format("{0}_{1}", "Hair", rvValue));
                        rewardAdResultSignal.AddListener(RewardResultEvent);
                        requestRvSignal.Dispatch(new GameElementData(GameElementType.State, itemData.iconName, 0));
                    }
                }));
				return;
			} 
			if(useRankLock && rankLock){
				// The rank store reads this index to know which level the item needs.
				gameData.rankStoreLimitIndex = rankLockLevel;
				GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
			}else{
				GameMainController.Instance.ShowPopup ("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
			}
			return;
		}
		if (mIsSelect)
			return;
		if (type == SalonItemType.Color)
			gameData.mCurColorSelectData = itemData;
		else if(type == SalonItemType.HairType)
			gameData.mCurHairTypeSelectdata = itemData;
		// Colour tiles broadcast the new colour first, so style tiles recolour their previews
		// before the selection signal updates every tile's highlight.
		if(type == SalonItemType.Color)
			gameData.mChangeHairTypeColorSignal.Dispatch (itemData);
		gameData.mSelectItemSignal.Dispatch ();
		mPayItemAnimationSignal.Dispatch (false);
	}
	/// <summary>
	/// Must run after injection because it subscribes to gameData. For example, a style tile with
	/// Index 3 gets rvValue "hair_style_3" for its analytics labels. InitIcon runs before
	/// InitLoackStatus because the lock check reads mIsSelect, which InitIcon sets.
	/// </summary>
	public void Init(SalonItemData data)
	{
		itemData = data;
		rankLockLevel = data.rankLevel;
		useRankLock = data.useRankLock;
		useRvLock = data.useRvLock;
		if (type == SalonItemType.HairType)
		{
			gameData.mChangeHairTypeColorSignal.AddListener (ChangeHairTypeColor);
			rvValue = "hair_style_" + Index;
		} 
		else if(type == SalonItemType.Color)
		{
			rvValue = "hair_color_" + Index;
		}
		InitIcon ();
		InitLoackStatus();
	}
	/// <summary>
	/// Colour tiles show a sprite. Style tiles clear the sprite and display an instanced copy of
	/// the material, sized to its main texture. Style tiles that have a hairHead image also load
	/// subIconName into it.
	/// </summary>
	private void InitIcon()
	{
		string spritePath = itemData.iconName;
		if (type == SalonItemType.Color)
		{
			Sprite icon = Resources.Load (spritePath, typeof(Sprite)) as Sprite;
			mTargetImage.sprite = icon;
			mTargetImage.color = Color.white;
			mTargetImage.SetNativeSize();
		}
		else
		{
			mTargetImage.sprite = null;
			Material materialObj = Instantiate (Resources.Load(spritePath, typeof(Material))) as Material;
			mTargetImage.material= materialObj;
			mTargetImage.GetComponent<RectTransform>().SetSize(new Vector2(mTargetImage.mainTexture.width, mTargetImage.mainTexture.height));
		}
		if (type == SalonItemType.HairType && hairHead != null)
		{
			spritePath = itemData.subIconName;
			Sprite icon = Resources.Load (spritePath, typeof(Sprite)) as Sprite;
			hairHead.sprite = icon;
			hairHead.color = Color.white;
			hairHead.SetNativeSize();
		}
		InitButtonSelectStatus ();
	}

	/// <summary>
	/// Highlights this tile when its iconName equals the stored selection of the same category.
	/// When there is no stored selection or the item type differs, mIsSelect is left unchanged.
	/// </summary>
	private void InitButtonSelectStatus()
	{
		SalonItemData data = null;
		if (type == SalonItemType.Color)
			data = gameData.mCurColorSelectData;
		else if(type == SalonItemType.HairType)
			data = gameData.mCurHairTypeSelectdata;
		if (data == null)
			return;
		if (data.type != itemData.type)
			return;
		mIsSelect = data.iconName.Equals (itemData.iconName);
		mSelectObj.SetActive (mIsSelect);
	}

	/// <summary>
	/// Also listens to the refresh signal, so it re-runs on every tile whenever any rewarded video
	/// finishes. A never-locked tile is unlocked without touching the overlays. Otherwise a tile
	/// flagged Islock is unlocked by a purchase of targetProductId or by being selected. If it is
	/// still locked, exactly one route applies, checked in this order: rewarded video, rank, or a
	/// plain lock overlay.
	/// </summary>
	private void InitLoackStatus()
	{
		if (isNeverLock) 
		{
			mIsUnlocked = true;
			return;
		}
		mLockekObj.SetActive (false);
		mGetFreeObj.SetActive (false);
		rankLockUI.SetActive (false);
		mIsUnlocked = itemData.Islock ? StoreData.Instance.IsPurchased (targetProductId) || mIsSelect : true;
		if (!mIsUnlocked) 
		{
			if (useRvLock) 
			{
				// A video watched earlier is remembered in gameData under iconName.
				mIsUnlocked = gameData.GetExistRvButtonData (itemData.iconName);
				if (!mIsUnlocked) 
				{
					mIsRvReady = recordStateModel.CanShowAds;
					if (mIsRvReady) 
					{
                        mIsRvReady = pluginManager.RvIsReady;

					}
					if (mIsRvReady) 
					{
						pluginManager.LogEvent ("Video_Available_Impression", "Impression", string.Format ("{0}_{1}", "Hair", rvValue));
					}
					// Shows the free-with-video badge when a video can be played, otherwise the
					// lock icon.
					mLockekObj.SetActive (!mIsRvReady);
					mGetFreeObj.SetActive (mIsRvReady);
				}
			}
			else if (useRankLock) 
			{
				// The tile is locked by rank when the controller's current rank level is greater
				// than the item's rank level. The badge sprite is "league" plus that level, so
				// level 2 loads "league2".
				rankLock = mainController.curRankLevel > rankLockLevel;
				rankLockUI.SetActive (rankLock);
				Sprite sp = Resources.Load<Sprite>("league"+rankLockLevel.ToString());
				rankLockUI.GetComponent<Image> ().sprite = sp;
				rankLockUI.GetComponent<Image> ().SetNativeSize ();
				rankLockUI.transform.localPosition = Vector3.down * 40;
				mIsUnlocked = !rankLock;
			}else{
                mLockekObj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The result signal is not specific to this tile, so results for other keys are ignored. On
	/// success it plays the optional effect and records the iconName as unlocked by video. It then
	/// dispatches the refresh so every tile re-evaluates its lock, and unsubscribes so each request
	/// is handled once.
	/// </summary>
	private void RewardResultEvent(bool pResult, GameElementData pData)
	{
		if (!pData.key.Equals (itemData.iconName))
			return; 
		if (pResult) 
		{
			if (getFreeEffect != null)
			{
				GameObject effect = GameObject.Instantiate<GameObject>(getFreeEffect);
				effect.transform.SetParent(transform);
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localEulerAngles = Vector3.zero;
				effect.transform.localScale = new Vector3(160,130,1);
			}
			gameData.AddRvGetButtonDatas (itemData.iconName);
		}
		refreshRvSignal.Dispatch ();
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}

	/// <summary>
	/// Listener for the selection signal. It applies the same comparison as InitButtonSelectStatus
	/// and runs on every tile after any selection.
	/// </summary>
	private void ItemButtonSelectEvent()
	{
		SalonItemData data = null;
		if (type == SalonItemType.Color)
			data = gameData.mCurColorSelectData;
		else if(type == SalonItemType.HairType)
			data = gameData.mCurHairTypeSelectdata;
		if (data == null)
			return;
		if (data.type != itemData.type)
			return;
		mIsSelect = data.iconName.Equals (itemData.iconName);
		mSelectObj.SetActive (mIsSelect);
	}

	/// <summary>
	/// Set in the inspector; skips all lock checks.
	/// </summary>
	public bool isNeverLock;
	public GameObject getFreeEffect;
	public Image hairHead;
	public int Index;
	public GameObject rankLockUI;
	private bool useRvLock;
	private bool useRankLock;
	private int rankLockLevel;
	private bool rankLock;
	/// <summary>
	/// Product whose purchase unlocks locked items; defaults to the all-items product.
	/// </summary>
	public GameProductID targetProductId = GameProductID.AllItems;
	/// <summary>
	/// Suffix for analytics labels; Init replaces it for style and colour tiles.
	/// </summary>
	private string rvValue = "hair";
}
