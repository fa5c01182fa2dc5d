namespace TabTale.Zenmenia
{
    /// <summary>
    /// The data that sets up a character (InitCharacterSignal carries it).
    /// </summary>
    public class TallenorCharacterData
    {
    }
}
