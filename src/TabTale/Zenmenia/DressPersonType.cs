namespace TabTale.Zenmenia
{
    /// <summary>
    /// Who a character is: the mentor and the named characters, a crew girl or boy, the player as
    /// a girl or a boy.
    /// </summary>
    public enum DressPersonType
    {
        none,
        tallenor,
        mrman,
        funny,
        buddy,
        Girl,
        Boy,
        playerGirl,
        playerBoy
    }
}
