/*
 * Runs the delete button of one designed-dance slot. A press plays a click and scales the button
 * to 1.1, and a release sets it back to 1. A click empties the slot at targetIndex and then
 * dispatches the design-complete check.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using StrangeIoC.scripts.view;

namespace TabTale.Zenmenia
{
	public class DesignDanceListItemRemoveView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }

		public int targetIndex = 0; 

		protected override void OnRegister()
		{
			base.OnRegister();
		}

		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A null texture makes the slot view with the same targetIndex clear itself and write
			// -1 into designDanceDataArray.
			gameData.setDanceItemListItemDataSignal.Dispatch(targetIndex, null);
			gameData.checkDesignDanceOverSignal.Dispatch();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
			transform.localScale = Vector3.one * 1.1f;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			transform.localScale = Vector3.one;
		}
	}
}
