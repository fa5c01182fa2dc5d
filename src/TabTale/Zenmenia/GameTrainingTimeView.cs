using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training round's time: it runs from the music's start (mTimeCountDownOver) while it is
    /// not paused (PauseTimeSignal: the gift of a full bar pauses it), and when the round's time is
    /// up the time is out (TimeOutSignal), once.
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

        private bool isRunning;
        private bool isPaused;
        private float timeUsed;

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.mTimeCountDownOver.AddListener(StartTime);
            mPauseTimeSignal.AddListener(PauseTime);
        }

        protected override void OnUnRegister()
        {
            gameData.mTimeCountDownOver.RemoveListener(StartTime);
            mPauseTimeSignal.RemoveListener(PauseTime);
            base.OnUnRegister();
        }

        private void StartTime(Degree pDegree)
        {
            isRunning = true;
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
