namespace TabTale.Zenmenia
{
    /// <summary>
    /// The characters that the player can be.
    /// </summary>
    public enum GameCharacterTypes
    {
        Bella,
        Ada
    }
}
