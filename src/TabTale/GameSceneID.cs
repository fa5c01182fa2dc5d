namespace TabTale
{
    /// <summary>
    /// The game's scenes. Activity_Selection and Playing_Saved_Video are states of MainScene, and
    /// Store opens a popup instead of a scene.
    /// </summary>
    public enum GameSceneID
    {
        None,
        CoverPage,
        Map,
        MainScene,
        Activity_Selection,
        Playing_Saved_Video,
        Home,
        SelectCrew,
        Dress,
        MakeUp,
        HairSalon,
        Spa,
        Clinic,
        PhotoStudio,
        Restaurant,
        TrainingRoom,
        Dance,
        Show,
        Store
    }
}
