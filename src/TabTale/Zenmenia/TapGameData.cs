namespace TabTale.Zenmenia
{
    /// <summary>
    /// One level of the show's tap game (DB/ShowTapGameConfig, by the player's show count): the
    /// seconds between two tap buttons, the chance (percent) that a button is a double one, and
    /// the seconds that a button's ring takes to close.
    /// </summary>
    public class TapGameData
    {
        public float apperaInterval;
        public float doubleBtnRate;
        public float animTime;
    }
}
