namespace TabTale.Zenmenia
{
    /// <summary>
    /// The animation, as RequestPlayAnimSignal numbers it, that a character plays when a face
    /// painting is put on her.
    /// </summary>
    public class MengedByAnimId
    {
        public static int Play
        {
            get { return 4; }
        }
    }
}
