namespace TabTale.Zenmenia
{
    /// <summary>
    /// What a salon item button offers: a hairstyle or a hair colour.
    /// </summary>
    public enum SalonItemType
    {
        HairType,
        Color
    }
}
