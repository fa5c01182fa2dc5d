using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training round's time: it runs from the music's start (mTimeCountDownOver) while it is
    /// not paused (PauseTimeSignal), and ends when the round is won (TrainingOpenGiftPanel: the
    /// gift of a full bar); when the round's time is up the time is out (TimeOutSignal), once.
    /// </summary>
    public class GameTrainingTimeView : GameView
    {
        /// <summary>Seconds of the round: the rotate and the jump games' 20 s each, then the balance
        /// game, whose bar takes about a minute of taps to fill.</summary>
        public float roundTime = 120f;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public TimeOutSignal mTimeOutSignal { get; set; }

        [Inject]
        public PauseTimeSignal mPauseTimeSignal { get; set; }

        [Inject]
        public TrainingOpenGiftPanel mTrainingOpenGiftPanel { get; set; }

        private bool isRunning;
        private bool isPaused;
        private float timeUsed;

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.mTimeCountDownOver.AddListener(StartTime);
            mPauseTimeSignal.AddListener(PauseTime);
            mTrainingOpenGiftPanel.AddListener(EndTime);
        }

        protected override void OnUnRegister()
        {
            gameData.mTimeCountDownOver.RemoveListener(StartTime);
            mPauseTimeSignal.RemoveListener(PauseTime);
            mTrainingOpenGiftPanel.RemoveListener(EndTime);
            base.OnUnRegister();
        }

        private void StartTime(Degree pDegree)
        {
            isRunning = true;
        }

        private void EndTime()
        {
            isRunning = false;
        }

        private void PauseTime(bool pPause)
        {
            isPaused = pPause;
        }

        void Update()
        {
            if (!isRunning || isPaused)
            {
                return;
            }
            timeUsed += Time.deltaTime;
            if (timeUsed >= roundTime)
            {
                isRunning = false;
                mTimeOutSignal.Dispatch();
            }
        }
    }
}
