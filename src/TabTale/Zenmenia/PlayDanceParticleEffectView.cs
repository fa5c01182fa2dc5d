/*
 * Plays one particle effect, and any child sound, when the dance item with the same name is
 * selected in its step, then stops it after workTime seconds via Invoke. Uses during live play,
 * not during recording playback, are appended to the recording and scored. With isFollowPlayer
 * set, InitFollowParent finds a named node on the targetRoleIndex-th GameCharacterController. With
 * isFollowPos, Update moves the effect to that node's ground position each frame; otherwise the
 * effect is reparented to the node. recordParent holds the original parent, restored on unregister
 * and, in the reparented case, when the effect stops.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class PlayDanceParticleEffectView : GameView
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
        /// <summary>
        /// Per instance, unlike the shared flag in the audio effect view, so different particle
        /// effects can overlap.
        /// </summary>
        private bool isPlaying = false;
        private ParticleSystem particles;

        public bool isFollowPlayer = false;
        public GameObject followParent;
        /// <summary>
        /// The original parent, captured in OnRegister before InitFollowParent may reparent the
        /// effect.
        /// </summary>
        Transform recordParent;
        public Vector3 offSetPos;

        /// <summary>
        /// Score for a use: 40 the first time this name appears in listRecordDanceEffect, 0 after
        /// that.
        /// </summary>
        int addScorePlayed = 0;
        int addScoreNotPlayed = 40;

        [SerializeField]
        int targetRoleIndex = 0;
        /// <summary>
        /// Set once the follow node is found, so later calls skip the scene search.
        /// </summary>
        bool hasFollowTrans = false;

        public bool isFollowPos = true;
        public float workTime = 5f;
        [SerializeField]
        string targetFollowName = string.Empty;

		public PlayDanceParticleEffectView ()
		{
		}

        protected override void OnRegister()
        {
            base.OnRegister();

            gameData.stopPlayDanceEffectSignal.AddListener(onStopEffectEvent);
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
            particles = this.GetComponentInChildren<ParticleSystem>();
            this.recordParent = transform.parent;
            this.gameData.pauseGameSignal.AddListener(PauseGameSignalEvent);
            InitFollowParent();
        }

        protected override void OnUnRegister()
        {
            base.CancelInvoke();
            // Restores the original parent, undoing any attachment to a character node.
            this.transform.SetParent(this.recordParent);
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            this.gameData.pauseGameSignal.RemoveListener(PauseGameSignalEvent);
            this.gameData.stopPlayDanceEffectSignal.RemoveListener(onStopEffectEvent);

            base.OnUnRegister();
        }

        void Update()
        {
            // Follows the node only while the effect is playing, only in follow mode and only when
            // a node was found.
            if (isPlaying == false)
            {
                return;
            }

            if (isFollowPlayer == false)
            {
                return;
            }

            if (followParent == null)
            {
                return;
            }

            if (isFollowPos)
            {
                var tmpBody = followParent.transform.position;
                // Tracks the node horizontally at ground level; e.g. a node at (2, 1.5, 3) with
                // offset (0, 0.1, 0) puts the effect at (2, 0.1, 3).
                tmpBody.y = 0;
                tmpBody = tmpBody + offSetPos;
                transform.position = tmpBody;
            }
        }

        void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (gameData.canPlayDanceEffect == false)
            {
                return;
            }

            if (pStep != targetDanceStep)
            {
                return;
            }
            if (string.IsNullOrEmpty(pName) || this.transform.name != pName)
            {
                return;
            }

            // A selection while the effect is already playing is ignored; unlike the audio view, a
            // muted music layer does not block the particles.
            if (isPlaying)
            {
                return;
            }

            if (gameData.isPlayingRecord == false)
            {
                var tmpIndex = gameData.curTimeIndex.ToString();
                var tmpValue = tmpIndex + "," + pName;
                gameData.curRecordVideoData.danceEffectData.Add(tmpValue);

                // Membership is tested before the name is added, so only the first use scores 40;
                // the name is added again on every use.
                var played = gameData.listRecordDanceEffect.Contains(this.transform.name);
                gameData.listRecordDanceEffect.Add(this.transform.name);
                var tmpAddSore = played ? addScorePlayed : addScoreNotPlayed;
                gameData.EffectsScore += tmpAddSore;


                if (recordStateModel.ShowTeachStep == 1)
                {
                    pluginManager.ShowSceneProcessFlurry("Use_Special_Effect", true);
                }
                recordStateModel.ShowTeachStep++;
            }

            if (isFollowPlayer == true)
            {
                // Follow effects are first moved 10 units down locally; in tracking mode Update
                // then repositions them while they play.
                this.transform.localPosition = Vector3.down * 10;
            }

            InitFollowParent();

            StartPlayEffect();
            // Stops after workTime seconds, 5 by default.
            this.Invoke("StopPlayEffect", workTime);
        }

        void StartPlayEffect()
        {
            isPlaying = true;
            this.particles.Play(true);

            // With the music layer muted, the particles still play but the child sound is not
            // started.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            var tmpSource = transform.GetComponentInChildren<AudioSource>();
            if (tmpSource != null)
            {
                tmpSource.Play();
            }
        }

        void StopPlayEffect()
        {
            isPlaying = false;
            this.particles.Stop(true);

            // Only the reparented follow mode needs to be returned to its original parent.
            if (isFollowPlayer == true && isFollowPos == false)
            {
                transform.SetParent(recordParent);
            }
        }

        void PauseGameSignalEvent(bool pIsPause)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            var tmpAud = transform.GetComponentInChildren<AudioSource>();
            if (tmpAud == null)
            {
                return;
            }

            if (pIsPause == true)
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
            StopPlayEffect();
            // Besides the normal stop, the particle systems are paused and the child sound is
            // stopped.
            this.particles.Pause(true);
            AudioSource tmpAud = transform.GetComponentInChildren<AudioSource>();
            if (tmpAud == null)
            {
                return;
            }

            tmpAud.Stop();
        }

        void InitFollowParent()
        {
            if (isFollowPlayer == true && !string.IsNullOrEmpty(targetFollowName) && hasFollowTrans == false)
            {
                // If there are too few characters or the node is not found, hasFollowTrans stays
                // false and the search runs again on the next call.
                var tmpCharacterAr = GameObject.FindObjectsOfType<GameCharacterController>();
                if (tmpCharacterAr.Length > targetRoleIndex)
                {
                    var tmpFol = tmpCharacterAr[targetRoleIndex].transform.FindNode(targetFollowName,true);
                    if (tmpFol != null)
                    {
                        hasFollowTrans = true;
                        followParent = tmpFol.gameObject;
                    }
                }
            }

            // In attached mode, the effect is parented to the node at offSetPos on every call,
            // including calls after the node was found earlier.
            if (isFollowPos == false && followParent != null)
            {
                this.transform.SetParent(followParent.transform);
                this.transform.localPosition = offSetPos;
            }
        }
    }
}
