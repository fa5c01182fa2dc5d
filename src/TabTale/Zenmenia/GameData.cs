using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's shared state for the running session (what is saved lives in
    /// GameRecordStateModel): the current scene, the scene switch in progress, the day's dress
    /// codes and the tutorial's progress.
    /// </summary>
    public class GameData
    {
        public static GameData Instance { get; private set; }

        public GameData()
        {
            Instance = this;
        }

        #region scenes

        public GameSceneID CurSceneID = GameSceneID.CoverPage;
        public GameSceneID lastSceneId = GameSceneID.None;

        /// <summary>The scenes left so far, each once; rate-us is asked after one of them.</summary>
        public List<GameSceneID> RateusSceneList = new List<GameSceneID>();

        /// <summary>Dispatched with the target just before the current scene is left; a listener
        /// that needs time sets delayEndScene and clears it when done.</summary>
        public Signal<GameSceneID> endSceneSignal = new Signal<GameSceneID>();
        public bool delayEndScene;
        public bool GameSceneIsSwitching;

        /// <summary>The scene that the host loads for a scene id.</summary>
        public string GetSceneName(GameSceneID pSceneID)
        {
            return pSceneID.ToString();
        }

        public EnteySceneClickType ClickEnteySceneType = EnteySceneClickType.From_Other;
        public int clickNumVbutton;
        public PopupStatus curMapPopupStatus = PopupStatus.none;

        #endregion

        #region dress codes

        static readonly string[] DressCodeProperties = { "Elegant", "Sporty", "Cute", "Rock", "Glamorous", "Casual" };

        public string CurMasterProperty = string.Empty;
        public string CurDeputyProperty = string.Empty;

        /// <summary>Picks the day's two dress codes, never the same one twice.</summary>
        public void RandromPropertys()
        {
            int master = Random.Range(0, DressCodeProperties.Length);
            int deputy = (master + Random.Range(1, DressCodeProperties.Length)) % DressCodeProperties.Length;
            CurMasterProperty = DressCodeProperties[master];
            CurDeputyProperty = DressCodeProperties[deputy];
        }

        #endregion

        #region guide

        /// <summary>The tutorial's steps; the guide is over once the saved index passes the last.</summary>
        public List<GuideInfo> guideInfos = GuideSteps();

        public int GuideNum
        {
            get { return guideInfos.Count; }
        }

        public bool isGuideOver(int pGuideIndex)
        {
            return pGuideIndex >= GuideNum;
        }

        #endregion

        #region Cover page

        /// <summary>Set once the player pressed Start on the cover page.</summary>
        public bool GamePlayStarted;

        /// <summary>Whether rate-us may still be asked this session; its popup clears it.</summary>
        public bool isCanShowRateUs = true;

        List<List<CrewRoleData>> m_CrewGroupsList;
        string[] m_MentorDress;

        /// <summary>The crews to dance with, from DB/CrewConfig; choosing the last one means
        /// dancing without a crew.</summary>
        public List<List<CrewRoleData>> crewGroupsList
        {
            get
            {
                LoadCrewConfig();
                return m_CrewGroupsList;
            }
        }

        /// <summary>The clothes that the mentor wears, from DB/CrewConfig.</summary>
        public string[] GetMentorDressInfo
        {
            get
            {
                LoadCrewConfig();
                return m_MentorDress;
            }
        }

        void LoadCrewConfig()
        {
            if (m_CrewGroupsList != null)
            {
                return;
            }
            LitJson.JsonData config = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/CrewConfig").text);
            m_CrewGroupsList = LitJson.JsonMapper.ToObject<List<List<CrewRoleData>>>(config["crewGroups"].ToJson());
            m_MentorDress = LitJson.JsonMapper.ToObject<string[]>(config["mentorDress"].ToJson());
        }

        #endregion

        #region Stores, in-app purchases and rewarded video

        /// <summary>The store's god and reset buttons belong to test builds; this is not one.</summary>
        public const bool TestMode = false;

        /// <summary>The product whose lock sent the player from the dance or show scene to the
        /// mini store, which then offers it.</summary>
        public GameProductID LimitShowSceneProductId;

        /// <summary>The rank (from 1) that a rank-locked item needs; the rank store shows it.</summary>
        public int rankStoreLimitIndex;

        public DanceStep curDanceStep = DanceStep.None;
        public int styleScore;
        public int fitnessScore;
        public int danceScore;

        /// <summary>Dispatched when a training hat is tapped, to close the hat tip.</summary>
        public Signal CloseHatTip = new Signal();

        /// <summary>Carries the training hat that an unlocked hat button chose.</summary>
        public Signal<CCButton> ChooseHat = new Signal<CCButton>();

        /// <summary>The items unlocked by a watched rewarded ad in this session.</summary>
        private List<string> rvGetButtonDatas = new List<string>();

        public void AddRvGetButtonDatas(string pKey)
        {
            if (!rvGetButtonDatas.Contains(pKey))
            {
                rvGetButtonDatas.Add(pKey);
            }
        }

        public bool GetExistRvButtonData(string pKey)
        {
            return rvGetButtonDatas.Contains(pKey);
        }

        #endregion

        #region Dance design

        /// <summary>The routine has eight slots.</summary>
        private const int DanceListItemCount = 8;

        /// <summary>A move dropped within this distance (in UI units) of a slot lands in it.</summary>
        private const float DanceListItemDropDistance = 100f;

        /// <summary>The move in each slot of the routine; -1 marks an empty or locked slot.</summary>
        public int[] designDanceDataArray = NewDanceDataArray();

        /// <summary>Whether the move in each slot is an advanced one.</summary>
        public bool[] designDanceAdvancedArray = new bool[DanceListItemCount];

        /// <summary>The slots' objects, by slot index.</summary>
        public Transform[] danceListItemPosArray = new Transform[DanceListItemCount];

        /// <summary>The indexes of the slots that are not locked.</summary>
        public List<int> listAvailableDanceItem = new List<int>();

        /// <summary>Side dancers dance a variant of some moves (move index to its variant); a move
        /// without one is danced as it is.</summary>
        public Dictionary<int, int> danceAnimIndexDic = new Dictionary<int, int>();

        public int curDanceListIndex;
        public int curDanceSkillIndex;
        public bool designDanceIsFull;
        public bool designDanceCanPreview;
        public bool IsTeachStep;
        public bool IsDelayShowHandTip;
        public bool delayPlayVideo;
        public string currMusicModelName = string.Empty;

        /// <summary>Screen pixels per UI unit, 0 until a move button has measured it.</summary>
        public float ScreenUIFactor;

        public Signal checkDesignDanceOverSignal = new Signal();
        public Signal<DanceStep, string> curDanceItemSelectSignal = new Signal<DanceStep, string>();
        public Signal<int> curDanceListSelectSignal = new Signal<int>();
        public Signal<int> curDanceListSelectByIndexSignal = new Signal<int>();
        public Signal<int> curDanceShowAnimSignal = new Signal<int>();
        public Signal<int> curDanceSkillSelectSignal = new Signal<int>();
        public Signal<DanceStep> showDanceStepTipSignal = new Signal<DanceStep>();
        public Signal<DanceStep> hideDanceStepTipSignal = new Signal<DanceStep>();
        public Signal<DesignDanceEffectData> initDanceListItemDataSignal = new Signal<DesignDanceEffectData>();
        public Signal<int, Texture2D, int, bool> initDanceListItemSignal = new Signal<int, Texture2D, int, bool>();
        public Signal<int, Texture2D> setDanceItemListItemDataSignal = new Signal<int, Texture2D>();
        public Signal<int> showSkillItemTipSignal = new Signal<int>();
        public Signal<Transform> showSkillItemTipByDisSignal = new Signal<Transform>();
        public Signal<int> showEffectRoseSingal = new Signal<int>();
        public Signal<bool> enableMeshRenderCloth = new Signal<bool>();
        public Signal<bool> pauseGameSignal = new Signal<bool>();

        /// <summary>A move dropped on the routine lands in the nearest slot within reach (a locked
        /// one answers with its store).</summary>
        public void CheckDanceListItemInitDis(Camera pUICamera, Transform pMoveTrans, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
        {
            int pSlotIndex = FindDanceListItemInReach(pUICamera, pMoveTrans, -1);
            if (pSlotIndex < 0)
            {
                return;
            }
            initDanceListItemSignal.Dispatch(pSlotIndex, pTexture, pAnimIndex, pIsAdvanced);
        }

        /// <summary>A tapped move flies into the first empty open slot; once the routine is full it
        /// takes the place of the current slot's move.</summary>
        public void CheckDanceListItemInitDisByPress(Transform pMoveTrans, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
        {
            int pSlotIndex = -1;
            for (int i = 0; i < designDanceDataArray.Length; i++)
            {
                if (listAvailableDanceItem.Contains(i) && designDanceDataArray[i] < 0)
                {
                    pSlotIndex = i;
                    break;
                }
            }
            if (pSlotIndex < 0)
            {
                if (!listAvailableDanceItem.Contains(curDanceListIndex))
                {
                    return;
                }
                pSlotIndex = curDanceListIndex;
            }

            initDanceListItemDataSignal.Dispatch(new DesignDanceEffectData
            {
                fromTrans = pMoveTrans,
                toTrans = danceListItemPosArray[pSlotIndex],
                targetIndex = pSlotIndex,
                targetImage = pTexture,
                targetAnimIndex = pAnimIndex,
                isAdvanced = pIsAdvanced
            });
        }

        /// <summary>A filled slot dropped on another open slot trades moves with it (an empty one
        /// takes the move and leaves the dropped slot empty); the slot it went to is the current
        /// one.</summary>
        public void CheckChangeDanceListItemData(Camera pUICamera, int pFromIndex, Transform pFromTrans)
        {
            int pToIndex = FindDanceListItemInReach(pUICamera, pFromTrans, pFromIndex);
            if (pToIndex < 0 || !listAvailableDanceItem.Contains(pToIndex))
            {
                return;
            }

            Texture2D pFromTexture = DanceListItemTexture(pFromIndex);
            Texture2D pToTexture = DanceListItemTexture(pToIndex);

            int pAnimIndex = designDanceDataArray[pToIndex];
            designDanceDataArray[pToIndex] = designDanceDataArray[pFromIndex];
            designDanceDataArray[pFromIndex] = pAnimIndex;
            bool pIsAdvanced = designDanceAdvancedArray[pToIndex];
            designDanceAdvancedArray[pToIndex] = designDanceAdvancedArray[pFromIndex];
            designDanceAdvancedArray[pFromIndex] = pIsAdvanced;

            curDanceListIndex = pToIndex;
            setDanceItemListItemDataSignal.Dispatch(pToIndex, pFromTexture);
            setDanceItemListItemDataSignal.Dispatch(pFromIndex, pToTexture);
            curDanceListSelectSignal.Dispatch(pToIndex);
        }

        /// <summary>Forgets the routine being designed, for the next time a dance scene opens.</summary>
        public void ResetDanceData()
        {
            designDanceDataArray = NewDanceDataArray();
            designDanceAdvancedArray = new bool[DanceListItemCount];
            danceListItemPosArray = new Transform[DanceListItemCount];
            listAvailableDanceItem.Clear();
            curDanceStep = DanceStep.None;
            curDanceListIndex = 0;
            curDanceSkillIndex = 0;
            designDanceIsFull = false;
            designDanceCanPreview = false;
            IsTeachStep = false;
            IsDelayShowHandTip = false;
        }

        private static int[] NewDanceDataArray()
        {
            int[] pArray = new int[DanceListItemCount];
            for (int i = 0; i < pArray.Length; i++)
            {
                pArray[i] = -1;
            }
            return pArray;
        }

        // The nearest slot (but the one left out) within reach of the object on screen, or -1.
        private int FindDanceListItemInReach(Camera pUICamera, Transform pTrans, int pExceptIndex)
        {
            float pFactor = ScreenUIFactor > 0 ? ScreenUIFactor : 1f;
            float pReach = DanceListItemDropDistance * pFactor;
            float pBest = pReach * pReach;
            int pFound = -1;
            Vector3 pScreenPos = pUICamera.WorldToScreenPoint(pTrans.position);
            for (int i = 0; i < danceListItemPosArray.Length; i++)
            {
                if (i == pExceptIndex || danceListItemPosArray[i] == null)
                {
                    continue;
                }
                Vector3 pSlotPos = pUICamera.WorldToScreenPoint(danceListItemPosArray[i].position);
                float pDistance = Vector2.SqrMagnitude((Vector2)pScreenPos - (Vector2)pSlotPos);
                if (pDistance <= pBest)
                {
                    pBest = pDistance;
                    pFound = i;
                }
            }
            return pFound;
        }

        // The picture of a filled slot, null for an empty one.
        private Texture2D DanceListItemTexture(int pIndex)
        {
            if (designDanceDataArray[pIndex] < 0 || danceListItemPosArray[pIndex] == null)
            {
                return null;
            }
            Sprite pSprite = danceListItemPosArray[pIndex].GetComponent<UnityEngine.UI.Image>().sprite;
            return pSprite != null ? pSprite.texture : null;
        }

        /// <summary>A finished scene: its star waits in CompleteSceneData to fly to the hub's bar.</summary>
        public void AddCompleteScene(GameSceneID pSceneId)
        {
            if (!CompleteSceneData.Contains(pSceneId))
            {
                CompleteSceneData.Add(pSceneId);
            }
        }

        /// <summary>Set when a locked item sent the player to the mini store for LimitShowSceneProductId.</summary>
        public bool isLimitShowScene;

        #endregion

        #region Map and hub

        /// <summary>The record key of the player's name.</summary>
        public string characterNameKey = "characterNameKey";

        string m_CurCharacterName;

        /// <summary>The player's name, as saved under characterNameKey until it is changed; its
        /// changers save it again.</summary>
        public string curCharacterName
        {
            get
            {
                if (m_CurCharacterName == null)
                {
                    m_CurCharacterName = GameMainController.Instance.recordStateModel.GetString(characterNameKey);
                }
                return m_CurCharacterName;
            }
            set { m_CurCharacterName = value; }
        }

        /// <summary>The character that the player is.</summary>
        public GameCharacterTypes curRole = GameCharacterTypes.Bella;

        /// <summary>The venues finished since the map was last shown; the map lights their stars
        /// and then empties the list.</summary>
        public List<GameSceneID> sceneIdList = new List<GameSceneID>();

        /// <summary>The stars of the map's bar, shown against the record's maxStar.</summary>
        public int lastStarCount;

        /// <summary>The stars that the venues finished since the map was last shown earned; the
        /// map's star bar flies one in.</summary>
        public int sceneStarCount
        {
            get { return sceneIdList.Count; }
        }

        /// <summary>Set once the show has been entered, so the map flies no star for it.</summary>
        public bool isEnteredShow;

        /// <summary>Set while the first-flow video is open from the map.</summary>
        public bool isFristFlowOpenVideo;

        /// <summary>Set while the rank list or the videos popup shows, so that a second does not
        /// open; the popup clears it when it closes.</summary>
        public bool popupIsShow;

        /// <summary>Dispatched to refresh the map's "new" badges from the record.</summary>
        public Signal updateNewFlagUISignal = new Signal();

        /// <summary>Clears the scenes that count towards asking for rate-us, so the map asks once
        /// for them.</summary>
        public void ClearRateusLimitData()
        {
            RateusSceneList.Clear();
        }

        static LitJson.JsonData s_LevelFans;

        /// <summary>The fans that each level of the rank table needs (DB/RankLevelConfig), from
        /// the lowest level up; the player's rank is the level count less the highest level
        /// reached.</summary>
        public int getLevelNum(int pLevel)
        {
            return (int)LevelFans[pLevel];
        }

        public int getLevelCount()
        {
            return LevelFans.Count;
        }

        static LitJson.JsonData LevelFans
        {
            get
            {
                if (s_LevelFans == null)
                {
                    s_LevelFans = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/RankLevelConfig").text)["levelFans"];
                }
                return s_LevelFans;
            }
        }

        /// <summary>The hub's current part (the activity panel, a saved video...).</summary>
        public Signal<GameSceneID> ChangeMainSceneIdSignal = new Signal<GameSceneID>();

        /// <summary>The scenes finished whose star has not flown to the hub's bar yet.</summary>
        public List<GameSceneID> CompleteSceneData = new List<GameSceneID>();

        /// <summary>The scenes finished in this session whose star has flown.</summary>
        public List<GameSceneID> haveCompleteData = new List<GameSceneID>();

        /// <summary>The stars shown on the hub's bar; they follow the record as the stars fly.</summary>
        public int mCurGetStarNum;

        /// <summary>The stars that open the stage door (the record's maxStar, set by the hub).</summary>
        public static int MaxStarNum;

        /// <summary>Set once the hub has read the stars of the record in this session.</summary>
        public bool haveInitOnenterScene;

        /// <summary>Whether the hub shows the stage door open.</summary>
        public bool DoorIsOpen;

        /// <summary>The stage door opens once the record's stars reach the stars needed.</summary>
        public bool CanEnterDoor
        {
            get
            {
                GameRecordStateModel record = GameMainController.Instance.recordStateModel;
                return record.currentStar >= record.maxStar;
            }
        }

        /// <summary>The hub's bar as a percentage (whole numbers) of the stars that open the door.</summary>
        public int GetProressPrecent()
        {
            if (MaxStarNum <= 0)
            {
                return 0;
            }
            return mCurGetStarNum * 100 / MaxStarNum;
        }

        /// <summary>Carries false while the activity panel is open (the crew is silent), true when
        /// it closes.</summary>
        public Signal<bool> mCrewsSoundSignal = new Signal<bool>();

        /// <summary>Carries the activity to keep white and the colour for the others.</summary>
        public Signal<GameSceneID, Color> enterSceneColorGreySignal = new Signal<GameSceneID, Color>();

        /// <summary>Dispatched when the hub shows the tutorial's last step.</summary>
        public Signal mGuideFinishSignal = new Signal();

        /// <summary>The tutorial step at that index, or null past the last.</summary>
        public GuideInfo GetGuideInfoByIndex(int pIndex)
        {
            if (pIndex < 0 || pIndex >= guideInfos.Count)
            {
                return null;
            }
            return guideInfos[pIndex];
        }

        /// <summary>The tutorial that the hub guides through: dress up (0), design the dance (1),
        /// the first show (2), then, after it, the stars (3), the videos (4), the activities (5) and
        /// the rank (6). The hand's place is on the hub's canvas (steps 2, 5 and 6 are placed at the
        /// screen's edge by the guide itself); guideDir -1 mirrors the hand. The dialog shows its
        /// text as it is given, so the step holds the text of its key.</summary>
        static List<GuideInfo> GuideSteps()
        {
            return new List<GuideInfo>()
            {
                GuideStep(new Vector3(0, -200, 0), true, "txt_guide_0_mentor", 1),
                GuideStep(new Vector3(250, -120, 0), true, "txt_guide_1_mentor", -1),
                GuideStep(Vector3.zero, false, "txt_guide_2_mentor", -1),
                GuideStep(new Vector3(0, -200, 0), false, "txt_guide_3_mentor", 1),
                GuideStep(new Vector3(-380, 220, 0), true, "txt_guide_4_mentor", 1),
                GuideStep(Vector3.zero, false, "txt_guide_5_mentor", -1),
                GuideStep(Vector3.zero, true, "txt_guide_6_mentor", -1)
            };
        }

        static GuideInfo GuideStep(Vector3 pPosition, bool pMask, string pDialogKey, int pDir)
        {
            return new GuideInfo()
            {
                GuidePositon = pPosition,
                needShowMask = pMask,
                needShowDialog = true,
                diaologTextKey = GameLocalization.Get(pDialogKey),
                guideDir = pDir
            };
        }

        /// <summary>Carries the tip hand's index, whether its points are local and the points it
        /// moves along (the first is where it starts).</summary>
        public Signal<int, bool, Vector3[]> showFeedTipHandSignal = new Signal<int, bool, Vector3[]>();

        /// <summary>Carries the index of the tip hand to hide.</summary>
        public Signal<int> hideFeedTipHandSignal = new Signal<int>();

        /// <summary>Carries the index of the tip hand that finished its moves.</summary>
        public Signal<int> feedTipHandFinishedSignal = new Signal<int>();

        #endregion

        #region Home and crew

        List<TallenorUICategoryData> m_SceneUIBigCategoryGroup;
        Dictionary<DesignFaceStep, int> m_DesignFaceDataDic;

        /// <summary>The skin colours that the face design offers, by index.</summary>
        static readonly Color[] SkinColors =
        {
            new Color(1f, 0.87f, 0.77f),
            new Color(0.94f, 0.76f, 0.6f),
            new Color(0.78f, 0.57f, 0.42f),
            new Color(0.55f, 0.37f, 0.26f)
        };

        /// <summary>The big UI categories of every scene, in the order of DB/AssetsCatalogue
        /// ("uiCategories"); each scene shows those whose targetSceneId is its own.</summary>
        public List<TallenorUICategoryData> SceneUIBigCategoryGroup
        {
            get
            {
                if (m_SceneUIBigCategoryGroup == null)
                {
                    m_SceneUIBigCategoryGroup = new List<TallenorUICategoryData>();
                    LitJson.JsonData pCategories = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/AssetsCatalogue").text)["uiCategories"];
                    for (int i = 0; i < pCategories.Count; i++)
                    {
                        m_SceneUIBigCategoryGroup.Add(ReadUICategory(pCategories[i]));
                    }
                }
                return m_SceneUIBigCategoryGroup;
            }
        }

        static TallenorUICategoryData ReadUICategory(LitJson.JsonData pData)
        {
            var pCategory = new TallenorUICategoryData();
            pCategory.targetSceneId = (GameSceneID)System.Enum.Parse(typeof(GameSceneID), (string)pData["targetSceneId"]);
            LitJson.JsonData pTypes = pData["assetCategoryTypes"];
            pCategory.assetCategoryTypes = new AssetCategoryType[pTypes.Count];
            for (int i = 0; i < pTypes.Count; i++)
            {
                pCategory.assetCategoryTypes[i] = (AssetCategoryType)System.Enum.Parse(typeof(AssetCategoryType), (string)pTypes[i]);
            }
            pCategory.itemPrefabName = (string)pData["itemPrefabName"];
            pCategory.itemGrideCellVec = new Vector2(ReadFloat(pData["itemGrideCellVec"][0]), ReadFloat(pData["itemGrideCellVec"][1]));
            pCategory.itemGrideSpace = new Vector2(ReadFloat(pData["itemGrideSpace"][0]), ReadFloat(pData["itemGrideSpace"][1]));
            pCategory.itemGrideX = ReadFloat(pData["itemGrideX"]);
            if (pData.ContainsKey("categoryName"))
            {
                pCategory.categoryName = (string)pData["categoryName"];
                pCategory.categoryPrefabName = (string)pData["categoryPrefabName"];
                pCategory.cameraPos = ReadVector3(pData["cameraPos"]);
                pCategory.characterPos = ReadVector3(pData["characterPos"]);
            }
            if (pData.ContainsKey("cameraView"))
            {
                pCategory.cameraView = ReadFloat(pData["cameraView"]);
            }
            return pCategory;
        }

        static float ReadFloat(LitJson.JsonData pNumber)
        {
            return float.Parse(pNumber.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The face design: the option chosen for each step, as the record's face list
        /// holds it ("Step,index" entries) until choices change it.</summary>
        public Dictionary<DesignFaceStep, int> DesignFaceDataDic
        {
            get
            {
                if (m_DesignFaceDataDic == null)
                {
                    m_DesignFaceDataDic = new Dictionary<DesignFaceStep, int>();
                    foreach (string pEntry in GameMainController.Instance.recordStateModel.GetCharacterFaceRecordList)
                    {
                        string[] pParts = pEntry.Split(',');
                        m_DesignFaceDataDic[(DesignFaceStep)System.Enum.Parse(typeof(DesignFaceStep), pParts[0])] = int.Parse(pParts[1]);
                    }
                }
                return m_DesignFaceDataDic;
            }
        }

        public void AddDesignFaceData(DesignFaceStep pStep, int pIndex)
        {
            DesignFaceDataDic[pStep] = pIndex;
        }

        /// <summary>The face design as the record keeps it: one "Step,index" entry a step.</summary>
        public List<string> GetDesingFaceDataList()
        {
            var pList = new List<string>();
            foreach (KeyValuePair<DesignFaceStep, int> pEntry in DesignFaceDataDic)
            {
                pList.Add(pEntry.Key.ToString() + "," + pEntry.Value.ToString());
            }
            return pList;
        }

        public Color GetColorByIndex(int pIndex)
        {
            return SkinColors[pIndex];
        }

        /// <summary>Carries the step, the item's name and the option chosen in the face design.</summary>
        public Signal<DesignFaceStep, string, int> curDesignFaceItemSelectSignal = new Signal<DesignFaceStep, string, int>();

        /// <summary>Carries a colour for the scene's other skin-coloured objects (not recorded).</summary>
        public Signal<DesignFaceStep, string, int> ChangeSkinOtherSignal = new Signal<DesignFaceStep, string, int>();

        /// <summary>Carries the character whose saved face design is to be put on again.</summary>
        public Signal<Transform> setTargetMorphValueSignal = new Signal<Transform>();

        /// <summary>Carries the character, a step and the option to put on it.</summary>
        public Signal<Transform, DesignFaceStep, int> setTargetMorphValueByIndexSignal = new Signal<Transform, DesignFaceStep, int>();

        /// <summary>Carries the character and a part newly worn, to shape it as the design says.</summary>
        public Signal<Transform, AssetCategoryType> setTargetMorphValueByTypeSignal = new Signal<Transform, AssetCategoryType>();

        /// <summary>Carries a step and the name (a prefab path) of the category chosen in it.</summary>
        public Signal<DanceStep, string> curDanceCategorySelectSignal = new Signal<DanceStep, string>();

        /// <summary>Carries the name of a design button pressed.</summary>
        public Signal<string> curDanceButtonUIPressSignal = new Signal<string>();

        /// <summary>Carries the name being typed in the name popup (not yet the player's name).</summary>
        public Signal<string> characterNameChangeSingal = new Signal<string>();

        /// <summary>Dispatched when the scene's task is done.</summary>
        public Signal GameOver = new Signal();

        /// <summary>Set while a scene shows its tip; a drag on the scene clears it.</summary>
        public bool isTipShow;

        /// <summary>Set while a category's item buttons are being made.</summary>
        public bool processNewCategoryItem;

        /// <summary>Set when the player's icon in the rank popup was tapped to remake it.</summary>
        public bool isRankPopPlayerIconClick;

        /// <summary>Carries whether the characters may make their sounds.</summary>
        public Signal<bool> mCharacterSoundSignal = new Signal<bool>();

        /// <summary>The crew group that the crew panel shows.</summary>
        public int mCurSlectCrewInCrewScene;

        #endregion

        #region Hair salon and activity completion

        /// <summary>The points that each activity scene has earned on this visit (0 to 100; the
        /// score bar keeps them there).</summary>
        Dictionary<GameSceneID, float> m_SceneValues = new Dictionary<GameSceneID, float>();

        public float GetSceneValue(GameSceneID pSceneId)
        {
            float pValue;
            return m_SceneValues.TryGetValue(pSceneId, out pValue) ? pValue : 0f;
        }

        public void SetSceneValue(GameSceneID pSceneId, float pValue)
        {
            m_SceneValues[pSceneId] = pValue;
        }

        public void AddSceneValue(GameSceneID pSceneId, float pValue)
        {
            SetSceneValue(pSceneId, GetSceneValue(pSceneId) + pValue);
        }

        /// <summary>Dispatched when a scene's star and skill popup has closed: the scene shows its
        /// next button and its thought bubble.</summary>
        public Signal OpenBubbleAni = new Signal();
        public Signal HideBubbleSignal = new Signal();
        public Signal ReshowBubbleSignal = new Signal();

        /// <summary>The difficulty chosen for the training room and the clinic.</summary>
        public Degree mcurSlectDegree;

        /// <summary>Where the guide's hand starts for the salon's first four steps (on the
        /// salon's canvas, from the step's tool to the hair).</summary>
        public Vector3[] mGuidePosData =
        {
            new Vector3(380, -220, 0), new Vector3(380, -220, 0), new Vector3(380, -220, 0), new Vector3(380, -220, 0)
        };

        /// <summary>Dispatched when a salon item is chosen (the choice is in mCurColorSelectData or
        /// mCurHairTypeSelectdata).</summary>
        public Signal mSelectItemSignal = new Signal();

        /// <summary>Carries the colour chosen, so the hairstyle buttons show it.</summary>
        public Signal<SalonItemData> mChangeHairTypeColorSignal = new Signal<SalonItemData>();

        /// <summary>Shows (true) or hides (false) the character's hair.</summary>
        public Signal<bool> SetHairState = new Signal<bool>();

        /// <summary>The hairstyles picked on this salon visit, each once.</summary>
        public List<string> usedSalonItems = new List<string>();

        public SalonItemData mCurHairTypeSelectdata;

        SalonItemData m_CurColorSelectData;

        /// <summary>The hair colour chosen in the salon; the hair's own colour (index 0) until one
        /// is picked.</summary>
        public SalonItemData mCurColorSelectData
        {
            get
            {
                if (m_CurColorSelectData == null)
                {
                    m_CurColorSelectData = GetSalonItemdataByColorIndex(0);
                }
                return m_CurColorSelectData;
            }
            set { m_CurColorSelectData = value; }
        }

        Dictionary<HairType, Dictionary<AssetColorType, string>> m_HairTypeID;

        /// <summary>The hair's id for each style in the hair's own colour (light brown, index 0).</summary>
        public Dictionary<HairType, Dictionary<AssetColorType, string>> HairTypeID
        {
            get
            {
                if (m_HairTypeID == null)
                {
                    m_HairTypeID = new Dictionary<HairType, Dictionary<AssetColorType, string>>();
                    foreach (HairType pType in System.Enum.GetValues(typeof(HairType)))
                    {
                        string pModel = "hair_00" + ((int)pType + 1);
                        m_HairTypeID[pType] = new Dictionary<AssetColorType, string> { { AssetColorType.Color_LightBrown, pModel + "_0" } };
                    }
                }
                return m_HairTypeID;
            }
        }

        List<SalonItemData> m_SalonItems;

        /// <summary>The salon's hairstyles or colours, in the order of DB/SalonItemConfig.</summary>
        public List<SalonItemData> GetSalonItemDatas(SalonItemType pType)
        {
            if (m_SalonItems == null)
            {
                m_SalonItems = new List<SalonItemData>();
                LitJson.JsonData config = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/SalonItemConfig").text);
                foreach (LitJson.JsonData item in config["items"])
                {
                    m_SalonItems.Add(ReadSalonItem(item));
                }
            }
            return m_SalonItems.FindAll(d => d.type == pType);
        }

        /// <summary>The colour whose index is given, or null.</summary>
        public SalonItemData GetSalonItemdataByColorIndex(int pColorIndex)
        {
            return GetSalonItemDatas(SalonItemType.Color).Find(d => d.colorIndex == pColorIndex.ToString());
        }

        static SalonItemData ReadSalonItem(LitJson.JsonData pItem)
        {
            var pData = new SalonItemData();
            pData.type = (SalonItemType)System.Enum.Parse(typeof(SalonItemType), (string)pItem["type"]);
            pData.iconName = (string)pItem["iconName"];
            pData.subIconName = pItem.ContainsKey("subIconName") ? (string)pItem["subIconName"] : string.Empty;
            pData.prefabsName = string.Empty;
            pData.modelName = pItem.ContainsKey("modelName") ? (string)pItem["modelName"] : string.Empty;
            pData.colorIndex = pItem.ContainsKey("colorIndex") ? (string)pItem["colorIndex"] : string.Empty;
            if (pItem.ContainsKey("color"))
            {
                string[] pRGB = ((string)pItem["color"]).Split(',');
                pData.color = new Color(float.Parse(pRGB[0], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(pRGB[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(pRGB[2], System.Globalization.CultureInfo.InvariantCulture));
            }
            pData.ChangeColorSpecial = pItem.ContainsKey("ChangeColorSpecial") && (bool)pItem["ChangeColorSpecial"];
            pData.Islock = pItem.ContainsKey("Islock") && (bool)pItem["Islock"];
            pData.useRvLock = pItem.ContainsKey("useRvLock") && (bool)pItem["useRvLock"];
            pData.useRankLock = pItem.ContainsKey("useRankLock") && (bool)pItem["useRankLock"];
            pData.rankLevel = pItem.ContainsKey("rankLevel") ? (int)pItem["rankLevel"] : 0;
            return pData;
        }

        #endregion
    

        #region Saved videos and rank

        /// <summary>Carries a saved video to the list item just made for it in the videos popup.</summary>
        public Signal<RecordVideoData> initRecordVideoItemSignal = new Signal<RecordVideoData>();

        /// <summary>Carries the name of the saved video to replay, or true for a random video.</summary>
        public Signal<string, bool> playRecordVideoSignal = new Signal<string, bool>();

        /// <summary>Carries the video that the voting popup shows (null: a random one).</summary>
        public Signal<RecordVideoData> showVideoPopupSignal = new Signal<RecordVideoData>();

        /// <summary>Asks the voting popup to play its video (again).</summary>
        public Signal<RecordVideoData> playPopupVideoSignal = new Signal<RecordVideoData>();

        /// <summary>Dispatched when the voting popup's video has played to its end.</summary>
        public Signal popupVideoPlayEndSignal = new Signal();

        /// <summary>Carries true while a replayed show takes the stage, false when it has gone.</summary>
        public Signal<bool> processRecordVideoSignal = new Signal<bool>();

        /// <summary>Dispatched when the player's name changed, for the rank views to show it.</summary>
        public Signal refreshRankUISignal = new Signal();

        /// <summary>The random video made for this popup's showing, kept until the popup closes so
        /// that a replay shows the same show.</summary>
        public RecordVideoData curRandomVideoData;

        /// <summary>The name of the rank row whose video the voting popup shows.</summary>
        public string curVideoName = string.Empty;

        /// <summary>Set while a recorded show plays (one at a time).</summary>
        public bool isPlayingRecord;

        /// <summary>Set while the voting popup shows a video.</summary>
        public bool videoPopupIsShow;

        /// <summary>Set once the voting popup's dancers stand ready to dance.</summary>
        public bool videoIsReady;

        /// <summary>Set while a show's dance effects may play.</summary>
        public bool canPlayDanceEffect;

        static LitJson.JsonData s_RankPlayers;
        static LitJson.JsonData s_RankUnlockItems;

        /// <summary>The name of the dancer at that place of the rank table (DB/RankVideoConfig,
        /// "players", the fewest fans first).</summary>
        public string getPlayerName(int pIndex)
        {
            return (string)RankPlayers[pIndex]["name"];
        }

        /// <summary>The leagues' names from the lowest (index 0, league 5) to the top (index 4,
        /// league 1).</summary>
        public string[] GetRankName
        {
            get
            {
                string[] pNames = new string[5];
                for (int i = 0; i < pNames.Length; i++)
                {
                    pNames[i] = GameLocalization.Get("txt_league_" + (5 - i));
                }
                return pNames;
            }
        }

        /// <summary>The items that reaching the league unlocks (DB/RankUnlockItems, by league
        /// number); none for a league that unlocks nothing.</summary>
        public List<RankUnlockItem> GetRankUnlockItemsByRank(int pLeague)
        {
            if (s_RankUnlockItems == null)
            {
                s_RankUnlockItems = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/RankUnlockItems").text)["leagues"];
            }
            List<RankUnlockItem> pItems = new List<RankUnlockItem>();
            string pKey = pLeague.ToString();
            if (!CCTool.JSContainsKey(s_RankUnlockItems, pKey))
            {
                return pItems;
            }
            LitJson.JsonData pList = s_RankUnlockItems[pKey];
            for (int i = 0; i < pList.Count; i++)
            {
                LitJson.JsonData pData = pList[i];
                RankUnlockItem pItem = new RankUnlockItem();
                pItem.iconPath = (string)pData["iconPath"];
                pItem.isTallenorAssets = CCTool.JSContainsKey(pData, "isTallenorAssets") && (bool)pData["isTallenorAssets"];
                pItem.isMatIcon = CCTool.JSContainsKey(pData, "isMatIcon") && (bool)pData["isMatIcon"];
                if (CCTool.JSContainsKey(pData, "localScale"))
                {
                    pItem.localScale = ReadVector3(pData["localScale"]);
                }
                if (CCTool.JSContainsKey(pData, "localEulr"))
                {
                    pItem.localEulr = ReadVector3(pData["localEulr"]);
                }
                pItems.Add(pItem);
            }
            return pItems;
        }

        static LitJson.JsonData RankPlayers
        {
            get
            {
                if (s_RankPlayers == null)
                {
                    s_RankPlayers = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/RankVideoConfig").text)["players"];
                }
                return s_RankPlayers;
            }
        }

        #endregion

        #region Dress up

        /// <summary>Whether the dress scene's character may be turned and lifted by a drag.</summary>
        public bool dressCanDrag = true;

        /// <summary>The UI category that the last scene showed.</summary>
        public TallenorUICategoryData lastSceneUICategoryData;

        /// <summary>Carries the animator state that the dress scene's character is to play.</summary>
        public Signal<string> playAnimSignal = new Signal<string>();

        static Vector3 ReadVector3(LitJson.JsonData pVector)
        {
            return new Vector3(ReadFloat(pVector[0]), ReadFloat(pVector[1]), ReadFloat(pVector[2]));
        }

        #endregion

        #region Photo studio

        /// <summary>The photo studio's background images in order (the catalogue's, with the album
        /// pictures put in); empty outside the studio.</summary>
        public List<TallenorAssetData> listPhotoImageData;

        /// <summary>The index in listPhotoImageData of the background image in the middle of the
        /// studio's screen.</summary>
        public int PhotoStudioCenterImageIndex;

        private CoverIndex mCurSelectCoverIndex;

        /// <summary>The cover chosen in the cover shoot; setting it has SelectCoverChangeSignal tell
        /// the cover tiles.</summary>
        public CoverIndex CurSelectCoverIndex
        {
            get { return mCurSelectCoverIndex; }
            set
            {
                mCurSelectCoverIndex = value;
                GameMainController.Instance.selectCoverChangeSignal.Dispatch(value);
            }
        }

        /// <summary>The chosen cover's name for the analytics.</summary>
        public string getCurSelectCoverFlurryName()
        {
            return mCurSelectCoverIndex.ToString();
        }

        #endregion

        #region Training room

        /// <summary>Where the training room's tap buttons go on their panel (local UI units).</summary>
        private const float TrainButtonMinX = -420f;
        private const float TrainButtonMaxX = 420f;
        private const float TrainButtonMinY = -220f;
        private const float TrainButtonMaxY = 180f;

        /// <summary>How far apart (UI units) the two buttons of a double tap button are.</summary>
        private const float TrainDoubleButtonMinGap = 220f;
        private const float TrainDoubleButtonMaxGap = 380f;

        /// <summary>The training taps of this visit: the running combo (a miss sets it back to 0),
        /// the score and the perfect taps.</summary>
        public int CombooNum;
        public int ScoreNum;
        public int PerfectNum;

        /// <summary>Set while the balance game lets its prompts come (the rotate and jump games
        /// clear it when they end).</summary>
        public bool CanShowTrainButton;

        /// <summary>Set while the balance game is the one played.</summary>
        public bool isTrainingBalance;

        /// <summary>The scenes that the training room may send to next (a random one each time,
        /// taken off the list); the room refills it when it is empty.</summary>
        public List<GameSceneID> readyToScenesList = new List<GameSceneID>();

        /// <summary>Carries the mini-game that starts now.</summary>
        public Signal<TrainGameType> mSelectGameSignal = new Signal<TrainGameType>();

        /// <summary>Carries the difficulty once the count-down before the games is over: the music
        /// and its buttons start.</summary>
        public Signal<Degree> mTimeCountDownOver = new Signal<Degree>();

        /// <summary>Carries the difficulty when a hit time of the music comes: a tap button is
        /// wanted (single or double as the room draws).</summary>
        public Signal<Degree> mGenerButtonRandom = new Signal<Degree>();

        /// <summary>Carries the kind of tap button to put up and the speed of its ring.</summary>
        public Signal<ButtonType, float> mGenerButtonSignal = new Signal<ButtonType, float>();

        /// <summary>Carries a tap's score and where the tapped button was (world position).</summary>
        public Signal<int, Vector3> mClickTrainButtonSignal = new Signal<int, Vector3>();

        /// <summary>Dispatched for a tap at the perfect moment.</summary>
        public Signal mClickPerfectSignal = new Signal();

        /// <summary>Dispatched for a tap button that ran out untapped.</summary>
        public Signal mTrainMissSignal = new Signal();

        /// <summary>Carries the effect named by a tapped button that has one.</summary>
        public Signal<string> mShowSceneMiniGameClickSignal = new Signal<string>();

        /// <summary>A place for a single tap button, anywhere in the buttons' area.</summary>
        public TallenorDanceOneButtonClickData getDanceOneButtonData()
        {
            Vector2 pPos = RandomTrainButtonPos();
            TallenorDanceOneButtonClickData pData = new TallenorDanceOneButtonClickData();
            pData.ButtonPosX = pPos.x;
            pData.ButtonPosY = pPos.y;
            return pData;
        }

        /// <summary>Places for the two buttons of a double tap button, anywhere in the area and
        /// a gap apart (the last place drawn when twenty draws found no such gap).</summary>
        public TallenorDanceTwoButtonClickData getDanceTwoButtonData()
        {
            Vector2 pFirst = RandomTrainButtonPos();
            Vector2 pSecond = RandomTrainButtonPos();
            for (int i = 0; i < 20; i++)
            {
                float pGap = (pFirst - pSecond).sqrMagnitude;
                if (pGap >= TrainDoubleButtonMinGap * TrainDoubleButtonMinGap && pGap <= TrainDoubleButtonMaxGap * TrainDoubleButtonMaxGap)
                {
                    break;
                }
                pSecond = RandomTrainButtonPos();
            }
            TallenorDanceTwoButtonClickData pData = new TallenorDanceTwoButtonClickData();
            pData.Button1PosX = pFirst.x;
            pData.Button1PosY = pFirst.y;
            pData.Button2PosX = pSecond.x;
            pData.Button2PosY = pSecond.y;
            return pData;
        }

        private static Vector2 RandomTrainButtonPos()
        {
            return new Vector2(Random.Range(TrainButtonMinX, TrainButtonMaxX), Random.Range(TrainButtonMinY, TrainButtonMaxY));
        }

        #endregion

        #region Spa and clinic

        private const int SpaPimpleCount = 5;

        /// <summary>Where the spa's pimples are on the face (texture coordinates), drawn anew for
        /// each visit.</summary>
        public Vector2[] mRandPimplePos = new Vector2[0];

        /// <summary>The spa's score: 300 for each treatment finished, 2400 at most.</summary>
        public int SPAScore;

        /// <summary>The spa's treatments finished on this visit.</summary>
        public List<AssetCategoryType> listSpaOverCategory = new List<AssetCategoryType>();

        /// <summary>The points of the face (texture coordinates) that the spa's cleanser or mask
        /// has still to cover before the nozzle rinses it off.</summary>
        public List<Vector2> listSpaPaintPos = new List<Vector2>();

        /// <summary>The points of the face that the nozzle has still to rinse.</summary>
        public List<Vector2> listSpaNozzlePos = new List<Vector2>();

        /// <summary>True while a spa tool is held over the character.</summary>
        public bool spaDropItemInUse;

        /// <summary>The clinic's tools used on this visit, in the order of use.</summary>
        public List<GameClinicItemId> listClinicUsedItems = new List<GameClinicItemId>();

        /// <summary>A new spa visit: no treatment done, no tool held, the pimples in new
        /// places.</summary>
        public void InitSpaToolsData()
        {
            listSpaOverCategory = new List<AssetCategoryType>();
            listSpaPaintPos = new List<Vector2>();
            listSpaNozzlePos = new List<Vector2>();
            spaDropItemInUse = false;
            mRandPimplePos = new Vector2[SpaPimpleCount];
            for (int i = 0; i < SpaPimpleCount; i++)
            {
                mRandPimplePos[i] = new Vector2(UnityEngine.Random.Range(0.38f, 0.74f), UnityEngine.Random.Range(0.18f, 0.58f));
            }
        }

        /// <summary>The name of the spa's category button after the one that holds the treatment,
        /// in the catalogue's order; empty after the last.</summary>
        public string GetNextSpaCategoryName(AssetCategoryType pType)
        {
            List<TallenorUICategoryData> pSpaCategories = SceneUIBigCategoryGroup.FindAll(c => c.targetSceneId == GameSceneID.Spa);
            int pIndex = pSpaCategories.FindIndex(c => System.Array.IndexOf(c.assetCategoryTypes, pType) >= 0);
            return pIndex >= 0 && pIndex + 1 < pSpaCategories.Count ? pSpaCategories[pIndex + 1].categoryName : string.Empty;
        }

        /// <summary>A new clinic visit: no tool used.</summary>
        public void InitClinicData()
        {
            listClinicUsedItems = new List<GameClinicItemId>();
        }

        /// <summary>The clothes saved for the player's character (the record keeps one outfit,
        /// whichever character she plays).</summary>
        public List<string> GetCharacterDressRecord(GameCharacterTypes pRole)
        {
            return GameMainController.Instance.recordStateModel.GetCharacterRecordDataList;
        }

        /// <summary>The item ids of the character's outfit.</summary>
        public string[] GameDesignDressInfos(GameCharacterTypes pRole)
        {
            return GetCharacterDressRecord(pRole).ToArray();
        }

        #endregion

        #region Make-up

        /// <summary>The items that characters have on from the start (the eyelash that the make-up
        /// scene puts on, the eye colour and eyebrow that scenes fall back to): never locked.</summary>
        static readonly string[] DefaultDresses = { "eyelash_001_1", "eyecolor_001_1", "eyebrow_001_1" };

        /// <summary>The make-up categories finished on this visit, each once, in order.</summary>
        public List<AssetCategoryType> listMakeupOverCategory = new List<AssetCategoryType>();

        /// <summary>The item that finished each of those categories, at the same place (the show
        /// checks whether they were locked).</summary>
        public List<string> listMakupUsedItems = new List<string>();

        /// <summary>The make-up on the face, one entry a category, the last used last: the
        /// categories...</summary>
        public List<AssetCategoryType> MakeupToolsRecordList = new List<AssetCategoryType>();

        /// <summary>...and, at the same places, their items (the show records them).</summary>
        public List<string> MakeupToolsRecordNameList = new List<string>();

        /// <summary>The categories whose tool tip has shown on this visit.</summary>
        public List<AssetCategoryType> listTipCategoryDatas = new List<AssetCategoryType>();

        /// <summary>The item whose tool was last taken to the face (empty: none since its category
        /// was chosen).</summary>
        public string curItemId = string.Empty;

        /// <summary>The face painting shown as a sticker (its item id; empty for none).</summary>
        public string lastPaintingData = string.Empty;

        /// <summary>Carries whether a make-up tool is held (a drag then turns no character).</summary>
        public Signal<bool> isTouched = new Signal<bool>();

        /// <summary>Dispatched when the clear tool is pressed.</summary>
        public Signal CloseSelect = new Signal();

        /// <summary>Dispatched when a make-up item is pressed (its hint goes).</summary>
        public Signal destroyGes = new Signal();

        /// <summary>Dispatched once the make-up scene's character is ready.</summary>
        public Signal NewTransfer = new Signal();

        /// <summary>Carries 0 when the clear tool is picked up (its hint shows) and 1 when it is
        /// done or let go (the hint goes).</summary>
        public Signal<int> makupClearItemDragSignal = new Signal<int>();

        /// <summary>Carries whether the clear tool took paint off the face.</summary>
        public Signal<bool> makeupClearItemFinihedSignal = new Signal<bool>();

        /// <summary>Where the camera goes for the make-up category that holds the asset category
        /// (DB/AssetsCatalogue); for any other, where it goes for the scene's first.</summary>
        public Vector3 GetCategoryTypeCamPos(AssetCategoryType pType)
        {
            return GetMakeupCategory(pType).cameraPos;
        }

        /// <summary>The camera's field of view for that make-up category, as above.</summary>
        public float GetCategoryTypeCamView(AssetCategoryType pType)
        {
            return GetMakeupCategory(pType).cameraView;
        }

        /// <summary>Whether the item is one that characters have on from the start.</summary>
        public bool IsDefaultDress(string pId)
        {
            return System.Array.IndexOf(DefaultDresses, pId) >= 0;
        }

        private TallenorUICategoryData GetMakeupCategory(AssetCategoryType pType)
        {
            List<TallenorUICategoryData> pCategories = SceneUIBigCategoryGroup.FindAll(c => c.targetSceneId == GameSceneID.MakeUp);
            TallenorUICategoryData pCategory = pCategories.Find(c => System.Array.IndexOf(c.assetCategoryTypes, pType) >= 0);
            return pCategory ?? pCategories[0];
        }

        #endregion

        #region Show

        /// <summary>The effects of the show's dance by kind: 0 on the dancers, 1 on the stage, 2
        /// sounds (Show/ShowPlayDanceEffects has a view of each name).</summary>
        static readonly string[][] DanceEffectNames =
        {
            new[] { "Dancer_Effect_01", "Dancer_Effect_02", "Dancer_Effect_03" },
            new[] { "Light_Effect_01", "Light_Effect_02", "Light_Effect_03", "Light_Effect_04" },
            new[] { "Sound_Effect_01", "Sound_Effect_02", "Sound_Effect_03" }
        };

        /// <summary>The kinds of effect in each effect pack (by its index), as the show mixes
        /// them.</summary>
        static readonly int[][] EffectPackKinds =
        {
            new[] { 1, 2 },
            new[] { 0, 2 },
            new[] { 0, 1 },
            new[] { 0, 1, 2 }
        };

        Dictionary<int, TapGameData> m_TapGameLevelInfo;

        /// <summary>The show being recorded (the show's step PlayDance makes a new one).</summary>
        public RecordVideoData curRecordVideoData = new RecordVideoData();

        /// <summary>The stage's models and the stage items chosen, by name.</summary>
        public List<string> listDesignStageData = new List<string>();

        /// <summary>The stage categories that have scored (each once).</summary>
        public List<string> listRecordDesignStage = new List<string>();

        /// <summary>The stage categories whose old model is still fading away; their items wait.</summary>
        public List<string> listModelInFading = new List<string>();

        /// <summary>The locked stage items used on this show, opened by a video or bought.</summary>
        public List<string> listUsedRvItems = new List<string>();
        public List<string> listUsedIapItems = new List<string>();

        /// <summary>The effects played on this show, by name, each time it played.</summary>
        public List<string> listRecordDanceEffect = new List<string>();

        /// <summary>The stage's score: 80 for each category designed, 400 at most.</summary>
        public int StageScore;

        /// <summary>The routine's score: 100 for each different move (400 for an advanced one).</summary>
        public int DanceScore;

        /// <summary>The effects' score: 40 for each different effect played.</summary>
        public int EffectsScore;

        /// <summary>The fans that the show won.</summary>
        public int fansNum;

        /// <summary>The effect pack chosen (0 to 3).</summary>
        public int selectEffectPackIndex;

        /// <summary>The show's clock while it dances, in ticks of 0.1 s.</summary>
        public int curTimeIndex;

        /// <summary>The stage background (1 to 5) that the voting video shows.</summary>
        public int curRandomVideoIndex;

        /// <summary>Set while a list of items is being made.</summary>
        public bool processingCurDanceItems;

        /// <summary>Set when the show scene was left after its dance began.</summary>
        public bool showSceneFinished;

        /// <summary>Set while a song of the music library is the show's music (pickedSongInfo).</summary>
        public bool havePickedSong;
        public TabTale.SongSelector.SongInfo pickedSongInfo;

        /// <summary>Carries whether a stage category (true) or a stage item (false) was tapped.</summary>
        public Signal<bool> designStageUIClickedSignal = new Signal<bool>();

        /// <summary>Dispatched once the stage design is done (the Next button shows).</summary>
        public Signal checkDesignStageOverSignal = new Signal();

        /// <summary>Dispatched when an effect pack was chosen (its popup closes).</summary>
        public Signal CloseSelectPackSignal = new Signal();

        /// <summary>Dispatched once the effect pack popup has closed.</summary>
        public Signal OnCloseSelectEffectSignal = new Signal();

        /// <summary>Dispatched to show the effect buttons' tip while the dance teaches them.</summary>
        public Signal showEffectUISingal = new Signal();

        /// <summary>Stops the effects that play.</summary>
        public Signal stopPlayDanceEffectSignal = new Signal();

        /// <summary>The show's scores together: the stage, the routine and the effects.</summary>
        public int TotalScore
        {
            get { return StageScore + DanceScore + EffectsScore; }
        }

        /// <summary>The tap game's levels, by the player's show count (1 to 11; DB/ShowTapGameConfig).</summary>
        public Dictionary<int, TapGameData> tapGameLevelInfo
        {
            get
            {
                if (m_TapGameLevelInfo == null)
                {
                    m_TapGameLevelInfo = new Dictionary<int, TapGameData>();
                    LitJson.JsonData pLevels = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/ShowTapGameConfig").text)["levels"];
                    foreach (string pLevel in pLevels.Keys)
                    {
                        var pData = new TapGameData();
                        pData.apperaInterval = ReadFloat(pLevels[pLevel]["apperaInterval"]);
                        pData.doubleBtnRate = ReadFloat(pLevels[pLevel]["doubleBtnRate"]);
                        pData.animTime = ReadFloat(pLevels[pLevel]["animTime"]);
                        m_TapGameLevelInfo[int.Parse(pLevel)] = pData;
                    }
                }
                return m_TapGameLevelInfo;
            }
        }

        /// <summary>An effect of the kind (0 on the dancers, 1 on the stage, 2 a sound), at random.</summary>
        public string GetRandomEffect(int pKind)
        {
            string[] pNames = DanceEffectNames[pKind];
            return pNames[Random.Range(0, pNames.Length)];
        }

        /// <summary>An effect of the chosen pack's kinds, at random.</summary>
        public string GetRandomEffectCurPack()
        {
            int[] pKinds = EffectPackKinds[Mathf.Clamp(selectEffectPackIndex, 0, EffectPackKinds.Length - 1)];
            return GetRandomEffect(pKinds[Random.Range(0, pKinds.Length)]);
        }

        /// <summary>Forgets the scenes finished (their stars are to be won again).</summary>
        public void ClearAllHaveCompleteScene()
        {
            CompleteSceneData.Clear();
            haveCompleteData.Clear();
        }

        #endregion
    }
}
