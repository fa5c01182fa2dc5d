using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The songs that the show may dance to from the device's music library (Apple Music), and
    /// what is known of that library: the store's country and the status flags that the music
    /// player's answers have set.
    /// </summary>
    public class GameMusicData
    {
        /// <summary>How long (seconds) a question to the music player may go unanswered.</summary>
        private const float StatusCheckTimeout = 5f;

        private static GameMusicData s_Instance;

        private GameMusicStatusFlags m_StatusFlags = GameMusicStatusFlags.None;
        private List<GameMusicSongData> m_SongList;

        public static GameMusicData Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameMusicData();
                }
                return s_Instance;
            }
        }

        /// <summary>The country of the player's music store ("US" until the player's is known).</summary>
        public string CountryCode = "US";

        public bool HasSongList
        {
            get { return m_SongList != null && m_SongList.Count > 0; }
        }

        public List<GameMusicSongData> SongList
        {
            get { return m_SongList ?? new List<GameMusicSongData>(); }
        }

        /// <summary>Reads the song list (JSON: "songs", each with trackName, artist, artwork and
        /// its store ids by country).</summary>
        public void InitSongList(string pText)
        {
            m_SongList = LitJson.JsonMapper.ToObject<SongListData>(pText).songs;
        }

        public bool ContainAuthorizationStatusFlag(GameMusicStatusFlags pFlag)
        {
            return (m_StatusFlags & pFlag) == pFlag;
        }

        /// <summary>Asks the music player (pRequest) and waits for its answer; with none within
        /// the time the default value stands for it. A valid answer sets the flag and is handed on
        /// (pResult); an invalid one clears the flag and hands on the fail value. pFinished hears
        /// whether the answer was valid.</summary>
        public IEnumerator CheckMusicStatus<T>(GameMusicStatusFlags pFlag, Action<Action<T>> pRequest, Func<T, bool> pIsValid, T pDefaultValue, T pFailValue, Action<T> pResult, Action<bool> pFinished)
        {
            bool pAnswered = false;
            T pAnswer = pDefaultValue;
            pRequest(value =>
            {
                pAnswered = true;
                pAnswer = value;
            });
            float pTimeout = Time.realtimeSinceStartup + StatusCheckTimeout;
            while (!pAnswered && Time.realtimeSinceStartup < pTimeout)
            {
                yield return null;
            }

            bool pValid = pIsValid(pAnswer);
            if (pValid)
            {
                m_StatusFlags |= pFlag;
            }
            else
            {
                m_StatusFlags &= ~pFlag;
                pAnswer = pFailValue;
            }
            pResult(pAnswer);
            pFinished(pValid);
        }

        private class SongListData
        {
            public List<GameMusicSongData> songs = new List<GameMusicSongData>();
        }
    }
}
