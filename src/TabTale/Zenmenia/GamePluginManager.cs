/*
 * Acts as a single game-wide helper component that sets itself up on registration and then serves
 * other game code. Setup builds the camera-flip device lists, starts the per-minute play timer and
 * counts a session, picks the UI language, schedules local notifications once the guide is over
 * and fills the permission bit map. Afterwards it offers rewarded-ad checks, camera capture and
 * PNG file helpers, analytics event builders and an Android runtime-permission flow. Most helpers
 * read or update the shared recordStateModel and gameData, which hold close time, session and
 * minute counters, click counts and permission flags. RequestPremission depends on
 * InitPermissionFlagMapping having run during registration.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;
using TabTale.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Events;
using TabTale.Publishing;
using Stores;

#endregion

namespace TabTale.Zenmenia
{
    /// <summary>
    /// OnRegister reads the injected properties below, so injection must have filled them before
    /// registration runs; the static Instance getter hands the first registered copy to other code.
    /// </summary>
    public class GamePluginManager : GameView
    {
        #region PERMISSION

        /// <summary>
        /// These Android permission names are the keys of mPermissionFlagsMapping;
        /// RequestPremission passes any other name straight to its end action as not granted.
        /// </summary>
        public const string PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
        public const string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
        public const string PERMISSION_CAMERA = "android.permission.CAMERA";

        #endregion


        #region Fields

        #region private fields

        /// <summary>
        /// Maps a permission name to a bit in recordStateModel.PermissionRequestFlag. Read and
        /// write storage share bit 2, so asking for one also marks the other as already asked.
        /// </summary>
        private Dictionary<string, int> mPermissionFlagsMapping;

        /// <summary>
        /// Holds the first registered copy; any later copy destroys its own component in OnRegister
        /// and does no setup.
        /// </summary>
        private static GamePluginManager instance = null;

        private const float recorDuration = 60.0f;

        /// <summary>
        /// Time.time at which the next whole minute of play is counted; CheckRecordTime moves it
        /// forward 60 seconds each time it fires.
        /// </summary>
        private float timeRecord;

        /// <summary>
        /// When true, ShowWatchRvConfirmPopup opens a yes/no popup and waits for an answer instead
        /// of finishing at once.
        /// </summary>
        private bool clickRvIsDebugMode = false;
        /// <summary>
        /// Handle of the debug popup opened by ShowWatchRvConfirmPopup; its Parent is searched for
        /// the Image_Yes and Image_No buttons.
        /// </summary>
        private IModalHandle watchRvConfirmPopup;

        #endregion

        #endregion

        #region Inject

        /// <summary>
        /// Dispatched by RegisterNotification only after the guide is over and no modal is showing.
        /// </summary>
        [Inject]
        public RequestGeneralLocalNotificationSignal requestGeneralLocalNotificationSignal
        {
            get;
            set;
        }

        [Inject]
        public RequestDressCodesSignal requestDressCodesSignal
        {
            get;
            set;
        }

        [Inject]
        public DressCodesChangeSignal dressCodesChangeSignal
        {
            get;
            set;
        }

        /// <summary>
        /// Every LogEvent, LogStartEvent and LogEndEvent overload, and the scene and store
        /// recorders, send their events through this service.
        /// </summary>
        [Inject]
        public IAnalyticsService flurryAnalystics
        {
            get;
            set;
        }

        /// <summary>
        /// Shared persisted state: CloseAppTime, totalSessionNum, totalTime in minutes, purchase
        /// count, star values, guide index, permission flags and the one-shot event keys used by
        /// RecordFirstFlowFlurry and RecordDicFlurry.
        /// </summary>
        [Inject]
        public GameRecordStateModel recordStateModel
        {
            get;
            set;
        }

        [Inject]
        public GameData gameData
        {
            get;
            set;
        }

        /// <summary>
        /// Each readiness change is relayed by ProcessRvReadyEvetnt to refreshRvSignal, whatever
        /// the ready value is.
        /// </summary>
        [Inject]
        public RewardedAdReadySignal rewardedAdReadySignal
        {
            get;
            set;
        }

        [Inject]
        public RequestRefreshButtonRvSignal refreshRvSignal
        {
            get;
            set;
        }

        [Inject]
        public InventoryStateModel inventoryStateModel
        {
            get;
            set;
        }

        /// <summary>
        /// Dispatched once per full week away, up to three times, by RankAttenuation.
        /// </summary>
        [Inject]
        public RankAttenuationSignal rankAttenuationSignal
        {
            get;
            set;
        }

        [Inject]
        public IRewardedAds rewardedAds
        {
            get;
            set;
        }

        [Inject]
        public IModalityManager modalityManager
        {
            get;
            set;
        }

        /// <summary>
        /// ShowAlert listens to this signal to learn which alert button was pressed, by the button
        /// name it carries.
        /// </summary>
        [Inject]
        public GameCommonNameButtonSignal namebuttonSignal
        {
            get;
            set;
        }

        #endregion

        #region Life Cycle

        /// <summary>
        /// Set when the app loses focus, so OnApplicationQuit keeps the CloseAppTime saved at that
        /// moment instead of overwriting it; cleared again when focus returns.
        /// </summary>
        private bool IsRegisterLevelDropNotifications;

        /// <summary>
        /// The singleton check runs before any setup, so a duplicate copy neither counts another
        /// session nor adds a second ad-ready listener. InitRecordTime increments totalSessionNum
        /// on each successful registration, and the permission map is built last, so
        /// RequestPremission must not be started before this method has run.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            if (instance != null)
            {
                // Destroy(this) removes only this component, not its GameObject; the return skips
                // the setup below for the duplicate.
                Destroy(this);
                return;
            }

            instance = this;
            // Music starts switched on for every registered session; MusicIsOn is not loaded from
            // saved state here.
            MusicIsOn = true;

            rewardedAdReadySignal.AddListener(ProcessRvReadyEvetnt);

            InitScaleReverseDevices();
            InitRecordTime();
            InitLanguage();
            // Does nothing until the guide is finished; OnApplicationFocus calls it again each
            // time focus comes back.
            RegisterLocalNotification();
            requestDressCodesSignal.Dispatch();

            InitPermissionFlagMapping();
        }

        /// <summary>
        /// Runs rank attenuation once when the component starts, measured against the CloseAppTime
        /// saved at the last quit or focus loss.
        /// </summary>
        private void Start()
        {
            RankAttenuation();
        }

        //just for debug purpose 
        public bool ClickRvIsDebugMode
        {
            get { return clickRvIsDebugMode; }
        }

        /// <summary>
        /// Returns false whenever the NoAds product has been purchased, without asking the ad
        /// service; otherwise returns the service's IsAdReady result.
        /// </summary>
        public bool RvIsReady
        {
            get { return StoreData.Instance.IsPurchased(GameProductID.NoAds) ? false : rewardedAds.IsAdReady(); }
        }

        /// <summary>
        /// Coroutine that reports through pAction(isDebugMode, shouldReward). Outside debug mode
        /// the popup branch is skipped, the loop never waits, and pAction receives (false, false)
        /// in the first step. In debug mode Yes gives (true, true) and No gives (true, false).
        /// </summary>
        public IEnumerator ShowWatchRvConfirmPopup(Action<bool, bool> pAction)
        {
            bool pPopupIsOpen = false;
            bool pShouldReward = false;
            if (clickRvIsDebugMode)
            {
                watchRvConfirmPopup = modalityManager.Add(new AppModalHandle("UIPrefabs/DebugWatchRvPopup", IModalMaskType.NonMasked), true, false);
                pPopupIsOpen = true;
                var pYesButton = watchRvConfirmPopup.Parent.transform.FindNode("Image_Yes", true).GetComponent<Button>();
                // The two handlers capture the local flags, so the coroutine's wait loop sees the
                // change on its next frame.
                pYesButton.onClick.AddListener(delegate
                {
                    pPopupIsOpen = false;
                    pShouldReward = true;
                });
                var pNoButton = watchRvConfirmPopup.Parent.transform.FindNode("Image_No", true).GetComponent<Button>();
                pNoButton.onClick.AddListener(delegate
                {
                    pPopupIsOpen = false;
                    pShouldReward = false;
                });
            }

            // Polls once per frame until a popup button clears pPopupIsOpen; in debug mode nothing
            // else ends this wait.
            while (pPopupIsOpen)
            {
                yield return new WaitForEndOfFrame();
            }

            if (pAction != null)
            {
                pAction(clickRvIsDebugMode, pShouldReward);
            }
        }

        /// <summary>
        /// Counts whole weeks since the saved close time and dispatches one attenuation per week,
        /// capped at three. Duration() makes the span positive even if the clock went backwards.
        /// Example: 10.5 days gives 10.5 / 7 = 1.5, truncated to 1 dispatch; 20 days gives 2; 21
        /// days or more gives 3; under 7 days gives none.
        /// </summary>
        void RankAttenuation()
        {

            DateTime EndTime = DateTime.Now;

            TimeSpan span = EndTime.Subtract(recordStateModel.CloseAppTime).Duration();

            int span_day = span.Days;
            int span_hour = span.Hours;
            int span_min = span.Minutes;
            float day = (float)span.TotalDays;
            int outPut = 0;
            // Only TotalDays is used for the count; the day, hour and minute parts above do not
            // affect it.
            if (day >= 7 && day < 21)
            {
                outPut = (int)Math.Truncate(day / 7);
            }
            else if (day >= 21)
            {
                outPut = 3;
            }
            for (int i = 0; i < outPut; i++)
            {
                rankAttenuationSignal.Dispatch();
            }
        }

        #endregion

        #region Instance

        public static GamePluginManager Instance
        {
            get { return instance; }
        }

        #endregion




        public void InitLevelDropNotifications(bool pCancelAllOldOnes)
        {

        }

        /// <summary>
        /// When focus was lost before quitting, the close time saved then is kept, because
        /// IsRegisterLevelDropNotifications is still true.
        /// </summary>
        void OnApplicationQuit()
        {
            if (!IsRegisterLevelDropNotifications)
            {
                recordStateModel.CloseAppTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Losing focus stores the close time and blocks the overwrite in OnApplicationQuit;
        /// regaining focus clears that block and schedules local notifications again.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                IsRegisterLevelDropNotifications = true;
                recordStateModel.CloseAppTime = DateTime.Now;
            }
            else
            {
                IsRegisterLevelDropNotifications = false;
                RegisterLocalNotification();
            }
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
        }

        /// <summary>
        /// Runs every frame so the play-minute counter advances while the component is active.
        /// </summary>
        void Update()
        {
            CheckRecordTime();
        }

        #region process notofication event

        /// <summary>
        /// True while a RegisterNotification coroutine is pending, so repeated calls before it
        /// finishes do not start a second one.
        /// </summary>
        private bool processNotification;
        /// <summary>
        /// Returns early until gameData reports the guide as over for the current guide index, and
        /// while a previous registration is still waiting for modals to close.
        /// </summary>
        public void RegisterLocalNotification()
        {
            if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                return;
            }

            if (processNotification)
            {
                return;
            }

            processNotification = true;
            StartCoroutine(RegisterNotification());
        }

        /// <summary>
        /// Waits two end-of-frame points, then one more frame at a time while any modal is present,
        /// and only then dispatches the notification request and clears processNotification.
        /// </summary>
        IEnumerator RegisterNotification()
        {
            // add delay to avoid the case that general notification is called when modals are closed
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            while (modalityManager.IsModalPresent)
            {
                yield return new WaitForEndOfFrame();
            }

            requestGeneralLocalNotificationSignal.Dispatch();
            processNotification = false;
        }

        /// <summary>
        /// The ready flag is ignored; any change refreshes the rewarded-ad buttons, which then read
        /// RvIsReady themselves.
        /// </summary>
        private void ProcessRvReadyEvetnt(bool pIsReady)
        {
            refreshRvSignal.Dispatch();
        }

        #endregion

        #region take screen capture

        /// <summary>
        /// Joins temporaryCachePath, pName and ".png" with no separator added, unlike
        /// GetTextureTemporaryCachePath which inserts "/".
        /// </summary>
        public string ScreenshotPath(string pName)
        {
            return Application.temporaryCachePath + pName + ".png";
        }

        /// <summary>
        /// Returns null when no asset of type T exists at pResName under a Resources folder.
        /// </summary>
        public static T LoadResourceMatchDevice<T>(string pResName) where T : UnityEngine.Object
        {
            T pTarget = Resources.Load(pResName, typeof(T)) as T;
            if (pTarget != null)
            {
                return pTarget;
            }

            pTarget = Resources.Load(pResName, typeof(T)) as T;
            return pTarget;
        }

        public int curAlbumImageIndex
        { get; set; }
         
         /// <summary>
         /// Renders pCamera once into a temporary RenderTexture with a 24-bit depth buffer and
         /// copies the pixels into a new RGB24 texture of the same size. The caller owns the
         /// returned texture and must destroy it when done.
         /// </summary>
         public Texture2D TakeCameraScreenCapture(Camera pCamera, int pImageWidth, int pImageHeight)
        {
            RenderTexture pTargetRenderTexture = new RenderTexture(pImageWidth, pImageHeight, 24);
            pCamera.targetTexture = pTargetRenderTexture;
           
            pCamera.Render();

            // ReadPixels copies from RenderTexture.active, so the target must be made active
            // before the read.
            RenderTexture.active = pTargetRenderTexture;
       
            Texture2D pTargetTexture = new Texture2D(pImageWidth, pImageHeight, TextureFormat.RGB24, false);
        
            pTargetTexture.ReadPixels(new Rect(0, 0, pImageWidth, pImageHeight), 0, 0);
        
            // Apply uploads the read pixels so the texture can be drawn; without it only the CPU
            // copy holds them.
            pTargetTexture.Apply();

            // The camera target and the active texture are cleared before Release so neither keeps
            // pointing at the destroyed RenderTexture.
            pCamera.targetTexture = null;
            RenderTexture.active = null;
            pTargetRenderTexture.Release();
            Destroy(pTargetRenderTexture);

            return pTargetTexture;
        }

        public Texture2D TempScreenCaptureTexture
        { get; set; }

        /// <summary>
        /// Prefix for temporary capture files; callers append their own suffix before saving.
        /// </summary>
        public string TempTextureName
        {
            get { return "ShowRecordTexture_"; }
        }

        public string characterAvatarImagePath
        {
            get
            {
                return "characterAvatarImage";
            }
        }

        public string characterAvatarImagePathForSmall
        {
            get
            {
                return "characterAvatarImageSamll";
            }
        }
        public string characterAvatarImagePathForBig
        {
            get
            {
                return "characterAvatarImageBig";
            }
        }
        /// <summary>
        /// Encodes to PNG and writes to the path from GetTexturePersistentDataPath, replacing any
        /// existing file of that name; pass the same name to that getter to find the file again.
        /// </summary>
        public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, string pTextureName)
        {
            var bytes = pTargetTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(GetTexturePersistentDataPath(pTextureName), bytes);
        }

        /// <summary>
        /// Example: pTextureName "characterAvatarImage" gives persistentDataPath +
        /// "/characterAvatarImage.png".
        /// </summary>
        public string GetTexturePersistentDataPath(string pTextureName)
        {
            var fileName = Application.persistentDataPath + "/" + pTextureName + ".png";
            return fileName;
        }

        /// <summary>
        /// Same as the persistent save but in the temporary cache folder, whose files the platform
        /// may remove.
        /// </summary>
        public void SaveTextureToTemporaryCachePath(Texture2D pTargetTexture, string pTextureName)
        {
         
            var bytes = pTargetTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(GetTextureTemporaryCachePath(pTextureName), bytes);
        }

        public string GetTextureTemporaryCachePath(string pTextureName)
        {
           
            var fileName = Application.temporaryCachePath + "/" + pTextureName + ".png";
            return fileName;
        }

        public IEnumerator ProcessDownloadImage(string pImagePath, Action<Texture2D> pImageCallBack)
        {
            var pHeaderPath = Application.platform == RuntimePlatform.Android ? "file://" : "file://";

            pImagePath = pHeaderPath + pImagePath;

            Texture2D pPreViewTexture = null;
            using (WWW www = new WWW(pImagePath))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError(www.error);
                    pPreViewTexture = null;
                }
                else
                {
                    pPreViewTexture = www.texture;

                }
            }
            pImageCallBack(pPreViewTexture);
        }

        #endregion

        #region SCALE REVERSE

        /// <summary>
        /// Device-model substrings whose camera image needs its axis flipped relative to the
        /// platform default; filled once by InitScaleReverseDevices.
        /// </summary>
        private List<string> listFrontCamScaleXReverseDevices;
        private List<string> listFrontCamScaleYReverseDevices;
        private List<string> listBackCamScaleXReverseDevices;
        private List<string> listBackCamScaleYReverseDevices;

        private void InitScaleReverseDevices()
        {
            listFrontCamScaleXReverseDevices = new List<string>();
            listFrontCamScaleYReverseDevices = new List<string>();
            listBackCamScaleXReverseDevices = new List<string>();
            listBackCamScaleYReverseDevices = new List<string>();

            listFrontCamScaleXReverseDevices.Add("Amazon KF");
            listFrontCamScaleXReverseDevices.Add("KFJW");

            listFrontCamScaleYReverseDevices.Add("Amazon KF");
            listFrontCamScaleYReverseDevices.Add("KFJW");

            listBackCamScaleXReverseDevices.Add("Amazon KF");
            listBackCamScaleXReverseDevices.Add("Nexus 5X");

            listBackCamScaleYReverseDevices.Add("Amazon KF");
            listBackCamScaleYReverseDevices.Add("Nexus 5X");
        }

        /// <summary>
        /// Starts at -1 on Android and 1 elsewhere, then flips the sign once if the device model
        /// contains any listed substring. Example: an Android device matching the list gets 1,
        /// other Android devices get -1. Contains is case-sensitive, and the list is null until
        /// OnRegister has run.
        /// </summary>
        public float FrontCamScaleXReverse
        {
            get
            {
                var scaleX = Application.platform == RuntimePlatform.Android ? -1.0f : 1.0f;
                foreach (var name in listFrontCamScaleXReverseDevices)
                {
                    if (SystemInfo.deviceModel.Contains(name))
                    {
                        scaleX = -scaleX;
                        break;
                    }
                }
                return scaleX;
            }
        }

        /// <summary>
        /// Starts at 1 on every platform and becomes -1 only on a listed device.
        /// </summary>
        public float FrontCamScaleYReverse
        {
            get
            {
                var scaleY = 1.0f;
                foreach (var name in listFrontCamScaleYReverseDevices)
                {
                    if (SystemInfo.deviceModel.Contains(name))
                    {
                        scaleY = -scaleY;
                        break;
                    }
                }
                return scaleY;
            }
        }

        /// <summary>
        /// Starts at 1 on every platform and becomes -1 only on a listed device.
        /// </summary>
        public float BackCamScaleXReverse
        {
            get
            {
                var scaleX = 1.0f;
                foreach (var name in listBackCamScaleXReverseDevices)
                {
                    if (SystemInfo.deviceModel.Contains(name))
                    {
                        scaleX = -scaleX;
                        break;
                    }
                }
                return scaleX;
            }
        }

        /// <summary>
        /// Starts at -1 on Android and 1 elsewhere; a listed device flips the sign once, so a
        /// matching Android device gets 1.
        /// </summary>
        public float BackCamScaleYReverse
        {
            get
            {
                var scaleY = Application.platform == RuntimePlatform.Android ? -1.0f : 1.0f;
                foreach (var name in listBackCamScaleYReverseDevices)
                {
                    if (SystemInfo.deviceModel.Contains(name))
                    {
                        scaleY = -scaleY;
                        break;
                    }
                }
                return scaleY;
            }
        }

        #endregion


        #region Language

        /// <summary>
        /// Set once by InitLanguage during registration; English until then.
        /// </summary>
        private GameLanguage mLanguage;

        public GameLanguage Language
        {
            get { return mLanguage; }
        }

        public bool IsGFWCustomized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses the game language and then writes the matching localization key into
        /// GameLocalization.language. On Android the locale string from the plugin decides;
        /// elsewhere only SystemLanguage.Chinese changes the default English.
        /// </summary>
        private void InitLanguage()
        {
            mLanguage = GameLanguage.English;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    {
                        var pCurrentLanguage = TallenorCommonAndroid.GetCurrentLanguage();
                        // Prefix match on the locale string. Example: "zh_CN" gives Chinese
                        // Simplified, "zh_TW" or "zh_HK" give Chinese Traditional, and anything
                        // else, such as "fr_FR", stays English.
                        if (pCurrentLanguage.StartsWith("zh_CN"))
                        {
                            mLanguage = GameLanguage.ChineseSimplified;
                        }
                        else if (pCurrentLanguage.StartsWith("zh_TW") || pCurrentLanguage.StartsWith("zh_HK"))
                        {
                            mLanguage = GameLanguage.ChineseTraditional;
                        }

                        break;
                    }
                default:
                    {
                        switch (Application.systemLanguage)
                        {
                            case SystemLanguage.Chinese:
                                {
                                    mLanguage = GameLanguage.ChineseSimplified;
                                    break;
                                }
                        }
                        break;
                    }
            }

            // Marks localization as set before the key is chosen; the key is first reset to
            // English so any language without its own case falls back to it.
            GameLocalization.localizationHasBeenSet = true;
            GameLanguage pLanguage = mLanguage;
            GameLocalization.language = "language_en";
            switch (pLanguage)
            {
                case GameLanguage.ChineseSimplified:
                    GameLocalization.language = "language_zh_CN";
                    break;
                case GameLanguage.ChineseTraditional:
                    GameLocalization.language = "language_zh_HK";
                    break;
                case GameLanguage.Korean:
                    GameLocalization.language = "language_ko_KR";
                    break;
                case GameLanguage.French:
                    GameLocalization.language = "language_fr_FR";
                    break;
                case GameLanguage.Spanish:
                    GameLocalization.language = "language_es_ES";
                    break;
                case GameLanguage.German:
                    GameLocalization.language = "language_de_DE";
                    break;
                case GameLanguage.Italian:
                    GameLocalization.language = "language_it_IT";
                    break;
                case GameLanguage.Portuguese:
                    GameLocalization.language = "language_pt_PT";
                    break;
                case GameLanguage.Russian:
                    GameLocalization.language = "language_ru_RU";
                    break;
                case GameLanguage.Dutch:
                    GameLocalization.language = "language_nl_NL";
                    break;
                case GameLanguage.Japanese:
                    GameLocalization.language = "language_ja_JP";
                    break;
                case GameLanguage.Norwegian:
                    GameLocalization.language = "language_no_NO";
                    break;
                case GameLanguage.Swedish:
                    GameLocalization.language = "language_sv_SE";
                    break;
                case GameLanguage.Danish:
                    GameLocalization.language = "language_da_DK";
                    break;
                case GameLanguage.Dutch_Belgium:
                    GameLocalization.language = "language_nl_BE";
                    break;
                default:
                    GameLocalization.language = "language_en";
                    break;
            }
        }

        #endregion

        #region MUSIC

        [Inject]
        public MusicManager musicManager
        {
            get;
            set;
        }

        public bool MusicIsOn
        {
            get;
            set;
        }

        #endregion

        #region FLURRY PART

        /// <summary>
        /// Sends the event with an empty parameter dictionary rather than null.
        /// </summary>
        public void LogEvent(string pEventName)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            flurryAnalystics.LogEvent(pEventName, pParameterDic);
        }

        public void LogEvent(string pEventName, Dictionary<string, object> pParameterDic)
        {
            flurryAnalystics.LogEvent(pEventName, pParameterDic);
        }

        /// <summary>
        /// Passes true as the third argument for the start of a named event; the matching end is
        /// sent by LogEndEvent with the same name through EndLogEvent.
        /// </summary>
        public void LogStartEvent(string pEventName)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            flurryAnalystics.LogEvent(pEventName, pParameterDic, true);
        }

        public void LogEndEvent(string pEventName)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            flurryAnalystics.EndLogEvent(pEventName, pParameterDic);
        }

        public void LogEvent(string pEventName, string pParaName, string pParaValue)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            pParameterDic.Add(pParaName, pParaValue);
            flurryAnalystics.LogEvent(pEventName, pParameterDic);
        }

        public void LogStartEvent(string pEventName, string pParaName, string pParaValue)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            pParameterDic.Add(pParaName, pParaValue);
            flurryAnalystics.LogEvent(pEventName, pParameterDic, true);
        }

        public void LogEndEvent(string pEventName, string pParaName, string pParaValue)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            pParameterDic.Add(pParaName, pParaValue);
            flurryAnalystics.EndLogEvent(pEventName, pParameterDic);
        }

        /// <summary>
        /// Pairs names and values by index. pParaValues must be at least as long as pParaNames or
        /// the loop throws, and a repeated name throws from Dictionary.Add.
        /// </summary>
        public void LogEvent(string pEventName, string[] pParaNames, string[] pParaValues)
        {
            Dictionary<string, object> pParameterDic = new Dictionary<string, object>();
            for (int i = 0; i < pParaNames.Length; i++)
            {
                pParameterDic.Add(pParaNames[i], pParaValues[i]);
            }
            flurryAnalystics.LogEvent(pEventName, pParameterDic);
        }
		#region record time on app
		/// <summary>
		/// Schedules the first counted minute 60 seconds after registration and counts one more
		/// session in the shared state.
		/// </summary>
		private void InitRecordTime ()
		{
			timeRecord = Time.time + 60.0f;
			recordStateModel.totalSessionNum++;
		}

		/// <summary>
		/// Adds one to totalTime each time Time.time passes the scheduled mark, so totalTime counts
		/// minutes of play. Time.time follows Time.timeScale, so paused or slowed play counts less.
		/// Example: registered at 5 s, the first minute is counted at the first frame after 65 s
		/// and the next mark is 60 s later.
		/// </summary>
		private void CheckRecordTime ()
		{
			if (timeRecord < Time.time) {
				timeRecord = Time.time + 60.0f;
				recordStateModel.totalTime = recordStateModel.totalTime + 1;
			}
		}
		#endregion

		#region NEW FLURRY

		/// <summary>
		/// Returns the short analytics label for a scene. Any scene without a case, including None,
		/// gives an empty string, so composed names then begin with the "_" separator.
		/// </summary>
		public string GetFlurryStringBySceneId (GameSceneID pID)
		{
			string str = string.Empty;
			switch (pID) {
			case GameSceneID.MainScene:
				str = "Main";
				break;
			case GameSceneID.Dress:
				str = "DU";
				break;
			case GameSceneID.Spa:
				str = "Spa";
				break;
			case GameSceneID.MakeUp:
				str = "MU";
				break;
			case GameSceneID.PhotoStudio:
				str = "Selfie";
				break;
			case GameSceneID.Show:
				str = "Show";
				break;
			case GameSceneID.Home:
				str = "Face";
				break;
			case GameSceneID.HairSalon:
				str = "Hair";
				break;
			case GameSceneID.Clinic:
				str = "Doctor";
				break;
			case GameSceneID.Restaurant:
				str = "Restaurant";
				break;
			case GameSceneID.CoverPage:
				str = "Cover";
				break;
			case GameSceneID.TrainingRoom:
				str = "Gym";
				break;
			case GameSceneID.SelectCrew:
				str = "Crew Selection";
				break;
			case GameSceneID.Activity_Selection:
				str = "Activity Selection";
				break;
			case GameSceneID.Playing_Saved_Video:
				str = "Playing Saved Video";
				break;
            case GameSceneID.Dance:
                str = "Dance";
                break;
			default:
				break;
			}

			return str;
		}

		//on_purchase
		public void PurchaseRecord (mStoreType type)
		{
			recordStateModel.totalPurchaseNum++;
			Debug.LogWarning (GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + type.ToString ());

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());
			flurryDic.Add ("Scene_Name", GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + type.ToString ());
			flurryAnalystics.LogEvent ("On_Purchase", flurryDic);

			LogFlurry ("On_Purchase", flurryDic);
		}
		//store name_clicks
		public void SendStoreClickFlurry (string storename,string clickitem)
		{
			storename = GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + storename;
			Debug.LogWarning (storename + "--------");
			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Clicks", clickitem);
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());

			flurryAnalystics.LogEvent (storename, flurryDic);

			LogFlurry (storename, flurryDic);
		}

		//Scene_name entry_locked
		//Scene_name entry_unlocked

		public void SceneEntryRecord (GameSceneID id, bool pLock)
		{

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());

			// record times
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			flurryDic.Add ("Progress", recordStateModel.currentStar.ToString ());
			string pString = string.Empty;
			if (pLock) {
				pString = GetFlurryStringBySceneId (id) + "_entry_locked";
			} else {
				pString = GetFlurryStringBySceneId (id) + "_entry_unlocked";
			}

			flurryAnalystics.LogEvent (pString, flurryDic);

			LogFlurry (pString, flurryDic);
		}


		/// <summary>
		/// Same as the scene overload, but the caller gives the name directly, e.g. a popup name,
		/// instead of a scene id.
		/// </summary>
		public void SceneEntryRecord (string popName, bool pLock)
		{

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());

			// record times
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			flurryDic.Add ("Progress", recordStateModel.currentStar.ToString ());
			string pString = string.Empty;
			if (pLock) {
				pString = popName + "_entry_locked";
			} else {
				pString = popName + "_entry_unlocked";
			}

			flurryAnalystics.LogEvent (pString, flurryDic);

			LogFlurry (pString, flurryDic);
		}


		/// <summary>
		/// Builds a one-line text of the event name followed by each key and value in "[key =&gt;
		/// value]" form.
		/// </summary>
		public void LogFlurry (string pEventName, Dictionary<string, object> pParameterDic)
		{
			string str = string.Format (" Flurry : {0} ", pEventName);
			foreach (KeyValuePair<string, object> item in pParameterDic) {
				str += string.Format ("[{0} => {1}]", item.Key, item.Value);
			}
		}

		public void SceneCompleteRecord (GameSceneID pSceneID)
		{
		}

		/// <summary>
		/// Skips the Back_to_Map and Done events entirely. Sends one separate event per name/value
		/// pair rather than one event with all pairs, and pParameterValues must be at least as long
		/// as pParameterNames. Example: "Buy" with pNeedSceneId in the Spa scene logs "Spa_Buy"
		/// once per pair.
		/// </summary>
		public void CommonButtonClickRecord (string pEventName, string[] pParameterNames, string[] pParameterValues, bool pNeedSceneId)
		{
			if (pEventName == "Back_to_Map" || pEventName == "Done") {
				return;
			}

			if (pNeedSceneId) {
				pEventName = GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + pEventName;
			}

			for (int i = 0; i < pParameterNames.Length; i++) {
				LogEvent (pEventName, pParameterNames [i], pParameterValues [i]);
			}
		}

		/// <summary>
		/// Strips the Dressup_ and Makeup_ prefixes, renames Earrings to Bracelets and appends the
		/// one-based index. Example: "Dressup_Earrings" at index 0 in the Dress scene logs
		/// Impression "DU_Bracelets_1". pIndex must be a boxed int; any other boxed type throws on
		/// the cast.
		/// </summary>
		public void ButtonRvAvailableRecord (object pParameterValues, object pIndex)
		{
			string pEventName = pParameterValues.ToString ();
			string[] pReplaceStrings = new string[2] { "Dressup_", "Makeup_" };

			for (int i = 0; i < pReplaceStrings.Length; i++) {
				if (pEventName.Contains (pReplaceStrings [i])) {
					pEventName = pEventName.Replace (pReplaceStrings [i], string.Empty);
				}
			}

			if (pEventName.Equals ("Earrings")) {
				pEventName = "Bracelets";
			}

			pEventName = GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + pEventName + "_" + ((int)pIndex + 1).ToString ();
			LogEvent ("Video_Available_Impression", "Impression", pEventName);
		}

		/// <summary>
		/// Same name building as ButtonRvAvailableRecord without the Earrings rename, logged as
		/// Video_Clicked with a Clicks parameter.
		/// </summary>
		public void ButtonRvClickedRecord (object pParameterValues, object pIndex)
		{
			string pEventName = pParameterValues.ToString ();
			string[] pReplaceStrings = new string[2] { "Dressup_", "Makeup_" };

			for (int i = 0; i < pReplaceStrings.Length; i++) {
				if (pEventName.Contains (pReplaceStrings [i])) {
					pEventName = pEventName.Replace (pReplaceStrings [i], string.Empty);
				}
			}

			pEventName = GetFlurryStringBySceneId (gameData.CurSceneID) + "_" + pEventName + "_" + ((int)pIndex + 1).ToString ();
			LogEvent ("Video_Clicked", "Clicks", pEventName);
		}


		// Restaurant

		public void ButtonRestaurantRvAvailableRecord (GameRestaurantItemId id)
		{

		}

		public void ButtonRestaurantRvClickedRecord (GameRestaurantItemId id)
		{
		}


		//hairSalon

		public void ButtonHairSalonRvAvailableRecord (string type)
		{

		}

		public void ButtonHairSalonRvClickedRecord (string type)
		{
		}


		//entry for every scene

		public void StartCurSceneDurationFlurry (GameSceneID id, bool pLock)
		{
			if (pLock) {
				LogStartEvent (GetFlurryStringBySceneId (id) + "_duration_locked");
			} else {
				LogStartEvent (GetFlurryStringBySceneId (id) + "_duration_unlocked");
			}
		}

		/// <summary>
		/// Ends the locked duration event and starts the unlocked one for the current scene,
		/// splitting one visit's timing at the moment this is called.
		/// </summary>
		public void ChangeCurSceneDurationFlurry ()
		{
			LogEndEvent (GetFlurryStringBySceneId (gameData.CurSceneID) + "_duration_locked");
			LogStartEvent (GetFlurryStringBySceneId (gameData.CurSceneID) + "_duration_unlocked");
		}

		public void EndCurSceneDurationFlurry (GameSceneID id, bool pLock)
		{
			if (pLock) {
				LogEndEvent (GetFlurryStringBySceneId (id) + "_duration_locked");
			} else {
				LogEndEvent (GetFlurryStringBySceneId (id) + "_duration_unlocked");

			}
		}


		/// <summary>
		/// Logs Scene_Entry with the entry type as key and a scene string as value. The progress
		/// prefix is "1_" until the guide is over and "2_" after. Only From_Done_Click increments
		/// clickNumVbutton, before recording it. Example: a Done click into unlocked "Spa" after
		/// the guide gives {From_Done_Click: "2_Spa_unlocked", "2_Progress": new count}.
		/// </summary>
		public void StartSceneEntryFlurry (EnteySceneClickType pType, bool pLock, string pName)
		{

			// Defaults that the default case of the switch sets again for any type without its own
			// case.
			string pEvent = EnteySceneClickType.From_Other.ToString ();
			string pScene = pName;
			string pLockString = pLock ? "_locked" : "_unlocked";

			string pProgressString = !gameData.isGuideOver (recordStateModel.curGuideIndex) ? "1_" : "2_";
			switch (pType) {
			case EnteySceneClickType.From_Other:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = pName;
				break;
			case EnteySceneClickType.From_Phone_Click:
				pEvent = EnteySceneClickType.From_Phone_Click.ToString ();
				pScene = pName + pLockString;
				break;
			case EnteySceneClickType.From_Thought_Bubble_Click:
				pEvent = EnteySceneClickType.From_Thought_Bubble_Click.ToString ();
				pScene = pName + pLockString;
				break;
			case EnteySceneClickType.From_Invite_Click:
				pEvent = EnteySceneClickType.From_Invite_Click.ToString ();
				pScene = pName + pLockString;
				break;
			case EnteySceneClickType.From_Activity_Select_Click:
				pEvent = EnteySceneClickType.From_Activity_Select_Click.ToString ();
				pScene = pName + pLockString;
				break;
			case EnteySceneClickType.From_Done_Click:
				gameData.clickNumVbutton++;
				pEvent = EnteySceneClickType.From_Done_Click.ToString ();
				pScene = pProgressString + pName + pLockString;
				break;
			default:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = pName;
				break;
			}

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add (pEvent, pScene);
			flurryDic.Add (pProgressString + "Progress", gameData.clickNumVbutton.ToString ());
			flurryAnalystics.LogEvent ("Scene_Entry", flurryDic);

			LogFlurry ("Scene_Entry", flurryDic);
		}

		/// <summary>
		/// Same as the typed overload, but the entry type comes from gameData.ClickEnteySceneType
		/// and the scene name from the scene id; None means the current scene.
		/// </summary>
		public void StartSceneEntryFlurry (bool pLock, GameSceneID pId = GameSceneID.None)
		{
			GameSceneID pCurSceneID = pId == GameSceneID.None ? gameData.CurSceneID : pId;
			string pEvent = EnteySceneClickType.From_Other.ToString ();
			string pScene = GetFlurryStringBySceneId (pCurSceneID);
			string pLockString = pLock ? "_locked" : "_unlocked";

			string pProgressString = !gameData.isGuideOver (recordStateModel.curGuideIndex) ? "1_" : "2_";
			switch (gameData.ClickEnteySceneType) {
			case EnteySceneClickType.From_Other:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID);
				break;
			case EnteySceneClickType.From_Phone_Click:
				pEvent = EnteySceneClickType.From_Phone_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Thought_Bubble_Click:
				pEvent = EnteySceneClickType.From_Thought_Bubble_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Invite_Click:
				pEvent = EnteySceneClickType.From_Invite_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Activity_Select_Click:
				pEvent = EnteySceneClickType.From_Activity_Select_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Done_Click:
				gameData.clickNumVbutton++;
				pEvent = EnteySceneClickType.From_Done_Click.ToString ();
				pScene = pProgressString + GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			default:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID);
				break;
			}

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add (pEvent, pScene);
			flurryDic.Add (pProgressString + "Progress", gameData.clickNumVbutton.ToString ());
			flurryAnalystics.LogEvent ("Scene_Entry", flurryDic);
            LogFlurry ("Scene_Entry", flurryDic);
		}



		/// <summary>
		/// Always increments clickNumVbutton, then logs Scene_Entry for a dance step and a second
		/// "&lt;name&gt;_entry_unlocked" event. DesignStage is recorded as From_Other; DesignDance
		/// is From_Other only while the guide is unfinished; other steps keep From_Done_Click.
		/// Example: PlayDance after the guide gives {From_Done_Click: "2_Show Dance_unlocked"}.
		/// </summary>
		public void StartSceneEntryFlurryForPartyDance (DanceStep pDanceStep)
		{

			string pProgressString = !gameData.isGuideOver (recordStateModel.curGuideIndex) ? "1_" : "2_";
			gameData.clickNumVbutton++;
			string pEvent = "From_Done_Click";
			string pName = "StageDesign";

			switch (pDanceStep) {
			case DanceStep.DesignStage:
				pEvent = "From_Other";
				pName = "Show Stage Design";
				break;
			case DanceStep.DesignDance:
				if (!GameMainController.Instance.GuideOver) {
					pEvent = "From_Other";
				}
				pName = "Show Moves Design";
				break;
			case DanceStep.PlayDance:
				pName = "Show Dance";
				break;
			default:
				break;
			}

			string pScene = pProgressString + pName + "_unlocked";
			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add (pEvent, pScene);
			flurryDic.Add (pProgressString + "Progress", gameData.clickNumVbutton.ToString ());
			flurryAnalystics.LogEvent ("Scene_Entry", flurryDic);

			LogFlurry ("Scene_Entry", flurryDic);

			string pEnterDance = pName + "_entry_unlocked";
			flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			// Progress here is maxStar added as it is, not the currentStar string used by
			// SceneEntryRecord.
			flurryDic.Add ("Progress", recordStateModel.maxStar);
			flurryAnalystics.LogEvent (pEnterDance, flurryDic);
			LogFlurry (pEnterDance, flurryDic);
		}
		/// <summary>
		/// Logs App_Closed in the same shape as Scene_Entry, but the progress prefix depends on
		/// showTimes below 2 instead of the guide state, and clickNumVbutton is not incremented.
		/// </summary>
		public void StartAppCloseFlurry (bool pLock, GameSceneID pId = GameSceneID.None)
		{
			GameSceneID pCurSceneID = pId == GameSceneID.None ? gameData.CurSceneID : pId;
			string pEvent = EnteySceneClickType.From_Other.ToString ();
			string pScene = GetFlurryStringBySceneId (pCurSceneID);
			string pLockString = "_unlocked";
			string pProgressString = "2_";
			if (pLock) {
				pLockString = "_locked";
			}

			if (recordStateModel.showTimes < 2) {
				pProgressString = "1_";
			}

			switch (gameData.ClickEnteySceneType) {
			case EnteySceneClickType.From_Other:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID);
				break;
			case EnteySceneClickType.From_Phone_Click:
				pEvent = EnteySceneClickType.From_Phone_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;

				break;
			case EnteySceneClickType.From_Thought_Bubble_Click:
				pEvent = EnteySceneClickType.From_Thought_Bubble_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Invite_Click:
				pEvent = EnteySceneClickType.From_Invite_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Activity_Select_Click:
				pEvent = EnteySceneClickType.From_Activity_Select_Click.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			case EnteySceneClickType.From_Done_Click:
				pEvent = EnteySceneClickType.From_Done_Click.ToString ();
				pScene = pProgressString + GetFlurryStringBySceneId (pCurSceneID) + pLockString;
				break;
			default:
				pEvent = EnteySceneClickType.From_Other.ToString ();
				pScene = GetFlurryStringBySceneId (pCurSceneID);
				break;
			}

			// On the main scene with a map popup open, the popup label replaces the scene name for
			// From_Other entries; popup states without a case keep "Main".
			if(pEvent==EnteySceneClickType.From_Other.ToString()&&pCurSceneID==GameSceneID.MainScene&&gameData.curMapPopupStatus!=PopupStatus.none){

				switch(gameData.curMapPopupStatus){
				case PopupStatus.dailyRewardsPop:
					pScene="Ranking";
				break;
				case PopupStatus.stickerPop:
					pScene="Videos";
					break;
				case PopupStatus.phonePop:
					pScene="map_phone";
					break;
				}
			}

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add (pEvent, pScene);
			flurryDic.Add (pProgressString + "Progress", gameData.clickNumVbutton.ToString ());
			flurryAnalystics.LogEvent ("App_Closed", flurryDic);
			LogFlurry ("App_Closed", flurryDic);
		}

		/// <summary>
		/// Logs App_Closed for a dance step, always as From_Done_Click. These labels, e.g.
		/// "ShowPlay", differ from the "Show Dance" style names used by
		/// StartSceneEntryFlurryForPartyDance.
		/// </summary>
		public void StartAppCloseFlurryForPartyDance (DanceStep pDanceStep)
		{
			string pProgressString = recordStateModel.showTimes < 2 ? "1_" : "2_";
			string pEvent = "From_Done_Click";
			string pName = "StageDesign";

			switch (pDanceStep) {
			case DanceStep.DesignStage:
				pName = "StageDesign";
				break;
			case DanceStep.DesignDance:
				pName = "ShowDesign";
				break;
			case DanceStep.PlayDance:
				pName = "ShowPlay";
				break;
			default:
				break;
			}

			string pScene = pProgressString + pName + "_unlocked";
			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add (pEvent, pScene);
			flurryDic.Add (pProgressString + "Progress", gameData.clickNumVbutton.ToString ());
			flurryAnalystics.LogEvent ("App_Closed", flurryDic);

			LogFlurry ("App_Closed", flurryDic);
		}

		/// <summary>
		/// Sends the current clickNumVbutton under "&lt;pFunnelType&gt;Progress", e.g. "2_" gives
		/// "2_Progress".
		/// </summary>
		public void RecordSceneEntryProgressFlurry (string pFunnelType)
		{
			LogEvent ("Scene_Entry", pFunnelType + "Progress", gameData.clickNumVbutton.ToString ());
		}
		public void RecordAppClosedProgressFlurry (string pFunnelType)
		{
			LogEvent ("App_Closed", pFunnelType + "Progress", gameData.clickNumVbutton.ToString ());
		}

		public void RecordAppClosedGameDurationMinFlurry ()
		{
		}

		/// <summary>
		/// Appends "_duration_locked" or "_duration_unlocked" and starts the timed event; pair it
		/// with ShowSceneEndDurationFlurry using the same event text and flag.
		/// </summary>
		public void ShowSceneStartDurationFlurry (string pEvent, bool isLocked = false)
		{
			string pSceneMark = isLocked ? "_duration_locked" : "_duration_unlocked";
			pEvent += pSceneMark;
			LogStartEvent (pEvent);
		}
		public void ShowSceneEndDurationFlurry (string pEvent, bool isLocked = false)
		{
			string pSceneMark = isLocked ? "_duration_locked" : "_duration_unlocked";
			pEvent += pSceneMark;
			LogEndEvent (pEvent);
		}


		// show theater
		public void ShowSceneProcessFlurry (string pValue, bool isTutorial = false)
		{
		}
		public void ShowSceneSkillClickFlurry (string pVaule)
		{
		}
		public void ShowSceneSkillSlideFlurry (string pVaule)
		{
		}
		/// <summary>
		/// Example: score type "Gold" and value "3" log "Show_Theatre_Results_Gold_3".
		/// </summary>
		public void ShowTheatherResultFlurry (string pScoreType, string pVaule)
		{
            string pEvent = "Show_Theatre_Results_" +  pScoreType + "_" + pVaule;
			LogEvent (pEvent);
		}

		// camera
		public void ShowVideoAccumulateFlurry (string pValue)
		{
		}
		public void ShowVideoDeleteFlurry (string pValue)
		{
		}
		public void ShowVideoUIPopupFlurry (string pKey, string pValue)
		{
		}
		public void ShowVideoManagerFlurry (string pEvent)
		{
			LogEvent (pEvent);
		}

		/// <summary>
		/// Logs the event only the first time its name is seen, marking the name in
		/// recordStateModel before logging; null, empty or already marked names send nothing.
		/// </summary>
		public void RecordFirstFlowFlurry (string pEventName)
		{
			if (string.IsNullOrEmpty (pEventName)) {
				return;
			}

			if (recordStateModel.HasKey (pEventName)) {
				return;
			}

			recordStateModel.SetData (pEventName, true);

			Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
			flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
			flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());
			flurryAnalystics.LogEvent (pEventName, flurryDic);
		}

		/// <summary>
		/// Logs only when the name was already marked, so the first call just marks it and every
		/// later call logs. Null or empty names are ignored.
		/// </summary>
		public void RecordDicFlurry (string pEventName)
		{
			if (string.IsNullOrEmpty (pEventName)) {
				return;
			}

			if (recordStateModel.HasKey (pEventName)) {
				Dictionary<string, object> flurryDic = new Dictionary<string, object> ();
				flurryDic.Add ("Session_Number", recordStateModel.totalSessionNum.ToString ());
				flurryDic.Add ("Game_Duration", recordStateModel.totalTime.ToString ());
				flurryAnalystics.LogEvent (pEventName, flurryDic);
			}
			recordStateModel.SetData (pEventName, true);
		}

		#endregion

        #endregion

        #region privacy policy

        public bool processSaveImage { get; set; }

        #endregion

        #region request premission

        private enum ProcessResult
        { None }

        /// <summary>
        /// Bit values must be powers of two so the OR and AND checks in RequestPremission can test
        /// each group on its own.
        /// </summary>
        private void InitPermissionFlagMapping()
        {
            mPermissionFlagsMapping = new Dictionary<string, int>();
            mPermissionFlagsMapping.Add(PERMISSION_CAMERA, 1);
            mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, 2);
            mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, 2);
        }

        /// <summary>
        /// Coroutine that ends by calling pEndAction with the grant result. Unknown permission
        /// names give false at once. An already granted permission gives true without any prompt.
        /// If the system asks for a rationale, an OK-only alert is shown before requesting. If the
        /// permission was asked before and the system asks for no rationale, an alert offers the
        /// app settings screen; declining ends with false.
        /// </summary>
        public IEnumerator RequestPremission(string pPermission, string pRequestRationale, Action<bool> pEndAction)
        {
            var granted = false;
            Debug.LogWarning("RequestPremission: [" + pPermission + "] " + pRequestRationale);

            if (mPermissionFlagsMapping.ContainsKey(pPermission))
            {
                var wrapper = AndroidPermissionsWrapper.Instance;

                var shouldShowRationale = false;
                var shouldRequested = true;

                // 1. check has request
                if (wrapper.CheckSelfPermission(pPermission))
                {
                    granted = true;
                    shouldRequested = false;
                }
                // 2. check if request rationale should be shown
                else if (wrapper.ShouldShowRequestPermissionRationale(pPermission))
                {
                    Debug.Log("RequestPremission: ShouldShowRequestPermissionRationale -> true");
                    shouldShowRationale = true;
                }
                else if ((recordStateModel.PermissionRequestFlag & mPermissionFlagsMapping[pPermission]) != 0)
                {
                    shouldShowRationale = true;
                    shouldRequested = false;
                    Debug.Log("RequestPremission: already request");
                }

                // 3. show request reason
                if (shouldShowRationale)
                {
                    Debug.Log("RequestPremission: show request rationale");

                    var title = GameLocalization.Get("txt_prompt_title_info");

                    var okButton = GameLocalization.Get("txt_prompt_button_ok");
                    var cancelButton = string.Empty;

                    // For the already-asked case the OK button opens settings and a No button is
                    // added; otherwise the alert has only OK.
                    if(!shouldRequested)
                    {
                        okButton = GameLocalization.Get("txt_permission_open_settings");
                        cancelButton = GameLocalization.Get("txt_prompt_button_no");
                    }

                    var clickOK = false;
                    yield return StartCoroutine(ShowAlert(title, pRequestRationale, okButton, cancelButton, 
                        delegate(bool ok) 
                    { 
                        clickOK = ok; 
                    }));

                    // 4. open app setting
                    if (!shouldRequested && clickOK)
                    {
                        Debug.Log("RequestPremission: OpenAppSettings start");
                        OpenAppSettings();
                        yield return new WaitForEndOfFrame();
                        yield return new WaitForEndOfFrame();

                        shouldRequested = true;
                        Debug.Log("RequestPremission: OpenAppSettings end");
                    }
                }
                    
                // 5. request permission
                if (shouldRequested)
                {
                    // Marks the permission group as asked before the request, so later calls take
                    // the already-asked branch when the system shows no rationale.
                    recordStateModel.PermissionRequestFlag |= mPermissionFlagsMapping[pPermission];
                    Debug.Log("RequestPremission: request start");

                    var processing = true;

                    // Takes the grant for the matching permission from the result arrays;
                    // processing is cleared even when no entry matches, leaving granted false.
                    Action<string[], bool[]> requestResultEvent = delegate(string[] permissions, bool[] grants)
                    {
                        for (int i = 0; i < permissions.Length; ++i)
                        {
                            Debug.Log("RequestPremission: [" + permissions[i] + "]<->[" + pPermission + "]: " + grants[i]);
                            if (permissions[i] == pPermission)
                            {
                                granted = grants[i];
                                break;
                            }
                        }
                        processing = false;
                    };

                    wrapper.OnRequestPermissionsResultEvent += requestResultEvent;

                    // request permission
                    wrapper.RequestPermissions(new string[] { pPermission });

                    if (Application.platform == RuntimePlatform.Android)
                    {
                        while (processing)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    else
                    {
                        // random granted request result for debug purpose
                        yield return new WaitForSeconds(1);
                        granted = UnityEngine.Random.value < 0.5;
                        processing = false;
                    }

                    // Removes the handler so it does not react to results of later requests.
                    wrapper.OnRequestPermissionsResultEvent -= requestResultEvent;

                    Debug.Log("RequestPremission: request end -> granted: " + granted);
                }
            }

            if (pEndAction != null)
            {
                pEndAction(granted);
            }
        }

        /// <summary>
        /// Coroutine that opens the alert prefab, fills its texts and waits each frame until
        /// namebuttonSignal reports a click. A click named "ShowAlertViewOne" counts as the first
        /// button; any other name counts as the second.
        /// </summary>
        private IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, Action<bool> pEndAction)
        {
            var clickOne = false;
            var onlyOneButton = string.IsNullOrEmpty(pButtonTwo);

            var processing = true;
            Action<string> clickEvent = delegate(string button)
            {
                clickOne = button == "ShowAlertViewOne";
                processing = false;
            };

            // The listener is added before the modal opens, so a click can't be missed, and
            // removed after the wait so later button signals do not reach this alert.
            namebuttonSignal.AddListener(clickEvent);

            var handle = modalityManager.Add(new AppModalHandle("UIPrefabs/ShowAlertViewUIPrefab", IModalMaskType.NonMasked), true, false);
            var adjuster = handle.Parent.GetComponentInChildren<GameUIAlertViewContentAdjuster>();
            adjuster.UpdateContent(pTitle, pMessage, pButtonOne, pButtonTwo);

            while (processing)
            {
                yield return null;
            }

            namebuttonSignal.RemoveListener(clickEvent);

            if (pEndAction != null)
            {
                pEndAction(clickOne);
            }
        }

        /// <summary>
        /// Starts the Android app-details settings screen for this app's own package through a
        /// "package:&lt;name&gt;" URI, using Unity's Java bridge.
        /// </summary>
        private void OpenAppSettings() 
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass SettingsClass = new AndroidJavaClass("android.provider.Settings");
            string setting = SettingsClass.GetStatic<string>("ACTION_APPLICATION_DETAILS_SETTINGS");

            string package = currentActivity.Call<string>("getPackageName");
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", ("package:" + package));

            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[] { setting, uriObject });
            currentActivity.Call("startActivity", intentObject);
        }

        #endregion
    }
}
