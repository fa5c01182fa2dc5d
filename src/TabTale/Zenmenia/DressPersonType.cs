namespace TabTale.Zenmenia
{
    /// <summary>
    /// The kind of body a character is made with; tallenor (1) is the girl's body.
    /// </summary>
    public enum DressPersonType
    {
        none,
        tallenor,
    }
}
