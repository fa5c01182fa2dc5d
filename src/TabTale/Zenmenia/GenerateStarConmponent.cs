namespace TabTale.Zenmenia
{
    /// <summary>
    /// What a scene's coins are for; each kind is the number of coins that GenerateStarSingal
    /// makes for it (an item unlocked by a video, or bought, gives more coins than a free one).
    /// </summary>
    public class GenerateStarConmponent
    {
        public enum StarResourceType
        {
            MakeupButton = 3,
            RvStarItem = 7
        }
    }
}
