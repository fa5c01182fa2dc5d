namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's second game: the character jumps at each scored tap.
    /// </summary>
    public class GameJumpTrainingView : GameTrainingGameView
    {
        protected override TrainGameType GameType
        {
            get { return TrainGameType.Jump; }
        }

        protected override string TapAnimState
        {
            get { return "training_jump"; }
        }
    }
}
