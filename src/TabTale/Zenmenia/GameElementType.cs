namespace TabTale.Zenmenia
{
    /// <summary>
    /// The kinds of game element that a rewarded ad is asked for (an item's locked state).
    /// </summary>
    public enum GameElementType
    {
        State
    }
}
