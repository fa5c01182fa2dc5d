using System.Collections;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's first game: the character spins at each scored tap. Its count-down
    /// comes first, and at its end the music and its tap buttons start (mTimeCountDownOver).
    /// </summary>
    public class GameRotateTrainingView : GameTrainingGameView
    {
        /// <summary>Seconds that the count-down shows.</summary>
        private const float CountDownTime = 3f;

        public GameObject countDown;

        protected override TrainGameType GameType
        {
            get { return TrainGameType.Rotate; }
        }

        protected override string TapAnimState
        {
            get { return "training_rotate"; }
        }

        /// <summary>Puts the character's hair back after the spins, in its form without a
        /// decoration as the scene shows it.</summary>
        public void ResetHair(GameSceneID pSceneId)
        {
            dressController.mCharacterController.ChangeHair(false);
        }

        protected override IEnumerator BeforeGame()
        {
            countDown.SetActive(true);
            countDown.GetComponent<Animation>().Play();
            yield return new WaitForSeconds(CountDownTime);
            countDown.SetActive(false);
            gameData.mTimeCountDownOver.Dispatch(gameData.mcurSlectDegree);
        }
    }
}
