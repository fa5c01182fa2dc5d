/*
 * Shows the rate-us popup when the service is not set to never show and the record model allows
 * rating. Buttons are disabled before the popup opens. Otherwise the close signal is dispatched
 * immediately.
 */
using UnityEngine;
using strange.extensions.command.impl;
namespace TabTale.Zenmenia
{
	public class GameShowRateUsCommand : Command
	{
		private string mTargetPrefabName = "UIPrefabs/RateUsPrefab";
		
		[Inject]
		public IModalityManager modalityManager{ get; set;}
		
		[Inject]
		public IRateUsService rateUsService{ get; set;}
		
		[Inject]
		public RateUsCloseSignal rateUsClosesignal{ get; set;}
		
		[Inject]
		public GameRecordStateModel recordStateModel{ get; set;}
		
		[Inject]
		public GameData gameData{ get; set;}

		[Inject]
		public SetButtonStateSignal SetButtonStateSignal{ get; set;}
		
		public override void Execute()
		{
			
			// The bound IRateUsService must be a RateUsService, because NeverShow is read from
			// that concrete type.
			RateUsService temp = rateUsService as RateUsService;
			if (temp.NeverShow == false && recordStateModel.getCanRateus())
			{
				this.SetButtonStateSignal.Dispatch(false);
				modalityManager.Add( new AppModalHandle(mTargetPrefabName , IModalMaskType.NonMasked) , true);
			} else {
				rateUsClosesignal.Dispatch();
			}
		}
    }
}
