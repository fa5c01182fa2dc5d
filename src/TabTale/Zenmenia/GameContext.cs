/*
 * Registers what the game's views, controllers and commands get by injection, and which command
 * each of some signals runs. Signals are bound as single shared instances, so a dispatch from one
 * view reaches listeners that other views or controllers added to the same object. For example, a
 * clinic tool dispatches ClinicPlayAniSignal and whatever listens on that signal hears it. Some
 * models and controllers are bound to ready-made objects: one GameData made here, and components
 * taken from the context view's object. One binding reads back an earlier one, so the order of the
 * lines matters.
 */
using strange.extensions.context.impl;
using TabTale;
using TabTale.Analytics;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's context: the models, services and signals that views and commands inject, and
    /// the command that each signal runs. The controllers that outlive the scenes sit on the
    /// root object beside the context view and are bound as they are.
    /// </summary>
    public class GameContext : Context
    {
        /// <summary>
        /// Every binding is made in this constructor, so it exists before anything in the context
        /// asks for an injection. The view passed in is the context view, and its GameObject must
        /// carry the three controller components read below.
        /// </summary>
        public GameContext(MonoBehaviour view) : base(view)
        {
            // models and the game's controllers
            injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
            // GameData's constructor stores itself in the static GameData.Instance. Because of
            // that, the injected GameData and GameData.Instance are the same object, as long as
            // nothing else constructs a GameData later.
            injectionBinder.Bind<GameData>().ToValue(new GameData());
            // GetComponent looks only on the context view's own GameObject. These controllers are
            // therefore shared by reference: each injection hands out the component found there,
            // not a new object.
            injectionBinder.Bind<GameMainController>().ToValue(view.GetComponent<GameMainController>());
            injectionBinder.Bind<GamePluginManager>().ToValue(view.GetComponent<GamePluginManager>());
            injectionBinder.Bind<StoreData>().ToValue(view.GetComponent<StoreData>());

            // the publisher's services
            injectionBinder.Bind<SoundManager>().ToSingleton();
            injectionBinder.Bind<MusicManager>().ToSingleton();
            // When an interface is bound To a class and then ToSingleton, every injection of the
            // interface gets the one instance of that class.
            injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
            injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
            injectionBinder.Bind<IRewardedAds>().To<RewardedAds>().ToSingleton();
            injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
            injectionBinder.Bind<IBillingService>().To<BillingService>().ToSingleton();
            injectionBinder.Bind<InventoryStateModel>().ToSingleton();
            injectionBinder.Bind<ItemConfigModel>().ToSingleton();
            injectionBinder.Bind<IAPConfigModel>().ToSingleton();
            // The IBackButtonService binding further down reads this instance back, so this line
            // has to run first.
            injectionBinder.Bind<BackButtonService>().ToSingleton();

            // the publisher's signals
            injectionBinder.Bind<IAPPurchaseDoneSignal>().ToSingleton();
            injectionBinder.Bind<PurchasesRestoredSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdReadySignal>().ToSingleton();
            injectionBinder.Bind<LocationClosedSignal>().ToSingleton();
            injectionBinder.Bind<RequestInterstitialSignal>().ToSingleton();
            injectionBinder.Bind<RequestAppShelfSignal>().ToSingleton();

            // the game's signals
            injectionBinder.Bind<GameLoadLevelSignal>().ToSingleton();
            injectionBinder.Bind<GameLoadLevelFinishedSignal>().ToSingleton();
            injectionBinder.Bind<GameDelayLoadLevelSignal>().ToSingleton();
            injectionBinder.Bind<GameSceneLockMaskSignal>().ToSingleton();
            injectionBinder.Bind<GameSceneLockAutoToMiniStore>().ToSingleton();
            injectionBinder.Bind<RequestDressCodesSignal>().ToSingleton();
            injectionBinder.Bind<DressCodesChangeSignal>().ToSingleton();
            injectionBinder.Bind<RequestGeneralLocalNotificationSignal>().ToSingleton();
            injectionBinder.Bind<RankAttenuationSignal>().ToSingleton();
            injectionBinder.Bind<RequestRefreshButtonRvSignal>().ToSingleton();
            injectionBinder.Bind<StoreUpdatePriceSignal>().ToSingleton();
            injectionBinder.Bind<GameCommonNameButtonSignal>().ToSingleton();
            injectionBinder.Bind<ForbidButtonUITouchSignal>().ToSingleton();
            injectionBinder.Bind<SendGameSceneIdSignal>().ToSingleton();
            injectionBinder.Bind<GameUITouchDownAnimationSignal>().ToSingleton();
            injectionBinder.Bind<GameUITouchUpAnimationSignal>().ToSingleton();

            // the touches and gestures (GameGestureView hands them on)
            injectionBinder.Bind<DownEventSignal>().ToSingleton();
            injectionBinder.Bind<UpEventSignal>().ToSingleton();
            injectionBinder.Bind<TapGestureSignal>().ToSingleton();
            injectionBinder.Bind<DragGestureSignal>().ToSingleton();
            injectionBinder.Bind<TwoFingerDragGestureSignal>().ToSingleton();
            injectionBinder.Bind<PinchGestureSignal>().ToSingleton();
            injectionBinder.Bind<SwipeGestureSignal>().ToSingleton();

            // the command that each signal runs
            commandBinder.Bind<GameLoadLevelSignal, GameLoadLevelButtonCommand>();
            commandBinder.Bind<GameSceneLockMaskSignal, GameSceneLockMaskCommand>();
            commandBinder.Bind<RequestDressCodesSignal, RequestDressCodesCommand>();
            commandBinder.Bind<RequestGeneralLocalNotificationSignal, RequestGeneralLocalNotificationCommand>();
            commandBinder.Bind<RankAttenuationSignal, RankAttenuationCommand>();

            // Cover page
            injectionBinder.Bind<GamePlayerDressController>().ToSingleton();
            injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
            injectionBinder.Bind<NetworkCheck>().ToSingleton();
            injectionBinder.Bind<PsdkSessionStartSignal>().ToSingleton();
            injectionBinder.Bind<ShowOrHideMoreAppsSignal>().ToSingleton();
            injectionBinder.Bind<TermsOfUseSignal>().ToSingleton();
            injectionBinder.Bind<GameForParentSignal>().ToSingleton();
            injectionBinder.Bind<GameShowRateUsSignal>().ToSingleton();
            injectionBinder.Bind<RateUsCloseSignal>().ToSingleton();
            injectionBinder.Bind<SetButtonStateSignal>().ToSingleton();
            commandBinder.Bind<TermsOfUseSignal, GameTermsOfUseButtonCommand>();
            commandBinder.Bind<GameForParentSignal, GameForParentButtonCommand>();
            commandBinder.Bind<GameShowRateUsSignal, GameShowRateUsCommand>();

            // Stores, in-app purchases and rewarded video
            injectionBinder.Bind<StoreManager>().ToSingleton();
            injectionBinder.Bind<ProducteItemClickSingle>().ToSingleton();
            injectionBinder.Bind<StorePopupCloseSignal>().ToSingleton();
            injectionBinder.Bind<RequestRewardedAdsSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdResultSignal>().ToSingleton();
            commandBinder.Bind<RequestRewardedAdsSignal, RequestRewardedAdsCommand>();

            // Dance design
            injectionBinder.Bind<IBackButtonService>().ToValue(injectionBinder.GetInstance<BackButtonService>());
            injectionBinder.Bind<ProcessDanceStepSignal>().ToSingleton();
            injectionBinder.Bind<HandleCommonNameButtonSignal>().ToSingleton();
            injectionBinder.Bind<GameMusicListHoldSignal>().ToSingleton();
            injectionBinder.Bind<DanceSaveFinishSignal>().ToSingleton();
            injectionBinder.Bind<GameRequestGiftSignal>().ToSingleton();

            // Map and hub
            injectionBinder.Bind<CanClickButtonSignal>().ToSingleton();
            injectionBinder.Bind<GameLoadMyStatusSignal>().ToSingleton();
            injectionBinder.Bind<MapStarFlyFinishSignal>().ToSingleton();
            injectionBinder.Bind<CloseRankAndVideoSignal>().ToSingleton();
            injectionBinder.Bind<EnterSceneBtnEnableSignal>().ToSingleton();
            injectionBinder.Bind<CloseOrOpenDoor>().ToSingleton();
            injectionBinder.Bind<ProgressBarSignal>().ToSingleton();
            commandBinder.Bind<GameLoadMyStatusSignal, GameLoadMyStatusCommand>();

            // Home and crew
            injectionBinder.Bind<TallenorAssetsManager>().ToSingleton();
            injectionBinder.Bind<InitUICategoryButtonSignal>().ToSingleton();
            injectionBinder.Bind<InitUICategoryItemButtonSignal>().ToSingleton();
            injectionBinder.Bind<UICategoryButtonSelectSignal>().ToSingleton();
            injectionBinder.Bind<GiftGoldMoveFinishSignal>().ToSingleton();
            injectionBinder.Bind<CCPopupViewCloseSignal>().ToSingleton();
            injectionBinder.Bind<SelectCrewSignal>().ToSingleton();
            injectionBinder.Bind<SelectCrewColorSignal>().ToSingleton();

            // Hair salon and activity completion
            injectionBinder.Bind<PayItemAnimationSignal>().ToSingleton();
            injectionBinder.Bind<GenerateStarSingal>().ToSingleton();
            injectionBinder.Bind<ChangeHairColorSignal>().ToSingleton();
            injectionBinder.Bind<PlayIdleAniSignal>().ToSingleton();
            injectionBinder.Bind<ChangeMaterialColorSignal>().ToSingleton();
            injectionBinder.Bind<ChangeNextItemSignal>().ToSingleton();
            injectionBinder.Bind<ChangePreviousItemSignal>().ToSingleton();
            injectionBinder.Bind<ChangeHairTypeSignal>().ToSingleton();
            injectionBinder.Bind<ChangeButtonSelectSignal>().ToSingleton();
            injectionBinder.Bind<RequestAssetIconSignal>().ToSingleton();
            injectionBinder.Bind<ResultAssetIconSignal>().ToSingleton();
            injectionBinder.Bind<GoldMoveFinishSignal>().ToSingleton();
            injectionBinder.Bind<ProgressBarScoreSignal>().ToSingleton();
            injectionBinder.Bind<CloseBubbleTipSignal>().ToSingleton();
            commandBinder.Bind<GameRequestGiftSignal, GameRequestGiftCommand>();

            // Saved videos and rank
            injectionBinder.Bind<MusicSongIsPreparedToPlaySignal>().ToSingleton();

            // Dress up
            injectionBinder.Bind<TallenorUICategoryData>();
            injectionBinder.Bind<CreateUICategorySignal>().ToSingleton();
            injectionBinder.Bind<RequestPlayAnimSignal>().ToSingleton();
            injectionBinder.Bind<DressAniPlaySignal>().ToSingleton();
            injectionBinder.Bind<UICategoryItemButtonSelectSignal>().ToSingleton();

            // Photo studio
            injectionBinder.Bind<TallenorAssetData>();
            injectionBinder.Bind<GameCommonIdButtonSignal>().ToSingleton();
            injectionBinder.Bind<PhotoInitBgImageByTypeSignal>().ToSingleton();
            injectionBinder.Bind<PhotoStudioBgImageMoveSignal>().ToSingleton();
            injectionBinder.Bind<RequestPickImageByAlbumSignal>().ToSingleton();
            injectionBinder.Bind<ResultPickImageByAlbumSignal>().ToSingleton();
            injectionBinder.Bind<PhotoAlbumSaveImageSignal>().ToSingleton();
            injectionBinder.Bind<SelectCoverChangeSignal>().ToSingleton();
            injectionBinder.Bind<CameraResetSignal>().ToSingleton();
            commandBinder.Bind<RequestPickImageByAlbumSignal, RequestPickImageByAlbumCommand>();
            commandBinder.Bind<PhotoAlbumSaveImageSignal, PhotoAlbumSaveImageCommand>();

            // Training room
            injectionBinder.Bind<TShowSendScoreSignal>().ToSingleton();
            injectionBinder.Bind<TShowCameraEffectSignal>().ToSingleton();
            injectionBinder.Bind<ScoreValueResetSignal>().ToSingleton();
            injectionBinder.Bind<ScoreBarFullSignal>().ToSingleton();
            injectionBinder.Bind<TShowScoreChangeSignal>().ToSingleton();
            injectionBinder.Bind<TimeOutSignal>().ToSingleton();
            injectionBinder.Bind<PauseTimeSignal>().ToSingleton();
            injectionBinder.Bind<SetTrainingTypeSignal>().ToSingleton();
            injectionBinder.Bind<ScoreAddAnimationSignal>().ToSingleton();
            injectionBinder.Bind<TrainingOpenGiftPanel>().ToSingleton();
            injectionBinder.Bind<OnPopupClosedSingnal>().ToSingleton();
            injectionBinder.Bind<GenerateTraningStarSignal>().ToSingleton();

            // Spa and clinic
            injectionBinder.Bind<GameMakeupController>().ToSingleton();
            // Only one kit exists. It is built here with both constructor arguments null, and
            // every class that injects TallenorMakeupPaintKit shares it.
            injectionBinder.Bind<TallenorMakeupPaintKit>().ToValue(new TallenorMakeupPaintKit(null, null));
            injectionBinder.Bind<GameSpaSetupSignal>().ToSingleton();
            injectionBinder.Bind<SpaCleanMainPaintSignal>().ToSingleton();
            injectionBinder.Bind<SpaCategoryOverSignal>().ToSingleton();
            injectionBinder.Bind<SpaNozzleStatusSignal>().ToSingleton();
            injectionBinder.Bind<ShowOrHideSpaPlateSignal>().ToSingleton();
            injectionBinder.Bind<MoveModelByPosSignal>().ToSingleton();
            injectionBinder.Bind<ShowOrHideToolTipSignal>().ToSingleton();
            injectionBinder.Bind<CreateUICategoryItemsSignal>().ToSingleton();
            injectionBinder.Bind<UICategoryButtonSelectByNameSignal>().ToSingleton();
            injectionBinder.Bind<GameDesignSkinColorByTextureSignal>().ToSingleton();
            // Clinic tools listen for IsClinicCanDragSignal's bool. True lets a tool that hasn't
            // been used take touches again; false makes every tool let touches through.
            injectionBinder.Bind<IsClinicCanDragSignal>().ToSingleton();
            // A clinic tool dispatches its GameClinicItemId on this signal when it is used,
            // whether by a tap or by being dropped on the patient.
            injectionBinder.Bind<ClinicPlayAniSignal>().ToSingleton();
            // The clinic tray slides to its upY or downY for the MoveType carried here, taking 0.3
            // seconds.
            injectionBinder.Bind<ClinicItemUpDownStateSignal>().ToSingleton();
            // A dragged clinic tool dispatches PlayStandLoopSignal when the drag begins. It
            // dispatches StopPlayStandLoopSignal when the drag ends, before it checks where the
            // tool was let go.
            injectionBinder.Bind<PlayStandLoopSignal>().ToSingleton();
            injectionBinder.Bind<StopPlayStandLoopSignal>().ToSingleton();
            // During a spray drag, this signal fires at most once, the first time the pointer
            // comes over the patient's area.
            injectionBinder.Bind<PlaySparyAnimSingal>().ToSingleton();
            commandBinder.Bind<GameSpaSetupSignal, GameSpaSetupCommand>();
            commandBinder.Bind<SpaCleanMainPaintSignal, SpaCleanMainPaintCommand>();

            // Make-up
            injectionBinder.Bind<InitMakeupDragToolViewSignal>().ToSingleton();
            injectionBinder.Bind<HideMakeupDragToolViewSignal>().ToSingleton();
            injectionBinder.Bind<GameMakeupSetupSignal>().ToSingleton();
            injectionBinder.Bind<UIItemInitFinishedSignal>().ToSingleton();
            // GameMakeupSetupSignal is the last signal in this constructor given a command.
            // Dispatching it runs GameMakeupSetupCommand.
            commandBinder.Bind<GameMakeupSetupSignal, GameMakeupSetupCommand>();

            // Show
            injectionBinder.Bind<GameStateModel>().ToSingleton();
        }
    }
}
