/*
 * Drives one row of a ranking list. OnRegister wires the row, avatar, video and name buttons, and
 * OnUnRegister removes them. A row is either the player's own (isMy, filled by setMyRank from the
 * saved rank video and the avatar file) or another entry, filled by SetVideoData from an index
 * into the controller's video list. Clicking an active video clears its new flag, opens the video
 * popup, counts and logs the view, then listens on nameButtonSignal so a later play button or name
 * edit reaches this row. initInfo must run before ResetRankBG, which restores the background that
 * initInfo caches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using LitJson;

	public class RankItemView : GameView {

		public Text mPlayerName;
		public Text mPlayerFans;
		public Text mPlayerShows;
		public GameObject videoButton;
		public Sprite mMyRankItemBG;

		private Sprite mDefaultItemBG;

		/// <summary>
		/// Guards initInfo so the default background is captured only on the first call, before
		/// setMyRank can replace it.
		/// </summary>
		private bool isinit = false;

		public bool isMy = false;//是否是自己的item

		public int fansNum = 0;
		public int rankValue = 0;

		public GameObject avatarButton;//头像按钮

		private Image avatarImage;//头像图片
		private Sprite recordAvatarSprite;//录像时角色头像图片

		public string selfName =string.Empty;

		private RecordVideoData targetVideoData;//当前视频
		/// <summary>
		/// Set to -1 for the own row; only other rows use it to index RankVideoList.
		/// </summary>
		private int targetVideoIndex; //视频是播放列表中第几个

		private Image lineBgImage; //条目背景图

		//当前修改的姓名
		string curCharacterNameString = string.Empty;

		[Inject]
		public GamePluginManager pluginManager {get;set;}
		
		[Inject]
		public GameData	gameData	{get;set;}
		
		[Inject]
		public GameRecordStateModel	recordStateModel	{get;set;}

		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }

		[Inject]
		public GameLoadLevelSignal loadLevelSignal {get;set;}//进入Home界面
		
		[Inject]
		public GameMainController mainController {get;set;}

		[Inject]
		public IModalityManager modalityManager {get;set;}

		[Inject]
		public SoundManager soundManager { get; set; }//播放声音


		protected override void OnRegister () 
		{
			base.OnRegister ();
			
			lineBgImage = gameObject.GetComponent<Image>();
			// The row image starts non-clickable. setMyRank keeps it that way and ResetRankBG
			// turns it back on, which decides whether a tap on the row reaches onVideoButtonClick.
			lineBgImage.raycastTarget = false;
			
			//视频回放按钮
			GetComponent<Button>().onClick.AddListener(onVideoButtonClick);
			if(videoButton == null)
			{
				videoButton = transform.FindChild("Image_Video").gameObject;
			}
			Button videoButtonButton = videoButton.GetComponent<Button>();
			if(videoButtonButton == null)
			{
				videoButtonButton = videoButton.AddComponent<Button>();
			}
			videoButtonButton.transition = Selectable.Transition.None;
			// The row itself and the video icon share onVideoButtonClick, which returns early
			// unless the icon is active.
			videoButtonButton.onClick.AddListener(onVideoButtonClick);


			//personAvatar button 点击按钮, 转到主界面
			if(avatarButton == null)
			{
				avatarButton = transform.FindChild("Image_Avatar_BG").gameObject;

				//关闭图片的点击检测
				GameObject avatarGo = avatarButton.transform.GetChild(0).gameObject;
				// Only when the avatar button is looked up by name is its child image made
				// non-clickable, so taps land on the button.
				avatarGo.GetComponent<Image>().raycastTarget = false;
			}
			Button avatarButtonButton = avatarButton.GetComponent<Button>();
			if(avatarButtonButton == null)
			{
				avatarButtonButton = avatarButton.AddComponent<Button>();
			}
			avatarButtonButton.transition = Selectable.Transition.None;
			avatarButtonButton.onClick.AddListener(onAvatarButtonClickEvent);

			//角色名称按钮
			Button playerNameButton = mPlayerName.GetComponent<Button>();
			if(playerNameButton == null)
			{
				playerNameButton = mPlayerName.gameObject.AddComponent<Button>();
			}
			playerNameButton.transition = Selectable.Transition.None;
			playerNameButton.onClick.AddListener(onPlayerNameClickEvent);

			//头像
			GameObject avatarImageGo = avatarButton.transform.GetChild(0).gameObject;
			avatarImage = avatarImageGo.GetComponent<Image>();
			// Keeps the avatar sprite the prefab came with; it is only cleared in OnUnRegister.
			recordAvatarSprite = avatarImage.sprite;

			//角色名称更改
			gameData.characterNameChangeSingal.AddListener(ProcessCharacterNameChangeEvent);

		}

		protected override void OnUnRegister ()
		{
			
			if(videoButton != null)
			{
				Button videoButtonButton = videoButton.GetComponent<Button>();
				if(videoButtonButton != null)
				{
					videoButtonButton.onClick.RemoveListener(onVideoButtonClick);
				}

				videoButton = null;
			}

			Button rowButton = GetComponent<Button>();
			if(rowButton != null)
			{
				rowButton.onClick.RemoveListener(onVideoButtonClick);
			}
			
			if(avatarButton != null)
			{
				Button homeButtonButton = avatarButton.GetComponent<Button>();
				if(homeButtonButton != null)
				{
					homeButtonButton.onClick.RemoveListener(onAvatarButtonClickEvent);
				}
				
				avatarButton = null;
			}

			//角色名称按钮
			if(mPlayerName != null)
			{
				Button playerNameButton = mPlayerName.gameObject.GetComponent<Button>();
				if( playerNameButton != null)
				{
					// The name button is destroyed rather than just unsubscribed; OnRegister adds
					// a new one if none is found.
					Destroy(playerNameButton);
				}
			}

			recordAvatarSprite = null;
			avatarImage.sprite = null;
			avatarImage = null;

			gameData.characterNameChangeSingal.RemoveListener(ProcessCharacterNameChangeEvent);
			// Removes the subscription that a video click or a name tap may have added.
			nameButtonSignal.RemoveListener (onNameButtonClickEvent);

			base.OnUnRegister ();
		}

		public void initInfo() 
		{
			if(isinit) return;

			isinit = true;

			// Caches the row's original background for ResetRankBG.
			mDefaultItemBG = gameObject.GetComponent<Image>().sprite;
		}

		public void setMyRank()
		{
			//读取自己目前保存的视频
			videoButton.SetActive(false);
			RecordVideoData currentRankVideo = GetRankVideoData();
			// The video icon stays hidden unless a saved rank video exists and CaneShowVideo
			// accepts it. Index -1 marks it as the player's own video.
			if (CaneShowVideo(currentRankVideo))
			{
				targetVideoIndex = -1;
				targetVideoData = currentRankVideo;
				
				if(videoButton != null)
				{
					videoButton.SetActive(true);
				}
				
			}


			//personAvatar button
			avatarButton.GetComponent<Image>().raycastTarget = true;
			//角色名称按钮
			mPlayerName.GetComponent<Text>().raycastTarget = true;

			//条目背景图
			lineBgImage.raycastTarget = false;

			// Together with the raycast changes above, the own row shows the highlight background
			// and takes taps on the avatar and name instead of on the row.
			gameObject.GetComponent<Image>().sprite = mMyRankItemBG;
			mPlayerName.text = gameData.curCharacterName;
			SetNewVideoFlag(false);

			//自己头像
			string iPath = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);
			// The coroutine runs on this component, and ProcessAvatarImageDownload ignores a
			// result that arrives after OnUnRegister cleared avatarImage.
			this.StartCoroutine(pluginManager.ProcessDownloadImage(iPath, ProcessAvatarImageDownload));

		}

		public void ResetRankBG()
		{
			gameObject.GetComponent<Image>().sprite = mDefaultItemBG;

			lineBgImage.raycastTarget = true;

			avatarButton.GetComponent<Image>().raycastTarget = false;
			mPlayerName.GetComponent<Text>().raycastTarget = false;
		}

		//设置视频数据
		public void SetVideoData(int pIndex)
		{
			// Rows marked isMy keep the data set by setMyRank. pIndex must be valid both for the
			// controller's list and for RankVideoList, which onVideoButtonClick writes at the same
			// index.
			if(isMy)
				return;

			targetVideoIndex = pIndex;
			targetVideoData = mainController.GetRecordVideoDataByIndex(pIndex);
			SetNewVideoFlag(targetVideoData.isNew);

			Texture2D originaTexture = Resources.Load<Texture2D>(targetVideoData.avatarImage);
			// Builds a sprite from the whole texture with a centered pivot, then sizes the image
			// to the texture's pixel size.
			avatarImage.sprite = Sprite.Create(originaTexture, new Rect(0, 0, originaTexture.width, originaTexture.height), Vector2.one*0.5f);
			avatarImage.SetNativeSize();
		}

		void onVideoButtonClick() {

			if(videoButton == null || !videoButton.activeSelf)
				return;

			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);

			// Only another player's video is marked seen; because the own row's index is -1, this
			// guard also keeps it from indexing the list.
			if(!isMy && targetVideoData.isNew)
			{
				targetVideoData.isNew = false;
				recordStateModel.RankVideoList[targetVideoIndex] = JsonMapper.ToJson(targetVideoData);
				// Assigning the list to itself makes the property setter run, which the element
				// change above does not do.
				recordStateModel.RankVideoList = recordStateModel.RankVideoList;
				SetNewVideoFlag(targetVideoData.isNew);
			}

			// Remembers which row opened the popup so onNameButtonClickEvent can match it by name.
			gameData.curVideoName = mPlayerName.text;

			//派发视频弹出事件
			gameData.showVideoPopupSignal.Dispatch(targetVideoData);

			//播放计数
			string key = "RankVideoWatchedNum";
			int watchedNum = 1;
			// The first view stores 1; later views read the count and add 1, so a third view logs
			// 3.
			if(!recordStateModel.HasKey(key))
			{
				recordStateModel.SetData(key, 1);
			}
			else
			{
				watchedNum = recordStateModel.GetInt(key) + 1;
				recordStateModel.SetData(key, watchedNum);
			}

			Dictionary<string, object> pData = new Dictionary<string, object>();
			string characgterName = isMy ? "You" : targetVideoData.showName;
			// rankValue is clamped to 1..99 before dividing, giving leagues 1 to 5, while the
			// suffix uses the raw value. For example, rankValue 45 gives league 3 and suffix 6
			// ("_3_6"), and 0 gives league 1 and suffix 1.
			int curLeague = Mathf.Clamp(rankValue, 1, 99) / 20 + 1;
			characgterName += "_" + curLeague + "_" + (rankValue % 20 + 1);
			pData.Add("Character", characgterName);
			pData.Add("Player_League", curLeague);
			pData.Add("Videos_per_User_Count", watchedNum);
			pluginManager.LogEvent("Rank_Watch_Video_Clicked", pData);

			// Each click adds this listener again. It is removed when a different row's name is
			// current at play time, or for the own row after a name edit.
			nameButtonSignal.AddListener(onNameButtonClickEvent);

		}

		void SetNewVideoFlag(bool pHaveNew)
		{
			// The own row never shows the new-video marker, which is the icon's first child.
			pHaveNew = isMy ? false : pHaveNew;
			videoButton.transform.GetChild(0).gameObject.SetActive(pHaveNew);
		}

		void onNameButtonClickEvent(string pName)
		{
			switch(pName) {
				case "VotingStartPlayButton":
					{
						// Only the row whose name the last video click stored plays the popup
						// video; any other listening row unsubscribes.
						if(gameData.curVideoName == mPlayerName.text) 
						{
							gameData.playPopupVideoSignal.Dispatch(null);
						}
						else
						{
							nameButtonSignal.RemoveListener(onNameButtonClickEvent);
						}
					}
					break;
				case "HomeEditNameOk":
					{
						// The name edit applies only to the own row. An empty pending name leaves
						// the name unchanged, but the listener is still removed and the rank UI
						// refreshed.
						if(isMy) {
							if(!string.IsNullOrEmpty(curCharacterNameString)) 
							{
								gameData.curCharacterName = curCharacterNameString;
								mPlayerName.text = gameData.curCharacterName;
							}
							nameButtonSignal.RemoveListener(onNameButtonClickEvent);

							gameData.refreshRankUISignal.Dispatch();
						}
					}
					break;
			}
		}

		void onAvatarButtonClickEvent()
		{
			// Only the own row's avatar leads home, after the parent rank view is told to
			// disappear.
			if(!isMy) return;

			GetComponentInParent<RankPrefabView>().prefabViewDisAppear();

			loadLevelSignal.Dispatch(GameSceneID.Home);
		}

		void ProcessAvatarImageDownload(Texture2D pTex) {
			if(avatarImage == null) {
				return;
			}
			
			avatarImage.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector2.one*0.5f);
			avatarImage.SetNativeSize();
			// After native sizing, the avatar is set to 50 on both axes through SetSize.
			avatarImage.GetComponent<RectTransform>().SetSize(Vector2.one*50);
		}

		void onPlayerNameClickEvent()
		{
			if(!isMy) return;

			// Listening starts before the edit dialog opens, so its OK button name reaches this
			// row.
			nameButtonSignal.AddListener(onNameButtonClickEvent);
			modalityManager.Add (new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.Masked), true, false);
		}

		//当前姓名更改
		void ProcessCharacterNameChangeEvent(string pName) 
		{
			if(!isMy) return;

			// The new name waits here until HomeEditNameOk applies it; only the own row records
			// it.
			curCharacterNameString = pName;

			//保存当前姓名
			recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
		}

		[Inject]
		public	NetworkCheck	networkCheck { get; set; }

		bool CaneShowVideo(RecordVideoData videoData)
		{
			if (videoData == null)
			{
				return false;
			}

			//media lib not login
			if (!networkCheck.HasInternetConnection() && videoData.isPickedSong && videoData.pickedSongInfo.IsSongFromAppleMusic)
			{
				return false;
			}

			return true;
		}

		RecordVideoData GetRankVideoData()
		{
			string videoDataString = recordStateModel.PlayerRankVideo;
			// No saved rank video yields null, which CaneShowVideo turns into a hidden icon.
			if (string.IsNullOrEmpty(videoDataString))
			{
				return null; 
			}

			RecordVideoData data = JsonMapper.ToObject<RecordVideoData>(videoDataString);
			return data;
		}

	}
