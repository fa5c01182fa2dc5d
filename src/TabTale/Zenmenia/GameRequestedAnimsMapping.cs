namespace TabTale.Zenmenia
{
    /// <summary>
    /// The animations that a scene asks a character to play (RequestPlayAnimSignal carries the
    /// character's name and one of these as a number).
    /// </summary>
    public class GameRequestedAnimsMapping
    {
        public enum Map
        {
            Default,
            Idle,
            Happy,
            IdleCuteMakeup
        }
    }
}
