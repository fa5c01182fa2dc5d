/*
 * Shows the map's star progress bar and count at start. The star goal depends on
 * recordStateModel.showTimes, and the stored star count is capped at that goal. A flying star is
 * spawned when the scene has stars and the show was not yet entered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace TabTale.Zenmenia
{
	public class GameMapStarView : GameView
	{
		public Image starProcessImage;

		public Text starText;

		public GameObject mapStar;
		public Transform createPos;
		public Transform targetPos;

		private GameObject star;
		private string starStr;

		#region strange Register
		[Inject]
		public GameRecordStateModel recordStateModel{ get; set; }

		[Inject]
		public GameData gameData{ get; set; }

		#endregion

		void Start() {
			ComputeStar ();
		}

		void Update() {
		
		}

		private void ComputeStar(){
			int times = recordStateModel.showTimes;
			switch(times){
			case 1:
				recordStateModel.maxStar = 1;
				break;
			case 2:
				recordStateModel.maxStar = 3;
				break;
			case 3:
				recordStateModel.maxStar = 7;
				break;
			default:
				recordStateModel.maxStar = 10;
				break;
			}
			if (!gameData.isEnteredShow && gameData.sceneStarCount > 0) {
				star = GameObject.Instantiate (mapStar);
				star.transform.SetParent (createPos);
			}
			if (recordStateModel.currentStar >= recordStateModel.maxStar) {
				recordStateModel.currentStar = recordStateModel.maxStar;
			}
			// Goals are 1, 3, 7 or 10, so the division never hits zero. For example, 5 stars
			// against a goal of 7 fill 5/7 ≈ 0.71 of the bar and read "5 / 7".
			starProcessImage.fillAmount = recordStateModel.currentStar * 1f / recordStateModel.maxStar;
			starStr = recordStateModel.currentStar + " / " + recordStateModel.maxStar;
			starText.text = starStr;
		}
	}
}
