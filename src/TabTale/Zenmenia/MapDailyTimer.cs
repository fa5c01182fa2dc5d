/*
 * Shows the daily countdown as HH:MM:SS on a TextMesh and hides the given objects when it ends. It
 * re-reads the remaining time from the main controller once per second. It runs only while the
 * Show scene stays locked in the store data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class MapDailyTimer : GameView
	{
		public TextMesh				text;
		public Transform[]			trans;

		[Inject]
		public GameMainController  			mainCtrl { get; set; }

		protected override void Start ()
		{
			base.Start ();
			// The coroutine runs on the main controller, so it belongs to that object rather than
			// to this view.
			mainCtrl.StartCoroutine (UpdateRemainingTimeLabel ());
		}

		private IEnumerator UpdateRemainingTimeLabel()
		{
			TimeSpan	remainingTime = mainCtrl.dailyRemaining;
			Debug.LogWarning ("remainingTime : " + remainingTime.TotalSeconds);
			while (remainingTime.TotalSeconds > 0  && StoreData.Instance.IsSceneLocked(GameSceneID.Show))
			{
				// If the label is gone the coroutine stops without hiding the objects in trans.
				if (text == null)
					yield break;

				//update timer
				string	timeText = string.Format("{0:D2}:{1:D2}:{2:D2}",
				                                     remainingTime.Hours,
				                                     remainingTime.Minutes,
				                                     remainingTime.Seconds);
				// Only the hours component is shown, so 1 h 5 min 3 s displays as 01:05:03, and
				// whole days are not displayed.
				text.text = timeText;
				
				yield return new WaitForSeconds(1.0f);

				remainingTime = mainCtrl.dailyRemaining;
			}

			// Reached once the time runs out or the scene is no longer locked; every listed object
			// is then deactivated.
			for (int i = 0; i < trans.Length; i++)
			{
				trans[i].gameObject.SetActive(false);
			}
		}
	}
}
