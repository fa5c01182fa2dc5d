namespace TabTale.Zenmenia
{
    /// <summary>
    /// The version of this build, compared with the one saved in the player record.
    /// </summary>
    public static class TallenorCurrentBundleVersion
    {
        public const string version = "1.0";
    }
}
