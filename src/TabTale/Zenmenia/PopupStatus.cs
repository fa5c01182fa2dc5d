namespace TabTale.Zenmenia
{
    /// <summary>
    /// Which popup of the map is open, reported when the app closes there. The videos popup sets
    /// its status as the number 2, so stickerPop (reported as "Videos") has that value.
    /// </summary>
    public enum PopupStatus
    {
        none,
        Close,
        stickerPop,
        dailyRewardsPop,
        phonePop
    }
}
