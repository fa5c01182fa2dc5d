namespace TabTale.Zenmenia
{
    /// <summary>
    /// Where the two buttons of a double tap button go on its panel (local UI units).
    /// </summary>
    public class TallenorDanceTwoButtonClickData
    {
        public float Button1PosX;
        public float Button1PosY;
        public float Button2PosX;
        public float Button2PosY;
    }
}
