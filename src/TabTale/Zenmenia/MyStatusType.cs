namespace TabTale.Zenmenia
{
    /// <summary>
    /// The status popups of the map's status buttons: the rank list, the saved videos and the
    /// tip that the stars are not enough yet.
    /// </summary>
    public enum MyStatusType
    {
        Rank,
        Video,
        StarNotEnough
    }
}
