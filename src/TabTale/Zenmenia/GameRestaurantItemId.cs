namespace TabTale.Zenmenia
{
    /// <summary>
    /// The restaurant's rewarded items (the restaurant is not in this build's scenes).
    /// </summary>
    public enum GameRestaurantItemId
    {
    }
}
