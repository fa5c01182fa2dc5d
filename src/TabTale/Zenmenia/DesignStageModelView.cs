/*
 * Keeps the displayed stage model for one design category under this object and swaps it when the
 * player picks another item in that category. OnRegister adopts the first child as the model,
 * silences it if it is a music model, strips its VenueMaskMove objects and its "Effect" child,
 * records its name in gameData.listDesignStageData, and subscribes to item selection.
 * ProcessItemSelectEvent replaces the model with a prefab loaded from "Show/" plus the chosen
 * name. It awards stage score once per category and, for music models, clears the picked song.
 * gameData.listModelInFading marks the categories whose old model is still waiting out its
 * one-second delayed destroy.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class DesignStageModelView : GameView
	{
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public MusicManager musicManager { get; set; }

        [SerializeField]
        private DanceStep targetDanceStep;
        /// <summary>
        /// The currently displayed model; when left empty in the scene, OnRegister uses the first
        /// child.
        /// </summary>
        public GameObject targetModelObj;
        [SerializeField]
        private string selfCategoryName = string.Empty;

        protected override void OnRegister()
        {
            base.OnRegister();

            if (targetModelObj == null && this.transform.GetChild(0) != null)
            {
                targetModelObj = this.transform.GetChild(0).gameObject;
            }

            // A preloaded music model is routed to the first mixer group matching "Music" and
            // stopped, so it does not play when the view appears.
            if (targetModelObj.name.Contains("music"))
            {
                var musicSource = targetModelObj.GetComponent<AudioSource>();
                UnityEngine.Audio.AudioMixer masterMixer = Resources.Load<UnityEngine.Audio.AudioMixer>("TTMasterMixer");
                musicSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Music")[0];

                musicSource.playOnAwake = false;
                musicSource.Stop();
            }

            // Venue masks and the "Effect" child are removed from the displayed copy.
            VenueMaskMove[] masks = targetModelObj.GetComponentsInChildren<VenueMaskMove>();
            foreach (var tmpMask in masks)
            {
                Destroy(tmpMask.gameObject);
            }

            Transform tmpTrans = targetModelObj.transform.FindChild("Effect");
            if (tmpTrans != null)
            {
                Destroy(tmpTrans.gameObject);
            }

            //add is have show prefab item data..
            gameData.listDesignStageData.Add(targetModelObj.name);

            gameData.curDanceItemSelectSignal.AddListener(ProcessItemSelectEvent);
        }

        protected override void OnUnRegister()
        {
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessItemSelectEvent);

            targetModelObj = null;

            base.OnUnRegister();
        }

        void ProcessItemSelectEvent(DanceStep pStep, string pName)
        {
            // Only selections for this view's dance step, with a name containing selfCategoryName,
            // are handled; e.g. category "Light" accepts "Light_02". An empty selfCategoryName
            // accepts every non-empty name.
            if (pStep != targetDanceStep)
            {
                return;
            }
            if (string.IsNullOrEmpty(pName) || pName.Contains(selfCategoryName) == false)
            {
                return;
            }

            // Re-selecting the model already shown does nothing.
            if (targetModelObj.name != pName)
            {
                var temp = targetModelObj;
                // Ordinary models are destroyed after one second and their category is flagged as
                // fading for that second. The clear-up Invoke is scheduled only when the flag is
                // newly added, so a second swap within that second does not extend it. Light and
                // music models are destroyed at once.
                if (!temp.name.Contains("Light") && !temp.name.Contains("music"))
                {
                    Destroy(temp, 1);
                    if (gameData.listModelInFading.Contains(selfCategoryName) == false)
                    {
                        gameData.listModelInFading.Add(selfCategoryName);
                        this.Invoke("ProcessFadingFinished", 1);
                    }
                }
                else
                {
                    Destroy(temp);
                }

                // The prefab's stored position and scale are applied as local values under this
                // object, and the instance is renamed to the chosen name so the next comparison
                // above matches.
                GameObject prefab = Resources.Load<GameObject>("Show/" + pName) as GameObject;

                targetModelObj = GameObject.Instantiate<GameObject>(prefab);
                targetModelObj.transform.SetParent(this.transform);
                targetModelObj.transform.localPosition = prefab.transform.position;
                targetModelObj.transform.localScale = prefab.transform.localScale;
                targetModelObj.transform.name = pName;

                // Stage score gains 80 only on the first swap in each category and is clamped to
                // 0–400; e.g. five categories reach 400, and a sixth adds nothing.
                if (gameData.listRecordDesignStage.Contains(selfCategoryName) == false)
                {
                    gameData.listRecordDesignStage.Add(selfCategoryName);

                    gameData.StageScore += 80;
                    gameData.StageScore = Mathf.Clamp(gameData.StageScore, 0, 400);
                }

                if (targetModelObj.name.Contains("music"))
                {
                    gameData.currMusicModelName = pName;

                    if (targetModelObj.GetComponent<AudioSource>() != null)
                    {
                        var musicSource = targetModelObj.GetComponent<AudioSource>();
                        UnityEngine.Audio.AudioMixer masterMixer = Resources.Load<UnityEngine.Audio.AudioMixer>("TTMasterMixer");
                        musicSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Music")[0];
                        // A new music model keeps its audio only when the music layer is not
                        // muted.
                        if (soundManager.IsLayerMuted(SoundLayer.Music))
                        {
                            musicSource.playOnAwake = false;
                            musicSource.Stop();
                        }
                    }

                    // Choosing a real song model (a name without "unSelect") discards any
                    // previously picked song and stops the background music.
                    if (!targetModelObj.name.Contains("unSelect"))
                    {
                        gameData.havePickedSong = false;
                        gameData.pickedSongInfo = null;

                        musicManager.MusicStop();
                    }
                }
                // Releases assets, such as the replaced model's resources, that are no longer
                // referenced.
                Resources.UnloadUnusedAssets();
            }
        }

        void ProcessFadingFinished()
        {
            // Invoked one second after a category is flagged, clearing its fading flag.
            if (gameData.listModelInFading.Contains(selfCategoryName))
            {
                gameData.listModelInFading.Remove(selfCategoryName);
            }
        }
    }  
}
