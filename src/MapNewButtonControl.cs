/*
 * Shows a "new" marker and its hand hint until the player clicks this object. A stored bool under
 * TargetKey in the record model remembers the click. The display is refreshed on registration and
 * whenever updateNewFlagUISignal fires.
 */
using UnityEngine;
using TabTale.Zenmenia;
using TabTale;
using UnityEngine.EventSystems;

public class MapNewButtonControl : GameView, IPointerClickHandler {
	public string TargetKey;

	public GameObject TargetObj;
	public GameObject TargetHandObj;

	[Inject]
	public GameRecordStateModel			recordStateModel { get; set; }

	[Inject]
	public GameData gameData{ get; set; }

	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.updateNewFlagUISignal.AddListener (UpdateUIStatus);
		UpdateUIStatus ();
	}

	protected override void OnUnRegister ()
	{
		gameData.updateNewFlagUISignal.RemoveListener (UpdateUIStatus);
		base.OnUnRegister ();
	}

	void UpdateUIStatus(){
		// A true flag means the item was already clicked, so both markers are hidden; otherwise
		// both are shown. Either object may be left unassigned.
		if (recordStateModel.GetBool (TargetKey)) {
			if(TargetObj != null){
				TargetObj.SetActive (false);
			}
			if(TargetHandObj != null){
				TargetHandObj.SetActive (false);
			}
		} else {
			if(TargetObj != null){
				TargetObj.SetActive (true);
			}
			if(TargetHandObj != null){
				TargetHandObj.SetActive (true);
			}
		}
	}

	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
		// Stores the flag first, so later refreshes keep the markers hidden.
		recordStateModel.SetData (TargetKey, true);
		if(TargetObj != null){
			TargetObj.SetActive (false);
		}
		if(TargetHandObj != null){
			TargetHandObj.SetActive (false);
		}
	}

	#endregion
}
