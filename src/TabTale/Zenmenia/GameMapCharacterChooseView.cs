/*
 * At start, sets this object's Image to the head sprite whose role matches the game's current
 * role. A later match in roleDatas wins, and no match or no Image leaves the sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	[System.Serializable]
	public class RoleHeadData
	{
		public GameCharacterTypes roleType;
		public Sprite sprite;
	}
	public class GameMapCharacterChooseView : GameView { 

		public RoleHeadData[] roleDatas;

		private Image roleImage;
		[Inject]
		public GameData gameData { get; set; }

		// Use this for initialization
		protected override void Start () 
		{ 
			base.Start (); 
			roleImage = transform.GetComponent<Image>();
			if(roleImage != null){
				for (int i = 0; i < roleDatas.Length; i++) 
				{
					if(roleDatas[i].roleType == gameData.curRole){
						roleImage.overrideSprite = roleDatas[i].sprite;
					}
				}
			}
		}
	}
}
