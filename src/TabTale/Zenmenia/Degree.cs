namespace TabTale.Zenmenia
{
    /// <summary>
    /// The difficulty chosen for the training room and the clinic.
    /// </summary>
    public enum Degree
    {
        Easy,
        Medium,
        Hard
    }
}
