/*
 * Drives one makeup item button. The button receives its asset data once through an init signal,
 * shows the item's icon, and works out whether the item is locked, offered for a rewarded video,
 * or free to wear. A tap on a locked item either asks to watch a rewarded video or opens the mini
 * store. A tap on an unlocked item puts it on or takes it off the current character, and stars are
 * awarded the first time an asset is worn. Rewarded-video results arrive through a signal, unlock
 * the asset in game data and trigger a refresh signal that makes every item re-run its lock check.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

namespace TabTale.Zenmenia
{
    public class GameMakeupWearItemView : GameView, IPointerDownHandler, IPointerClickHandler
    {
        public GameObject mLockekObj;
        public GameObject mGetFreeObj;
        public GameObject mSelectObj;

        public Image mTargetImage;

        /// <summary>
        /// Owning this product unlocks the item even when it is locked by default.
        /// </summary>
        public GameProductID targetProductId = GameProductID.AllItems;

        private bool mIsUnlocked;
        private bool mIsRvReady;
        private bool mIsSelect;

        public GameObject getFreeEffect;
        public GameObject rankLockUI;

        /// <summary>
        /// Star rewards are indexed by the makeup scene count: the first, second and third visits
        /// use entries 0 to 2, and any other count, including zero, uses the last entry. RVstarVale
        /// applies to items locked by default.
        /// </summary>
        private int[] starVale = new int[] { 35, 13, 10, 5 };
        private int[] RVstarVale = new int[] { 35, 25, 20, 18 };

        #region strange Register
        [Inject]
        public TallenorAssetData makeupAssetData { get; set; }

        [Inject]
        public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public RequestAssetIconSignal requestIconSignal { get; set; }

        [Inject]
        public UIItemInitFinishedSignal itemInitFinishedSigal { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }
        
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal{ get; set; }
		[Inject]
		public RequestRewardedAdsSignal requestRvSignal{ get; set; }
		[Inject]
		public RewardedAdResultSignal rewardAdResultSignal{ get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginManager { get; set; }
		[Inject]
		public GameRecordStateModel gameRecord { get; set; }
		[Inject]
		public GenerateStarSingal mGenerateStarSingal { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            makeupItemInitSignal.AddListener(this.Init);
            itemSelectSignal.AddListener(this.ItemButtonSelectedEvent);
            // The refresh signal re-runs the lock check on every registered item, so one reward
            // result can change other buttons' badges.
            refreshRvSignal.AddListener (this.InitLoackStatus);

			gameData.CloseSelect.AddListener (this.closeSelect);
            // All badges start hidden until Init sets the lock and selection state.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            mSelectObj.SetActive(false);
            rankLockUI.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            this.getFreeEffect = null;
            this.itemInitFinishedSigal.Dispatch(this.makeupAssetData.targetCategoryType);
            makeupItemInitSignal.RemoveListener(this.Init);
            itemSelectSignal.RemoveListener(this.ItemButtonSelectedEvent);
            refreshRvSignal.RemoveListener (this.InitLoackStatus);
			gameData.CloseSelect.RemoveListener (this.closeSelect);
            base.OnUnRegister();
        }

        /// <summary>
        /// Replaces the injected asset data with the one from the signal, then builds the icon and
        /// lock state. The listener is removed afterwards, so only the first dispatch configures
        /// this button.
        /// </summary>
        private void Init(TallenorAssetData pTargetTallenorAssetData)
        {
            this.makeupAssetData = pTargetTallenorAssetData;

            // 1.init icon
            this.InitIcon();
            this.InitLoackStatus();

            // 2.remove listener
            this.makeupItemInitSignal.RemoveListener(this.Init);
        }

        #region public event
        public void OnPointerClick(PointerEventData eventData)
        {
            gameData.GameOver.Dispatch();
            gameData.destroyGes.Dispatch ();
            
            if (!mIsUnlocked)
            {
				if (mIsRvReady) {
					// The confirm popup runs as a coroutine. In debug mode the reward is granted
					// at once with the given success flag. Otherwise the result listener is
					// attached before the ad request, so the result signal can reach it.
					StartCoroutine(this.pluginManager.ShowWatchRvConfirmPopup(delegate(bool isDebugMode, bool success)
                    {
                        if (isDebugMode)
						{
							this.pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType,makeupAssetData.targetIndex);
                            RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                        }
                        else
                        { 
							this.pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType,makeupAssetData.targetIndex);
							rewardAdResultSignal.AddListener(RewardResultEvent);
							requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                        }
                    }));
				} 
				else 
				{
					// This branch covers a locked item with no video available: ads are off, no
					// video is loaded, or the item sits in a third-position slot. The tap opens
					// the store instead.
					GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
				}
            }
            else
            {
                if (mIsSelect)
                {
                    // Tapping the item that is already worn takes it off.
                    dressController.mCurCharacterController.RemoveClothByClothAssetData(this.makeupAssetData, false);
                }
                else
                {
                    // Stars are awarded only the first time an asset is put on, and its id goes
                    // into changedDress so later taps skip the reward. For example, a
                    // default-locked item on the second visit gets RVstarVale[1] = 25, dispatched
                    // with 7. An unlocked item on the fifth visit gets starVale[3] = 5, dispatched
                    // with 3.
                    if (!dressController.changedDress.Contains(makeupAssetData.targetAssetId))
                    {
                        int starN = 0;
                        if (makeupAssetData.lockDefault)
                        {
							switch (gameRecord.makeupSceneTimes)
							{
							case 1:
								starN = RVstarVale[0];
								break;
							case 2:
								starN = RVstarVale[1];
								break;
							case 3:
								starN = RVstarVale[2];
								break;
							default:
								starN = RVstarVale[3];
								break;
							}
							mGenerateStarSingal.Dispatch(7, starN);
						}else
						{
							switch (gameRecord.makeupSceneTimes)
							{
							case 1:
								starN = starVale[0];
								break;
							case 2:
								starN = starVale[1];
								break;
							case 3:
								starN = starVale[2];
								break;
							default:
								starN = starVale[3];
								break;
							}
							mGenerateStarSingal.Dispatch(3, starN);
						}
						dressController.changedDress.Add(makeupAssetData.targetAssetId);
                    }
                    // The camera moves over 0.3 s and takes this category's field of view before
                    // the character turns to face it and the item is requested.
                    LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
                    Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
                    dressController.mCurCharacterController.MakeCharacterFaceToCamera(null, null);
                    dressController.mCurCharacterController.RequestNewClothByClothAssetData(this.makeupAssetData, false);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
        }
        #endregion

        // init view parameters
        private void InitIcon()
        {
			// With no asset data or no images, the icon stays blank and the selection check at the
			// end is also skipped.
			if (makeupAssetData == null || makeupAssetData.AssetsHolder.imageHolderList.Count < 1) {
				return;
			}

			string path = makeupAssetData.AssetsHolder.imageHolderList [0].imagePath;
			Debug.LogWarning ("------------"+path+"---------"+makeupAssetData.AssetsHolder.iconChangeColor+"-----"+makeupAssetData.targetIndex);
			if (makeupAssetData.AssetsHolder.iconChangeColor) {
				Material mat = Resources.Load (path, typeof(Material)) as Material;
				// The loaded material is copied, so changes to this button's material do not touch
				// the shared asset. The rect then takes the main texture's pixel size.
				mat = Material.Instantiate (mat);
				mTargetImage.material = mat;
				Vector2 size = new Vector2 (mat.GetTexture ("_MainTex").width, mat.GetTexture ("_MainTex").height);
				mTargetImage.GetComponent<RectTransform> ().SetSize (size);
			} else {
				Sprite sprite = new Sprite ();

				Texture2D image = Resources.Load (path, typeof(Texture2D)) as Texture2D;
				// The sprite covers the whole texture with its pivot at the bottom-left corner,
				// and SetNativeSize then sizes the image to it.
				sprite = Sprite.Create (image, new Rect (0, 0, image.width, image.height), Vector2.zero);
				mTargetImage.sprite = sprite;
				mTargetImage.color = Color.white;
				mTargetImage.SetNativeSize ();
			}

            this.InitButtonSelectStatus();
        }

        private void InitButtonSelectStatus()
        {
            if (this.dressController.mCurCharacterController == null)
            {
                return;
            }

            // Compares the asset worn in this item's category with this item. If no character
            // exists or nothing is worn, mIsSelect keeps its previous value.
            TallenorAssetData targetAssetData = this.dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType);
            if (targetAssetData == null)
            {
                return;
            }
            this.mIsSelect = this.dressController.mCurCharacterController.GetDressupStatusRef(this.makeupAssetData.targetCategoryType).targetAssetId == this.makeupAssetData.targetAssetId;
            this.mSelectObj.SetActive(this.mIsSelect);
        }
        private void InitLoackStatus()
        {
            // The item is unlocked when it is not locked by default, when the product is
            // purchased, when a rewarded video for this asset was already watched, or when it is a
            // default dress.
            mIsUnlocked = (!this.makeupAssetData.lockDefault || StoreData.Instance.IsPurchased(targetProductId) || (gameData.GetExistRvButtonData(makeupAssetData.targetAssetId))||gameData.IsDefaultDress(makeupAssetData.targetAssetId));
            if (!mIsUnlocked)
            {
                // A locked item offers a video only if ads may be shown, a video is loaded, and
                // its slot passes the position rule.
                mIsRvReady = recordStateModel.CanShowAds;
                if (mIsRvReady)
				{
                    mIsRvReady = this.pluginManager.RvIsReady;
					int index = transform.parent.GetSiblingIndex();
					// For example, sibling indices 2, 5 and 8 give 3, 6 and 9, so those slots show
					// the lock badge instead.
					if((index+1)%3 == 0)//every third position cannot offer a rewarded video
					{
						mIsRvReady = false;
					}
                }
                if (mIsRvReady)
                {
					this.pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType,makeupAssetData.targetIndex);
                }
                // While the item is locked, exactly one of the lock and get-free badges is
                // visible.
                mLockekObj.SetActive(!this.mIsRvReady);
                mGetFreeObj.SetActive(this.mIsRvReady);
            }
            else
            {
                mLockekObj.SetActive(false);
                mGetFreeObj.SetActive(false);
            }
        }
        private void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // Every item waiting for a result hears the same signal. A result for another asset is
            // ignored, and this listener stays attached.
            if (pData.key != this.makeupAssetData.targetAssetId) return;
            if (pResult)
            {
				// create a effect to indicate reward success
				if(this.getFreeEffect != null){
					GameObject rewardEffect = GameObject.Instantiate(getFreeEffect) as GameObject;
					rewardEffect.transform.SetParent(this.transform);
					rewardEffect.transform.localPosition = Vector3.zero;
					rewardEffect.transform.localEulerAngles = Vector3.zero;
					rewardEffect.transform.localScale = new Vector3(160,130,1);
				}

				// Recording the asset makes the lock check treat it as unlocked from now on.
				gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);

            }
			// Sent on success and failure alike, so every item rechecks its lock and video
			// availability.
			refreshRvSignal.Dispatch();//refresh all

			rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        private void ItemButtonSelectedEvent(TallenorAssetData pTargetAssetData)
        {
            // Only items of the selected category react. Within that category only the matching
            // asset shows the highlight, and any other item clears it.
            if (pTargetAssetData.targetCategoryType != this.makeupAssetData.targetCategoryType) return;
            this.mIsSelect = pTargetAssetData.targetAssetId == this.makeupAssetData.targetAssetId;
            this.mSelectObj.SetActive(this.mIsSelect);
        }
		private void closeSelect()
		{
		}
	}
}
