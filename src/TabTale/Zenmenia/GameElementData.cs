namespace TabTale.Zenmenia
{
    /// <summary>
    /// A game element by its type and key, with an amount: what a rewarded video is asked for and
    /// what its result hands back.
    /// </summary>
    public class GameElementData
    {
        public GameElementType type { get; private set; }
        public string key { get; private set; }
        public int value { get; private set; }

        public GameElementData(GameElementType pType, string pKey, int pValue)
        {
            type = pType;
            key = pKey;
            value = pValue;
        }
    }
}
