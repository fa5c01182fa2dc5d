/// <summary>
/// The steps of the dance show, from designing the stage to the final score.
/// </summary>
public enum DanceStep
{
    None,
    Start,
    DesignStage,
    DesignDance,
    PlayDance,
    Finished,
    ViewVideo,
    ShowFinalScore
}
