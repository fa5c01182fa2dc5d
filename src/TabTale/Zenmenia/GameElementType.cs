namespace TabTale.Zenmenia
{
    /// <summary>
    /// What a game element stands for: a state that the game keeps (an item unlocked, a replay
    /// granted...).
    /// </summary>
    public enum GameElementType
    {
        State
    }
}
