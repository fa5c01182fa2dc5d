namespace TabTale.Zenmenia
{
    /// <summary>
    /// Which popup of the map is open, reported when the app closes there.
    /// </summary>
    public enum PopupStatus
    {
        none,
        Close,
        dailyRewardsPop,
        stickerPop,
        phonePop
    }
}
