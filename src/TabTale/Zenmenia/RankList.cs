namespace TabTale.Zenmenia
{
    /// <summary>
    /// One player of the rank table: a rival (by the index of its video in the rank list) or the
    /// player, with the shows danced and the fans won.
    /// </summary>
    public class RankList
    {
        public string playerName;
        public int playerShows;
        public int playerFans;
        public bool isMy;
        public int playerIndex;

        public RankList(string pName, int pShows, int pFans, bool pIsMy, int pIndex)
        {
            playerName = pName;
            playerShows = pShows;
            playerFans = pFans;
            isMy = pIsMy;
            playerIndex = pIndex;
        }
    }
}
