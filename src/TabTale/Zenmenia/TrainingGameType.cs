namespace TabTale.Zenmenia
{
    /// <summary>
    /// The kind of training that the finish panel reports to the training room (no kind is named
    /// by the game's code; the room keeps and sends on what it is told).
    /// </summary>
    public enum TrainingGameType
    {
    }
}
