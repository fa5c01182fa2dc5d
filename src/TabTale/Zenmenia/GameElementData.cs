namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game element that a rewarded ad is asked for: its kind, its key (the locked item's
    /// name, which the answer is matched on) and an amount.
    /// </summary>
    public class GameElementData
    {
        private readonly GameElementType m_Type;
        private readonly int m_Value;

        public GameElementData(GameElementType pType, string pKey, int pValue = 0)
        {
            m_Type = pType;
            key = pKey;
            m_Value = pValue;
        }

        public string key { get; private set; }
    }
}
