/*
 * Toggles all game sound from a button. On registration the state comes from the plugin manager's
 * music flag, and each click flips it, stores it back, refreshes the button and logs the choice.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.command.api;

namespace TabTale.Zenmenia
{
	public class GameMusicSettingButtonView : GameUIButtonView
	{
		public Sprite switchSprite;
		Sprite  recordSprite;
		Image   targetImage;

		public bool isOn = true;

		#region strange Register
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginMgr { get; set; }

		#endregion

		protected override void OnRegister(){
			base.OnRegister ();

			targetImage = this.transform.GetComponent<Image> ();
			recordSprite = targetImage.sprite;

			isOn = pluginMgr.MusicIsOn;
			SetImageStatus ();
		}

		protected override void OnUnRegister(){
			base.OnUnRegister ();

		}

		public void OnClick(){

			isOn = !isOn;
			pluginMgr.MusicIsOn = isOn;
			SetImageStatus ();
			pluginMgr.LogEvent ("Cover_Page", "Clicks", isOn == true? "Sound_On":"Sound_Off");
		}

		// refresh
		private void SetImageStatus(){
			// When on, the button uses the sprite the image had at registration; when off, it uses
			// switchSprite. Turning sound on unmutes everything and restarts the looping cover
			// music, which also happens at registration. Turning it off stops the main layer and
			// mutes all layers.
			targetImage.sprite = isOn == true ? recordSprite : switchSprite;
			targetImage.SetNativeSize ();

			if (isOn) {
				soundManager.UnMuteAllLayers (true);
				soundManager.StopSoundLayer (SoundLayer.Music);
				soundManager.PlaySound (CustomSoundMapping.Map.CoverBgMusic, SoundLayer.Music, true);
			} else {
				soundManager.StopSoundLayer (SoundLayer.Main);
				soundManager.MuteAllLayers ();
			}
		}
	}
}
