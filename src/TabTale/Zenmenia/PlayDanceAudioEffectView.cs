/*
 * Plays one dance sound effect when the item with this exact object name is selected during its
 * dance step. Outside recording playback, it also records that use into the current recording and
 * scores it. The category is the GameObject name up to its last underscore. The static isPlaying
 * flag is shared by every instance, so only one such sound starts at a time, and StopEffect clears
 * the flag after the clip's length. The pause and stop signals pause, resume or stop the child
 * AudioSource.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class PlayDanceAudioEffectView : GameView
	{
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [SerializeField]
        private DanceStep targetDanceStep;
        private AudioSource audioSource;
        private string selfCategoryName = string.Empty;
        /// <summary>
        /// Static, so it is shared across all instances: while any one is playing, every other
        /// selection is ignored.
        /// </summary>
        private static bool isPlaying = false;

		public PlayDanceAudioEffectView ()
		{
		}

        protected override void OnRegister()
        {
            base.OnRegister();

            this.gameData.stopPlayDanceEffectSignal.AddListener(onStopEffectEvent);
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
            this.gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);

            // Category prefix taken from the object name; e.g. "Drum_02" gives "Drum".
            int tmpUnderIndex = this.transform.name.LastIndexOf("_");
            this.selfCategoryName = this.transform.name.Substring(0, tmpUnderIndex);

            this.audioSource = this.GetComponentInChildren<AudioSource>();
            // Resetting on register clears a flag that another instance may have left set.
            isPlaying = false;
        }

        protected override void OnUnRegister()
        {
            isPlaying = false;
            // Cancels a pending StopEffect, which is why the shared flag is reset here by hand.
            CancelInvoke();
            this.gameData.stopPlayDanceEffectSignal.RemoveListener(onStopEffectEvent);
            this.gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            this.gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);

            base.OnUnRegister();
        }

        void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            // Selection is ignored when effects are disabled, when the music layer is muted, or
            // when the step, category or exact name do not match.
            if (gameData.canPlayDanceEffect == false)
            {
                return;
            }
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            if (pStep != targetDanceStep)
            {
                return;
            }
            if (string.IsNullOrEmpty(pName) || pName.Contains(selfCategoryName) == false)
            {
                return;
            }
            if (pName != this.transform.name)
            {
                return;
            }

            if(this.audioSource == null)
            {
                return;
            }

            // Also skipped when the object three levels up is inactive, or when another instance's
            // sound is still running.
            if (!transform.parent.parent.parent.gameObject.activeSelf)
            {
                return;
            }

            if(isPlaying == true)
            {
                return;
            }
            isPlaying = true;

            // During live play the use is appended as "timeIndex,name"; e.g. curTimeIndex 12 and
            // "Drum_02" give "12,Drum_02". The first use of each name adds 40 effects score and
            // advances ShowTeachStep, and the scene event fires when that step was 1.
            if(gameData.isPlayingRecord == false)
            {
                var tmpIndex = gameData.curTimeIndex.ToString();
                string tmpValue = tmpIndex + "," + pName;
                gameData.curRecordVideoData.danceEffectData.Add(tmpValue);

                if(gameData.listRecordDanceEffect.Contains(this.transform.name) == false)
                {
                    gameData.listRecordDanceEffect.Add(this.transform.name);

                    gameData.EffectsScore += 40;

                    if(recordStateModel.ShowTeachStep == 1)
                    {
                        pluginManager.ShowSceneProcessFlurry("Use_Special_Effect", true);
                    }
                    recordStateModel.ShowTeachStep++;
                }
            }
            
            this.audioSource.Play();

            // The shared flag stays set for exactly the clip length, so the next sound can start
            // only after this clip would have finished.
            Invoke("StopEffect", this.audioSource.clip.length);
        }

        void StopEffect()
        {
            isPlaying = false;
        }

        void PauseGameSignalEvent(bool pIsPause)
        {
            // Pause and resume are skipped while the music layer is muted, matching the rule that
            // no sound is started then.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            var tmpAud = transform.GetComponentInChildren<AudioSource>();
            if(tmpAud == null)
            {
                return;
            }

            if(pIsPause == true)
            {
                tmpAud.Pause();
            }
            else
            {
                tmpAud.UnPause();
            }
        }

        private void onStopEffectEvent()
        {
            AudioSource tmpAud = transform.GetComponentInChildren<AudioSource>();
            if (tmpAud == null)
            {
                return;
            }

            tmpAud.Stop();
        }
    }
}
