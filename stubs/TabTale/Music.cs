// Stand-in for the publisher's SDK music player (the device's music library): nothing is heard; it
// keeps the current song and the playing, paused and loop state, and logs what it does.
using System;
using UnityEngine;

namespace TabTale.SongSelector
{
    /// <summary>A song of the device's music library or of its music store.</summary>
    public class SongInfo
    {
        public bool IsSongFromAppleMusic { get; set; }

        /// <summary>The song's id in the music store.</summary>
        public string StoreId { get; set; }

        public string Title { get; set; }

        public string Artist { get; set; }

        public override string ToString() { return Artist + " - " + Title; }
    }
}

namespace TabTale
{
    public class MusicManager
    {
        /// <summary>The country of the device's music store account.</summary>
        const string k_CountryCode = "US";

        bool m_Playing;

        internal SongSelector.SongInfo CurrentSong { get; private set; }

        internal bool Paused { get; private set; }

        internal bool Loop { get; private set; }

        public void MusicPlayBySongInfo(SongSelector.SongInfo song)
        {
            CurrentSong = song;
            Paused = false;
            m_Playing = song != null;
            Debug.Log("Music: play " + song + (Loop ? " (loop)" : string.Empty));
        }

        /// <summary>Plays (or resumes) the current song; with none there is nothing to play.</summary>
        public void MusicPlay()
        {
            if (CurrentSong == null) return;
            m_Playing = true;
            Paused = false;
            Debug.Log("Music: play");
        }

        public void MusicPause()
        {
            if (!m_Playing) return;
            m_Playing = false;
            Paused = true;
            Debug.Log("Music: pause");
        }

        public void MusicStop()
        {
            m_Playing = false;
            Paused = false;
            Debug.Log("Music: stop");
        }

        public bool MusicIsPlaying() { return m_Playing; }

        /// <summary>Whether the device's music library can be used: this player serves it.</summary>
        public static bool MusicIsAvailable() { return true; }

        public void MusicSetLoop(bool loop) { Loop = loop; }

        public void MusicGetTheCountryCode(Action<string> callback) { callback?.Invoke(k_CountryCode); }
    }
}
