/*
 * Picks a popup based on the injected MyStatusType. Rank and Video open only while
 * gameData.popupIsShow is false, and they set it to true before opening, so neither can open again
 * until something clears the flag. StarNotEnough and Profile go straight to the modality manager
 * without that check.
 */
using UnityEngine;
using strange.extensions.command.impl;
namespace TabTale.Zenmenia
{
	/// <summary>
	/// Opens the rank, video, star-shortage or profile popup for the injected type.
	/// </summary>
	public class GameLoadMyStatusCommand : Command
	{
		string rankPrefabName = "UIPrefabs/RankBackground"; 
		string viderPrefabName = "UIPrefabs/VideoBackground";
		string starnotEnoughPrefabsName = "UIPrefabs/StarNotEnoughTip";
		string profilePrefabName = "UIPrefabs/ProfileUIPrefab";
		
		[Inject]
		public MyStatusType myStatusType{ get; set;}
		
		[Inject]
		public IModalityManager modalityManager{ get; set;}
		
		[Inject]
		public GameData gameData{ get; set;}
		public override void Execute()
		{
			// Any other MyStatusType value does nothing.
			switch( myStatusType )
			{
			case MyStatusType.Rank:
				if(gameData.popupIsShow == false)
				{
					gameData.popupIsShow = true;
					// Rank is instantiated directly from Resources instead of through the modality
					// manager. A missing prefab is skipped without an error.
					GameObject rankPrefabs = Resources.Load<GameObject>(rankPrefabName);
					if (rankPrefabs != null)
					{													
						rankPrefabs = GameObject.Instantiate(rankPrefabs) as GameObject;
						
					}
				}
				break;
			case MyStatusType.Video:
				if(gameData.popupIsShow == false)
				{
					gameData.popupIsShow = true;
					modalityManager.Add( new AppModalHandle(viderPrefabName , IModalMaskType.NonMasked) , true);
				}
				break;
			
				case MyStatusType.StarNotEnough:
				modalityManager.Add( new AppModalHandle(starnotEnoughPrefabsName) , true);
				break;

				case MyStatusType.Profile:
				modalityManager.Add( new AppModalHandle(profilePrefabName) , true);
				break;
			}
		}
    }
}
