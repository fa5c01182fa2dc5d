namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's mini-games, in the order they are played.
    /// </summary>
    public enum TrainGameType
    {
        Rotate,
        Jump,
        Balance
    }
}
