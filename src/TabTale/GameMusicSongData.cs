using System.Collections.Generic;
using TabTale.SongSelector;

namespace TabTale
{
    /// <summary>
    /// A song of the song list (Show/songs/apple_music_default_song_list): its title, artist,
    /// artwork (a file name under Show/songs) and its id in each country's Apple Music store (a song
    /// is offered only where the store has it).
    /// </summary>
    public class GameMusicSongData
    {
        public string trackName = string.Empty;
        public string artist = string.Empty;
        public string artwork = string.Empty;
        public Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public bool isAvaliableInCountry(string pCountryCode)
        {
            return !string.IsNullOrEmpty(pCountryCode) && storeIds.ContainsKey(pCountryCode);
        }

        /// <summary>The song as the music player plays it from the country's store; null where the
        /// store does not have it.</summary>
        public SongInfo ToSongInfo(string pCountryCode)
        {
            if (!isAvaliableInCountry(pCountryCode))
            {
                return null;
            }
            SongInfo pInfo = new SongInfo();
            pInfo.IsSongFromAppleMusic = true;
            pInfo.StoreId = storeIds[pCountryCode];
            pInfo.Title = trackName;
            pInfo.Artist = artist;
            return pInfo;
        }
    }
}
