namespace TabTale.Zenmenia
{
    /// <summary>
    /// A group of clothes that a character is asked to put on together.
    /// </summary>
    public class GameDressGroup
    {
    }
}
