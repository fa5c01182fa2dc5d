using TabTale.Zenmenia;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The background music of a dance scene: the AudioSource of the music model under
    /// curMusicParent plays, pauses (with the scene's main sound layer) and stops, fading out
    /// over a second unless stopped at once. Nothing plays while the music layer is muted. A song
    /// picked from the music library plays through the music player instead (the show's stage
    /// then has its silent music model); the scene's music control is Instance.
    /// </summary>
    public class GameMusicControl : GameView
    {
        public static GameMusicControl Instance { get; private set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public MusicManager musicManager { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        public GameObject curMusicParent;

        /// <summary>Whether the device's music library plug-in (Apple Music) is there, as the music
        /// player answers.</summary>
        public bool MusicPluginIsAvailable
        {
            get { return MusicManager.MusicIsAvailable(); }
        }

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        /// <summary>Plays the song picked from the music library for the show again, if one is.</summary>
        public void PlayRecordMusic()
        {
            if (!gameData.havePickedSong || gameData.pickedSongInfo == null)
            {
                return;
            }
            musicManager.MusicSetLoop(true);
            musicManager.MusicPlayBySongInfo(gameData.pickedSongInfo);
        }

        /// <summary>Logs an event of the music library's use in the current scene, with the step of
        /// its funnel (none when empty).</summary>
        public void FlurryLogMusicEvent_Scene(string pEvent, string pStep)
        {
            if (string.IsNullOrEmpty(pStep))
            {
                pluginManager.LogEvent(pEvent, "Scene", gameData.CurSceneID.ToString());
                return;
            }
            pluginManager.LogEvent(pEvent, new[] { "Scene", "Step" }, new[] { gameData.CurSceneID.ToString(), pStep });
        }

        /// <summary>Logs a step of the music library's funnel as completed.</summary>
        public void FlurryLogMusicEvent_StepCompleted(string pStep)
        {
            pluginManager.LogEvent("UM_Step_Completed", "Step", pStep);
        }

        public void PlayAnimBgMusic()
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }
            AudioSource pSource = MusicSource;
            if (pSource == null) { return; }
            LeanTween.cancel(gameObject);
            pSource.volume = 1;
            pSource.time = 0;
            pSource.Play();
        }

        public void PauseAnimBgMusic(bool pPause)
        {
            if (pPause)
            {
                soundManager.PauseSoundLayer(SoundLayer.Main);
            }
            else
            {
                soundManager.UnPauseSoundLayer(SoundLayer.Main);
            }

            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }
            AudioSource pSource = MusicSource;
            if (pSource == null) { return; }
            if (pPause)
            {
                pSource.Pause();
            }
            else
            {
                pSource.UnPause();
            }
        }

        public void StopAnimBgMusic(bool pAtOnce)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }
            AudioSource pSource = MusicSource;
            if (pSource == null) { return; }
            LeanTween.cancel(gameObject);
            if (pAtOnce)
            {
                pSource.Stop();
                return;
            }
            // The music fades from full volume to silence over one second and then stops.
            LeanTween.value(gameObject, 1f, 0f, 1f).setOnUpdate((float pValue) => ChangeAudioVolume(pValue));
        }

        public void ChangeAudioVolume(float pValue)
        {
            AudioSource pSource = MusicSource;
            if (pSource == null) { return; }
            pSource.volume = pValue;
            if (pValue == 0)
            {
                pSource.Stop();
            }
        }

        private AudioSource MusicSource
        {
            get { return curMusicParent != null ? curMusicParent.GetComponentInChildren<AudioSource>() : null; }
        }
    }
}
