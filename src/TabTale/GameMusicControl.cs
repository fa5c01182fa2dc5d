using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The background music of a dance scene: the AudioSource of the music model under
    /// curMusicParent plays, pauses (with the scene's main sound layer) and stops, fading out
    /// over a second unless stopped at once. Nothing plays while the music layer is muted.
    /// </summary>
    public class GameMusicControl : GameView
    {
        [Inject]
        public SoundManager soundManager { get; set; }

        public GameObject curMusicParent;

        /// <summary>The device's music library plug-in (Apple Music) serves the iOS build only.</summary>
        public bool MusicPluginIsAvailable
        {
            get { return Application.platform != RuntimePlatform.Android; }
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
