/*
 * Slides a music item list between a shown position (x 0) and a hidden one (x 154) and hides it
 * after a period without activity. Registration shows the list, removes the plugin item when the
 * music plugin is unavailable, and starts a loop. The loop waits for the scene transition,
 * dispatches the design-stage item select, then hides the list once its close time passes. The
 * MusicListOpen name button toggles the list and BlankArea hides it. The hold signal pauses
 * auto-hide, and releasing it grants six more seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class DanceMusicManagerView : GameView
    {
        [SerializeField]
        GameMusicControl m_MusicControl;

        [SerializeField]
        GameObject m_MusicItemList;

        [SerializeField]
        GameObject m_MusicPluginItem;

        #region Signal

        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public MusicManager musicManager { get; set; }
        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }
        [Inject]
        public GameMusicListHoldSignal musicListHoldSignal { get; set; }

        #endregion

        float m_MusicItemListShowPosX = 0f;
        float m_MusicItemListHidePosX = 154f;

        /// <summary>
        /// Unscaled time after which the loop may hide the list; showing the list, releasing a hold
        /// or calling DelayMusicListCloseTime moves it later.
        /// </summary>
        float m_MusicListCloseTime = 0f;

        bool m_IsItemListShowing = true;

        bool m_MusicListIsHolding = false;

        protected override void OnRegister()
        {
            base.OnRegister();

            InitItemList();
            StartCoroutine(AutoCloseItemListLoop());
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            nameButtonSignal.AddListener(ProcessNameButtonClick);
            musicListHoldSignal.AddListener(HoldMusicList);
        }

        protected override void RemoveListeners()
        {
            nameButtonSignal.RemoveListener(ProcessNameButtonClick);
            musicListHoldSignal.RemoveListener(HoldMusicList);

            base.RemoveListeners();
        }

        void InitItemList()
        {
            Vector3 pos = m_MusicItemList.transform.localPosition;
            pos.x = m_MusicItemListShowPosX;
            m_MusicItemList.transform.localPosition = pos;
            m_IsItemListShowing = true;

            if(!m_MusicControl.MusicPluginIsAvailable)
            {
                var gridGroup = m_MusicPluginItem.GetComponentInParent<GridLayoutGroup>();
                var gridGroupTrans = (RectTransform)gridGroup.transform;
                // Shrinks the grid by one cell height so the hidden plugin item leaves no gap.
                gridGroupTrans.SetHeight(gridGroupTrans.GetHeight() - gridGroup.cellSize.y);

                m_MusicPluginItem.SetActive(false);
            }
        }

        void ShowToItemList()
        {
            // The guard stops a repeated show from restarting the tween or extending the timer.
            if(m_IsItemListShowing)
            {
                return;
            }

            m_IsItemListShowing = true;
            DelayMusicListCloseTime(6f);
            MoveObject(m_MusicItemList, m_MusicItemListShowPosX);
        }

        void HideItemList()
        {
            if(!m_IsItemListShowing)
            {
                return;
            }

            m_IsItemListShowing = false;
            MoveObject(m_MusicItemList, m_MusicItemListHidePosX);
        }

        void MoveObject(GameObject go, float posX, System.Action endAction = null)
        {
            // Cancels any running tween on the object so a new slide replaces a half-finished one.
            LeanTween.cancel(go);
            // Uses unscaled time, like the close timer, so both keep working while the game is
            // paused.
            LeanTween.moveLocalX(go, posX, 0.3f).setIgnoreTimeScale(true).onComplete = endAction;
        }

        public void DelayMusicListCloseTime(float delayTime)
        {
            // Stores an absolute deadline; for example, at unscaled time 10 with a delay of 6, the
            // list may hide from time 16 on.
            m_MusicListCloseTime = Time.unscaledTime + delayTime;
        }

        void HoldMusicList(bool hold)
        {
            m_MusicListIsHolding = hold;
            // Releasing a hold restarts a 6 s grace period; holding leaves the deadline as it is,
            // and the loop simply skips hiding.
            if(!hold)
            {
                DelayMusicListCloseTime(6f);
            }
        }

        IEnumerator AutoCloseItemListLoop()
        {
            //场景切换时会停顿一会
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            // After the transition, selects the design-stage step with the current music model
            // name, then allows 2 s before auto-hide.
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, gameData.currMusicModelName);

            DelayMusicListCloseTime(2f);

            while(true)
            {
                yield return new WaitForEndOfFrame();

                // Checked once per frame; all three conditions must hold before the list hides.
                if(m_IsItemListShowing && !m_MusicListIsHolding && (Time.unscaledTime >= m_MusicListCloseTime))
                {
                    HideItemList();
                }
            }
        }

        #region Event

        void ProcessNameButtonClick(string buttonName)
        {
            switch (buttonName)
            {
                case "MusicListOpen":
                    if(m_IsItemListShowing)
                    {
                        HideItemList();
                    }
                    else
                    {
                        ShowToItemList();
                    }
                    break;
                case "BlankArea":
                    HideItemList();
                    break;
            }
        }

        #endregion
    }
}
