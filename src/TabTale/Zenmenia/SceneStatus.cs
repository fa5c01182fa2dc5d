namespace TabTale.Zenmenia
{
    /// <summary>
    /// The state of a scene that SceneStatusChangedSingal carries; no state is named by the game
    /// yet.
    /// </summary>
    public enum SceneStatus
    {
    }
}
