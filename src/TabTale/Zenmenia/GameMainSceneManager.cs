using System.Collections;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The hub's manager: it lets the stars of the finished activities fly into the bar, opens the
    /// stage door once the bar is full and closes it when the show has spent the stars, leads the
    /// tutorial through its steps (the activities, the door, and after the first show the hub's
    /// buttons) and times the hub's parts for analytics.
    /// </summary>
    public class GameMainSceneManager : GameView
    {
        private GameSceneID mCurSceneId = GameSceneID.MainScene;

        public MainSceneUIControl mainSceneUI;
        public GuideSystemControl guideSystem;
        public GameLoadLevelButtonView playShowButton;

        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GameMainController mainCtrl { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }
        [Inject]
        public CloseOrOpenDoor closeOrOpenDoorSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            nameButtonSignal.AddListener(OnButtonClick);
            gameData.ChangeMainSceneIdSignal.AddListener(ChangeMainSceneId);
            // The tutorial's crew scene sends the player back here; the door then leads on to the
            // first show.
            bool pCrewChosen = !mainCtrl.GuideOver && gameData.lastSceneId == GameSceneID.SelectCrew;
            playShowButton.targetSceneId = pCrewChosen ? GameSceneID.Show : GameSceneID.SelectCrew;
            guideSystem.MaskUI.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            nameButtonSignal.RemoveListener(OnButtonClick);
            gameData.ChangeMainSceneIdSignal.RemoveListener(ChangeMainSceneId);
            pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            base.OnUnRegister();
        }

        protected override void Start()
        {
            base.Start();
            StartCoroutine(EnterScene());
        }

        /// <summary>
        /// After the views have read the record: the stars that the show spent leave the bar and
        /// the door; the stars still pending fly once the activity panel is open; then the door
        /// and the tutorial's step follow.
        /// </summary>
        IEnumerator EnterScene()
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!mainCtrl.SceneTranstionFinished);
            pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);

            if (gameData.mCurGetStarNum > recordStateModel.currentStar)
            {
                gameData.mCurGetStarNum = recordStateModel.currentStar;
                mainSceneUI.mainProgressBar.UpdateProgeress();
            }
            if (gameData.DoorIsOpen && gameData.mCurGetStarNum < recordStateModel.maxStar)
            {
                closeOrOpenDoorSignal.Dispatch(false);
            }

            if (gameData.CompleteSceneData.Count > 0)
            {
                mainSceneUI.OnStarAnimOverCallback = OnStarAnimOver;
                mainSceneUI.OnEnterPanelAnimOverCallbackOnce = () => mainSceneUI.StartCoroutine(mainSceneUI.showGetStar());
                mainSceneUI.ShowEnterPanel(true);
            }
            else
            {
                OnPanelClosed();
            }
        }

        /// <summary>
        /// Once the guide is over the player closes the panel; during it the dance step shows over
        /// the panel, the others close it first.
        /// </summary>
        void OnStarAnimOver()
        {
            if (mainCtrl.GuideOver)
            {
                return;
            }
            if (recordStateModel.curGuideIndex == 1)
            {
                ShowGuideStep();
            }
            else
            {
                HidePanel();
            }
        }

        void OnButtonClick(string pButtonName)
        {
            switch (pButtonName)
            {
                case "ActivitiesButton":
                    mainSceneUI.ShowEnterPanel(true);
                    break;
                case "ActivityBackButton":
                    HidePanel();
                    break;
            }
        }

        void HidePanel()
        {
            mainSceneUI.OnProgressBarBackCallBack = OnPanelClosed;
            mainSceneUI.HideEnterScenePanel();
            mainSceneUI.IsShowEnterPanel = false;
            gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.MainScene);
        }

        /// <summary>The bar is back beside the door: a full bar opens it.</summary>
        void OnPanelClosed()
        {
            if (!gameData.DoorIsOpen && gameData.mCurGetStarNum >= recordStateModel.maxStar)
            {
                closeOrOpenDoorSignal.Dispatch(true);
            }
            if (!mainCtrl.GuideOver)
            {
                ShowGuideStep();
            }
        }

        /// <summary>
        /// The tutorial's step: dress up (0) and design the dance (1) in the activity panel, where
        /// the other activities are grey; the door (2); after the first show, two steps on the hub
        /// (3, 4), the activities (5) and the rank (6), each touched to go on.
        /// </summary>
        void ShowGuideStep()
        {
            switch (recordStateModel.curGuideIndex)
            {
                case 0:
                    guideSystem.OnTargetBtnTouch = () => ShowActivity(GameSceneID.Dress);
                    break;
                case 1:
                    guideSystem.OnTargetBtnTouch = () => ShowActivity(GameSceneID.Dance);
                    if (mainSceneUI.IsShowEnterPanel)
                    {
                        GreyOtherActivities(GameSceneID.Dance);
                    }
                    break;
                case 2:
                    guideSystem.OnTargetBtnTouch = null;
                    mainSceneUI.ShowOrHideGuide(true, mainSceneUI.DoorControl.transform.localPosition);
                    break;
                case 5:
                    guideSystem.OnTargetBtnTouch = delegate
                    {
                        recordStateModel.curGuideIndex++;
                        HidePanel();
                    };
                    mainSceneUI.OnEnterPanelAnimOverCallbackOnce = delegate
                    {
                        guideSystem.ShowGuide();
                        guideSystem.SetGuideHandAble(true);
                    };
                    mainSceneUI.ShowEnterPanel(true);
                    return;
                case 6:
                    guideSystem.OnTargetBtnTouch = delegate
                    {
                        recordStateModel.curGuideIndex++;
                        guideSystem.MaskUI.SetActive(false);
                    };
                    mainSceneUI.ShowRankButton();
                    break;
                default:
                    guideSystem.OnTargetBtnTouch = delegate
                    {
                        recordStateModel.curGuideIndex++;
                        ShowGuideStep();
                    };
                    break;
            }
            guideSystem.ShowGuide();
        }

        /// <summary>Opens the activity panel with only that activity in colour.</summary>
        void ShowActivity(GameSceneID pSceneId)
        {
            guideSystem.MaskUI.SetActive(false);
            if (mainSceneUI.IsShowEnterPanel)
            {
                GreyOtherActivities(pSceneId);
                return;
            }
            mainSceneUI.OnEnterPanelAnimOverCallbackOnce = () => GreyOtherActivities(pSceneId);
            mainSceneUI.ShowEnterPanel(true);
        }

        void GreyOtherActivities(GameSceneID pSceneId)
        {
            gameData.enterSceneColorGreySignal.Dispatch(pSceneId, new Color(0.5f, 0.5f, 0.5f, 1));
        }

        /// <summary>Times each part of the hub (the hub, its activity panel, a saved video).</summary>
        void ChangeMainSceneId(GameSceneID pSceneId)
        {
            if (pSceneId == mCurSceneId)
            {
                return;
            }
            pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            mCurSceneId = pSceneId;
            pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
        }
    }
}
