/*
 * A store button that is deactivated as soon as it registers, because debugMode is false. When
 * clicked, it checks whether targetProductId is already purchased. It caches its child Text in
 * OnRegister.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameBuyGodIAPButtonView : GameView, IPointerClickHandler {

		private bool debugMode = false;
		
		private Text                flagText;
		
		public GameProductID targetProductId;

		[Inject]
		public InventoryStateModel 	inventoryModel { get; set; }

		[Inject]
		public GameRecordStateModel recordModel { get; set; } 

		[Inject]
		public GameData				gameData{ get; set; }
		
		[Inject]
		public ItemConfigModel	itemConfigModel  { get; set; }

		[Inject]
		public SoundManager			soundManager{ get; set; }

		protected override void OnRegister ()
		{
			base.OnRegister ();
			flagText = GetComponentInChildren<Text>();

			// The active state follows debugMode, so with the default false the button is hidden.
			gameObject.SetActive (debugMode);
		}
		
		protected override void OnUnRegister ()
		{
			base.OnUnRegister ();
		}

		#region IPointerClickHandler implementation
		public void OnPointerClick (PointerEventData eventData)
		{
			// An owned product makes the click return at once.
			if (StoreData.Instance.IsPurchased (targetProductId)) {
				return;
			}
		}
		#endregion
	}
}
