namespace TabTale
{
    /// <summary>
    /// What is known of the device's music library (Apple Music): the country of the player's
    /// music store, and whether the player subscribes to Apple Music. Flags of GameMusicData.
    /// </summary>
    [System.Flags]
    public enum GameMusicStatusFlags
    {
        None = 0,
        AppleMusicCountryCode = 1,
        AppleMusicSubscription = 2
    }
}
