namespace TabTale.Zenmenia
{
    /// <summary>
    /// Where the clinic's tool tray goes: up or down.
    /// </summary>
    public enum MoveType
    {
        Up,
        Down
    }
}
