namespace TabTale.Zenmenia
{
    /// <summary>
    /// The hairstyles of the salon; Default is style 001, the one the salon shows while it works.
    /// </summary>
    public enum HairType
    {
        Default,
        Hair_02,
        Hair_03,
        Hair_04,
        Hair_05,
        Hair_06,
        Hair_07
    }
}
