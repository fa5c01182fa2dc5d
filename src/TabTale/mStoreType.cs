namespace TabTale
{
    /// <summary>
    /// The store popups: the main store, the mini store of a locked scene and the rank store.
    /// </summary>
    public enum mStoreType
    {
        MainStore,
        MiniStore,
        RankStore
    }
}
