namespace TabTale.Zenmenia
{
    /// <summary>
    /// The tap buttons of the training room and the show: none, a single one or a pair.
    /// </summary>
    public enum ButtonType
    {
        None,
        One,
        Double
    }
}
