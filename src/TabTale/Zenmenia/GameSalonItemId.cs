namespace TabTale.Zenmenia
{
    /// <summary>
    /// The salon's steps, in the order that the scene goes through them (the value is the step's
    /// index).
    /// </summary>
    public enum GameSalonItemId
    {
        Shampo,
        Shower,
        Drier,
        Bacteria_comb,
        Dye,
        Comb
    }
}
