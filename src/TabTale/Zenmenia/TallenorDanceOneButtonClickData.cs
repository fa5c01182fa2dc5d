namespace TabTale.Zenmenia
{
    /// <summary>
    /// Where a single tap button goes on its panel (local UI units).
    /// </summary>
    public class TallenorDanceOneButtonClickData
    {
        public float ButtonPosX;
        public float ButtonPosY;
    }
}
