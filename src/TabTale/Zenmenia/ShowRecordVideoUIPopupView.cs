/*
 * A popup that lists saved dance videos in a horizontal scroll grid and reports how it is used to
 * analytics. On registration it disables multi-touch, sets the popup state in GameData, logs the
 * video count and entry events, then builds one item per playable video from newest to oldest,
 * adds two empty placeholders, and sizes the grid to fit. Update watches the scroll velocity that
 * the scroll callback records, and logs a Left or Right event once a scroll comes to rest.
 * Unregistering restores multi-touch and the popup flags and removes both listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class ShowRecordVideoUIPopupView : GameView
    {
        private const string videoItemPrefab = "Show/ShowRecordVideoItemPrefab";
        private const string videoEmptyItemPrefab = "Show/ShowRecordVideoEmtyPrefab";

        #region public member referance
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        public GameObject targetGride;

        [Inject]
        public MusicManager musicManager { get; set; }

        [Inject]
        public NetworkCheck networkCheck { get; set; }

        #endregion 

        #region private member referance
        private ScrollRect scrollRect;
        private Vector2 scrollVelocity = Vector2.zero;

        private bool multiTouch;

        public GameObject shieldImage;

        /// <summary>
        /// Both start at the same sentinel value, so Update sees no change until the first scroll
        /// callback writes a real velocity.
        /// </summary>
        private float lastChangeX = 10000;
        private float curChangeX = 10000;
        private bool isChange = false;

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            shieldImage.SetActive(false);

            // The previous setting is saved so OnUnRegister can restore it, rather than forcing
            // multi-touch back on.
            multiTouch = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;

            gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
            gameData.curMapPopupStatus = (PopupStatus)2;

            pluginManager.ShowVideoUIPopupFlurry("Number_of_Saved_Videos", recordStateModel.ShowRecordList.Count.ToString());

            scrollRect = GetComponentInChildren<ScrollRect>();
            scrollRect.onValueChanged.AddListener(OnScrollRectValueChangeEvent);

            nameButtonSignal.AddListener(ProcessNameButtonEvent);

            StartCoroutine(CreateAllVideoItems());

            pluginManager.ShowSceneStartDurationFlurry("MyDances_Videos_PopUp", false);

            pluginManager.SceneEntryRecord("MyDances_Videos_PopUp", false);
            pluginManager.StartSceneEntryFlurry(EnteySceneClickType.From_Other, false, "MyDances_Videos_PopUp");
        }

        protected override void OnUnRegister()
        {
            pluginManager.ShowSceneEndDurationFlurry("MyDances_Videos_PopUp", false);
            Input.multiTouchEnabled = multiTouch;

            gameData.curMapPopupStatus = 0;

            nameButtonSignal.RemoveListener(ProcessNameButtonEvent);

            scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChangeEvent);

            gameData.popupIsShow = false;

            base.OnUnRegister();
        }

        void Update()
        {
            if (lastChangeX != curChangeX)
            {
                lastChangeX = curChangeX;
                isChange = true;
            }
            else
            {
                if (isChange)
                {
                    // Reports only when the scroll has stopped and the last recorded velocity was
                    // small but not zero. For example, a curChangeX of 0.8 logs Right and -0.8
                    // logs Left, while a value of 3 stays armed without logging.
                    if (Mathf.Abs(scrollRect.velocity.x) < 0.001f && Mathf.Abs(curChangeX) < 1.5f && Mathf.Abs(curChangeX) > 0)
                    {
                        isChange = false;
                        string sign = curChangeX > 0 ? "Right" : "Left";

                        pluginManager.ShowVideoUIPopupFlurry("Scroll", sign);
                    }
                }
            }
        }

        IEnumerator CreateAllVideoItems()
        {
            if (targetGride == null)
            {
                yield break;
            }

            GridLayoutGroup pGrid = targetGride.GetComponent<GridLayoutGroup>();
            if (pGrid == null)
            {
                yield break;
            }

            int pVideoNum = recordStateModel.ShowRecordList.Count;

            int pNewCreateNum = 0;

            // Iterates from the last index down, so the newest saved entry comes first in the
            // grid. Entries that are empty, fail CaneShowVideo, or whose prefab cannot load are
            // skipped and not counted.
            for (int i = pVideoNum - 1; i >= 0; i--)
            {
                RecordVideoData videoData = GetVideoData(i);
                if (!CaneShowVideo(videoData))
                {
                    continue;
                }

                GameObject pItemPrefab = Resources.Load(videoItemPrefab, typeof(GameObject)) as GameObject;
                if (pItemPrefab == null)
                {
                    continue;
                }

                GameObject pItemObj = Instantiate<GameObject>(pItemPrefab);

                pItemObj.transform.SetParent(targetGride.transform);
                pItemObj.transform.localScale = Vector3.one;

                // The data is not handed to the new item directly; it is broadcast through
                // GameData's signal right after the item is parented.
                gameData.initRecordVideoItemSignal.Dispatch(videoData);

                pNewCreateNum += 1;
            }

            int pNeedEmptyNum = 2 - pNewCreateNum;
            pNeedEmptyNum = 2;
            int pNewEmptyNum = 0;
            // Two empty placeholder items are always requested, whatever the number of videos, and
            // only those actually instantiated are counted.
            for (int i = 0; i < pNeedEmptyNum; i++)
            {
                
                 GameObject pItemPrefab = Resources.Load(videoEmptyItemPrefab, typeof(GameObject)) as GameObject;
                     if (pItemPrefab == null)
                 {
                         continue;
                 }

                 GameObject pItemObj = Instantiate<GameObject>(pItemPrefab);

                 pItemObj.transform.SetParent(targetGride.transform);
                    pItemObj.transform.localScale = Vector3.one;

                pNewEmptyNum += 1;
            }

            // The width is the cells plus the gaps between them. With a cell width of 300, spacing
            // of 20, three videos and two placeholders: 300*5 + 20*4 = 1580.
            float pWidth = pGrid.cellSize.x * (pNewCreateNum + pNewEmptyNum) + pGrid.spacing.x * (pNewCreateNum + pNewEmptyNum - 1);
            pGrid.GetComponent<RectTransform>().SetWidth(pWidth);

            // A value far below 0 targets the left end of the grid, where the newest video sits.
            scrollRect.horizontalNormalizedPosition = -10;

            yield break;
        }

        private void OnScrollRectValueChangeEvent(Vector2 pChangeVec)
        {
            // Records the current horizontal velocity rather than the position change passed in,
            // and Update compares successive values.
            curChangeX = scrollRect.velocity.x;
        }

        private void ProcessNameButtonEvent(string pName)
        {
            switch (pName)
            {
                case "VideoBack":
                    StartCoroutine(StartResumeGride());
                    break;
            }
        }

        IEnumerator StartResumeGride()
        {
            // Waits for the end of two frames after the VideoBack button before snapping the grid
            // back to its left end.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            scrollRect.horizontalNormalizedPosition = -10;
        }

        public void ClosePopup()
        {
            // Closing only shows the shield image here; nothing in this class deactivates or
            // destroys the popup.
            shieldImage.SetActive(true);
        }

        private bool CaneShowVideo(RecordVideoData videoData)
        {
            if (videoData == null)
            {
                return false;
            }

            // When there is no internet connection, a video whose picked song comes from Apple
            // Music is hidden; any other non-null video is shown.
            if (!networkCheck.HasInternetConnection() && videoData.isPickedSong && videoData.pickedSongInfo.IsSongFromAppleMusic)
            {
                return false;
            }

            return true;
        }

        private RecordVideoData GetVideoData(int videoIndex)
        {
            string pVideoJson = recordStateModel.ShowRecordList[videoIndex];
            // Null or empty entries return null, which CaneShowVideo then rejects.
            if (string.IsNullOrEmpty(pVideoJson))
            {
                return null;
            }

            RecordVideoData pVideoData = LitJson.JsonMapper.ToObject<RecordVideoData>(pVideoJson);
            return pVideoData;
        }
    }
}
