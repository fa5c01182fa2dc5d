/*
 * Slides a More Apps button between hidePosVec and showPosVec. It starts hidden, and Update polls
 * the location manager once a second until the MoreApps location is ready, then slides it in.
 * After that, ShowOrHideMoreAppsSignal hides or reshows it. Pointer down plays a sound and scales
 * the button up, pointer up resets the scale, and OnClick dispatches RequestAppShelfSignal.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;

namespace TabTale.Zenmenia
{
	public class GameMoreAppsControllerView : GameView,IPointerDownHandler, IPointerUpHandler
	{
		[Inject]
		public ShowOrHideMoreAppsSignal moreAppsSignal { get; set; }
		[Inject]
		public RequestAppShelfSignal requestAppShelfSignal { get; set; }
		[Inject]
		public SoundManager soundManager{ get; set; }
		[Inject]
		public ILocationManager locationManager{ get; set; }
		[Inject]
		public NetworkCheck networkCheck{ get; set; }

		private float checkTime;

		public Transform mTargetTransform;
		public Vector3 showPosVec = new Vector3(-61f, 50f, 0f);
		public Vector3 hidePosVec = new Vector3(-61f, -110f, 0f);

		/// <summary>
		/// Also serves as state: Update sets it false once the location is ready, which ends
		/// polling. If it is false from the start, no polling happens, and the button stays at
		/// hidePosVec until a hide and then a show arrive.
		/// </summary>
		public bool hideIfNotReady = true;
		bool mIsNeedShow = true;

		public bool useScale = true;
		public Vector3 toScale = Vector3.one * 1.1f;
		/// <summary>
		/// Pointer up restores this fixed one-unit scale, not whatever scale the transform had
		/// before.
		/// </summary>
		Vector3 recordScale = Vector3.one;

		protected override void Start()
		{
			base.Start();

			if (mTargetTransform == null)
			{
				mTargetTransform = transform;
			}
			mTargetTransform.localPosition = hidePosVec;
		}

		public void OnClick(){
			requestAppShelfSignal.Dispatch ();
		}

		public void OnPointerDown(PointerEventData eventData) 
		{
			if (useScale) {
				this.transform.localScale = toScale;
			}
			soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		}

		public void OnPointerUp(PointerEventData eventData) 
		{
			if (useScale) {
				this.transform.localScale = recordScale;
			}
		}


		protected override void OnRegister()
		{
			base.OnRegister();
			moreAppsSignal.AddListener(OnMoreAppsButtonShowOrHide);
		}

		protected override void OnUnRegister()
		{
			moreAppsSignal.RemoveListener(OnMoreAppsButtonShowOrHide);
			base.OnUnRegister();
		}
		void Update()
		{
			// checkTime starts at 0, so the first frame polls at once; polling also pauses while
			// the signal has hidden the button.
			if (mIsNeedShow && hideIfNotReady && checkTime < Time.time)
			{
				checkTime = Time.time + 1f;
				hideIfNotReady = !locationManager.IsReady(ApplicationLocation.MoreApps);
				if (!hideIfNotReady){
					LeanTween.moveLocal(mTargetTransform.gameObject, showPosVec, 0.5f).setEase(LeanTweenType.easeOutElastic);
				}
			}
		}

		private void OnMoreAppsButtonShowOrHide(bool pIsShow){
			if (pIsShow) {
				if (!mIsNeedShow && !hideIfNotReady) {
					LeanTween.moveLocal(mTargetTransform.gameObject, showPosVec, 0.5f).setEase(LeanTweenType.easeOutElastic);
				}
				mIsNeedShow = true;
			} else {
				mIsNeedShow = false;
				// A later show request slides back in directly once polling has stopped.
				LeanTween.moveLocal(mTargetTransform.gameObject, hidePosVec, 0.5f).setEase(LeanTweenType.easeInBack);
			}
		}

	}
}
