/*
 * A debug view with an injected main controller and sound manager; OnSceneLoadFinished logs a
 * location and its status as a warning, joined by " === ".
 */
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class TestDebugView : GameView
	{
		[Inject]
		public GameMainController gameMainController { get; set; }
		[Inject]
		public SoundManager soundManager{ get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
		}

		public void OnClick(BaseEventData pPara){
		}

		void OnSceneLoadFinished(ApplicationLocation pLocation, object pStatus){
			Debug.LogWarning(pLocation + " === " + pStatus);
		}

	}
}
