namespace TabTale.Zenmenia
{
    /// <summary>
    /// The status popups of the map's status buttons: the rank list, the saved videos, the
    /// tip that the stars are not enough yet and the player's profile.
    /// </summary>
    public enum MyStatusType
    {
        Rank,
        Video,
        StarNotEnough,
        Profile
    }
}
