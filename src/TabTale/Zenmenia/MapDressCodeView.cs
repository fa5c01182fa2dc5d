/*
 * Shows the current dress code, the master and deputy property joined by " & ", in the TextMesh on
 * the same object. The text is written at Start and rewritten whenever DressCodesChangeSignal
 * fires, with the listener added on register and removed on unregister.
 */
using UnityEngine;

using strange.extensions.mediation.impl;
using TabTale;

namespace TabTale.Zenmenia
{
	public class MapDressCodeView : GameView
	{
		[Inject]
		public GameData gameData {get; set;}

		[Inject]
		public	DressCodesChangeSignal	dressCodesChangeSignal		{ get; set; }

		protected override void Awake ()
		{
			base.Awake ();
		}
		
		protected override void Start ()
		{
			base.Start ();
			changeDressCode();
		}
		
		protected override void OnRegister ()
		{
			base.OnRegister ();
			dressCodesChangeSignal.AddListener (changeDressCode);
		}
		
		protected override void OnUnRegister ()
		{
			dressCodesChangeSignal.RemoveListener (changeDressCode);		
			base.OnUnRegister ();
		}

		private void changeDressCode()
		{
			gameObject.GetComponent<TextMesh>().text = gameData.CurMasterProperty + " & " + gameData.CurDeputyProperty;
		}

	}
}
