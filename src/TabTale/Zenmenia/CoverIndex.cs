namespace TabTale.Zenmenia
{
    /// <summary>
    /// The magazine covers of the cover shoot; the name is the one the analytics report.
    /// </summary>
    public enum CoverIndex
    {
        Cover_01,
        Cover_02,
        Cover_03
    }
}
