namespace TabTale.Zenmenia
{
    /// <summary>
    /// The base of the game's UI buttons that handle their own tap (wired to a method such as
    /// OnClick on the object's Button).
    /// </summary>
    public class GameUIButtonView : GameView
    {
    }
}
