namespace TabTale
{
    /// <summary>
    /// The in-app products; StoreData maps each to its store id.
    /// </summary>
    public enum GameProductID
    {
        FullVersion,
        Spa,
        Clinic,
        AllItems,
        NoAds,
        UltimateDance,
        Photo,
        DanceTime,
        DanceMoves
    }
}
