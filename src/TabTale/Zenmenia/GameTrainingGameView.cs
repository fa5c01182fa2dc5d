using System;
using System.Collections;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A timed mini-game of the training room (the rotate and the jump game; the balance game is
    /// GameDanceTrainingView): it starts when the room selects its game, the character does its
    /// move at each scored tap of the music's buttons, and when its time is up it calls
    /// OnGameOverCallBack once.
    /// </summary>
    public abstract class GameTrainingGameView : GameView
    {
        /// <summary>Seconds that one game lasts, as the balance game's round.</summary>
        private const float OneGameTime = 20f;

        public Action OnGameOverCallBack = null;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        private bool isInGame;

        /// <summary>The game that this view plays.</summary>
        protected abstract TrainGameType GameType { get; }

        /// <summary>The character's animator state for a scored tap.</summary>
        protected abstract string TapAnimState { get; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.mSelectGameSignal.AddListener(SelectGame);
            gameData.mClickTrainButtonSignal.AddListener(OnButtonClick);
        }

        protected override void OnUnRegister()
        {
            gameData.mSelectGameSignal.RemoveListener(SelectGame);
            gameData.mClickTrainButtonSignal.RemoveListener(OnButtonClick);
            base.OnUnRegister();
        }

        /// <summary>What comes before the game's time starts (nothing unless a game says so).</summary>
        protected virtual IEnumerator BeforeGame()
        {
            yield break;
        }

        private void SelectGame(TrainGameType pType)
        {
            if (pType != GameType || isInGame)
            {
                return;
            }
            StartCoroutine(PlayGame());
        }

        private IEnumerator PlayGame()
        {
            yield return StartCoroutine(BeforeGame());
            isInGame = true;
            yield return new WaitForSeconds(OneGameTime);
            isInGame = false;
            if (OnGameOverCallBack != null)
            {
                Action pCallBack = OnGameOverCallBack;
                OnGameOverCallBack = null;
                pCallBack();
            }
        }

        private void OnButtonClick(int pScore, Vector3 pPos)
        {
            if (!isInGame || pScore <= 0)
            {
                return;
            }
            dressController.mCharacterTrans.GetComponent<Animator>().Play(TapAnimState, 0, 0f);
        }
    }
}
