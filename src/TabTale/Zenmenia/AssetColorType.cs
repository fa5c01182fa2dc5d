namespace TabTale.Zenmenia
{
    /// <summary>
    /// The colours an asset comes in: the hair colours of the salon's dye tools.
    /// </summary>
    public enum AssetColorType
    {
        Color_LightBrown,
        Color_Black,
        Color_Blonde,
        Color_Red,
        Color_Pink
    }
}
