/*
 * A rewarded-video button view that plays the common click sound on pointer down. It keeps two
 * flags, iSRVReady and iSNeedCheck, which Update branches on and OnClick resets to "needs a check"
 * and "not ready".
 */
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.EventSystems;
using Tabtale.RestKit;
using LitJson;
using TabTale;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class GameRVButtonControllerView : GameView, IPointerDownHandler
	{
		public Text targetLabel;

		bool iSRVReady = false;
		bool iSNeedCheck = true;

		[Inject]
		public RequestRewardedAdsSignal requestRVAdsSignal { get; set; }
		[Inject]
		public SoundManager soundManager{ get; set; }
		[Inject]
		public GameElementData gameElementData{ get; set; }

		protected override void Start()
		{
			base.Start();
		}

		void Update()
		{
			if (!iSRVReady) {
				if (iSNeedCheck) {
				}
			} else {
				if (iSNeedCheck) {
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData) 
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main,false);
		}

		public void OnClick(){
			iSNeedCheck = true;
			iSRVReady = false;
		}

	}
}
