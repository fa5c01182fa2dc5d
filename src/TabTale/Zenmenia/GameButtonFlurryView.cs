/*
 * Holds two components. GameBackButtonHandleView lets a device back press act like a click on the
 * same object. It subscribes to the back button service while registered. On a press, it sends the
 * sibling GameButtonFlurryView's analytics event and/or invokes the sibling Button's onClick.
 * GameButtonFlurryView sends its configured analytics event through the plugin manager on every
 * pointer click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;


namespace TabTale.Zenmenia {
	public class GameBackButtonHandleView : GameView, IBackButtonListener {
		
		public bool handleFlurryEvent = true;
		public bool handleClickEvent = true;
		
		[Inject]
		public BackButtonService  			backButtonService { get; set; }

		protected override void OnRegister ()
		{
			base.OnRegister ();
			SubscribeToBackButtonEvent();
		}

		protected override void OnUnRegister ()
		{
			UnSubscribeFromBackButtonEvent();
			base.OnUnRegister ();
		}

		public void SubscribeToBackButtonEvent()
		{
			backButtonService.AddListener (this);
		}
		
		public void UnSubscribeFromBackButtonEvent()
		{
			backButtonService.RemoveListener (this);
		}
		
		/// <summary>
		/// Returns true when either action ran, which reports the press as handled; with neither
		/// flag set, or neither sibling component present, it returns false.
		/// </summary>
		public bool HandleBackButtonPress()
		{
			bool handle = false;
			if (handleFlurryEvent && GetComponent<GameButtonFlurryView> () != null) {
				GetComponent<GameButtonFlurryView> ().SendFlurryData ();
				handle = true;
			}

			// GetPersistentEventCount counts only listeners assigned in the inspector. A Button
			// whose listeners were added only in code is therefore not invoked.
			if (handleClickEvent && GetComponent<Button> () != null && GetComponent<Button> ().onClick.GetPersistentEventCount () > 0) {
				GetComponent<Button> ().onClick.Invoke ();
				handle = true;
			}
			return handle;
		}
	}

	public class GameButtonFlurryView : GameView,IPointerClickHandler{
		/// <summary>
		/// Passed straight to CommonButtonClickRecord together with the event name and parameters.
		/// </summary>
		public bool needSceneId;
		public GameSceneID sceneId;
		public string eventName;

		public string[] parameterNams;
		public string[] parameterValues;


		[Inject]
		public GamePluginManager pluginManager{ get; set; }
		
		[Inject]
		public GameData gameData{ get; set; }
		
		protected override void OnRegister ()
		{
			base.OnRegister ();
		}
		
		protected override void OnUnRegister ()
		{
			base.OnUnRegister ();
		}

		#region IPointerClickHandler implementation
		public void OnPointerClick (PointerEventData eventData)
		{
			SendFlurryData ();
		}

		public void SendFlurryData ()
		{
			// Names and values are paired by position, so differing lengths log an error and no
			// event is sent.
			if (parameterNams.Length != parameterValues.Length) {
				Debug.LogError (transform.name + " Flurry Parameter Count Error !");
				return;
			}
			pluginManager.CommonButtonClickRecord (eventName, parameterNams, parameterValues, needSceneId);
		}
		#endregion
	}
}
