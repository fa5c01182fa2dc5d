/*
 * Runs the popup shown when a scene is locked. The back button stays hidden until the popup is
 * shown. Its buttons either switch to the mini store popup or return to the map. While the popup
 * is shown, the mini store opens automatically after one second, but only the first time since the
 * static counter was last cleared. In the Show scene, Start also requests a price update and
 * closes the popup one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class SceneLockManager : CCPopupView
{
	/// <summary>
	/// Static counter shared by all instances. Any nonzero value suppresses the automatic mini
	/// store switch until ClearShowTime resets it.
	/// </summary>
	private static int ShowTime = 0;

	[SerializeField]
	private CCButton m_BackButton;
	[SerializeField]
	private GameObject m_TimeCountDown;

	[Inject]
	public StoreUpdatePriceSignal m_RequestUpdatePriceSignal{ get; set; }

	protected override void Awake ()
	{
		base.Awake();

		m_BackButton.onClick = OnButtonClick;
		m_BackButton.gameObject.SetActive (false);
	}

	protected override void Start ()
	{
		base.Start();

		StartCoroutine(InitCountDown());
	}

	protected override void OnButtonClick (CCButton button)
	{
		base.OnButtonClick(button);

		switch (button.ButtonID)
		{
		case GameButtonID.Store_Ministore:
			_view.Close();
			// Closes this popup before opening the mini store and marks the store type as
			// MiniStore.
			m_MainCtrl.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
			MiniStoreManager.MiniStoreType = mStoreType.MiniStore;
			break;
		case GameButtonID.Scene_Back:
			GameMainController.EnterScene (GameSceneID.Map);
			break;
		default:
			break;
		}
	}

	public override bool OnBackButtonPress ()
	{
		// Returning true reports the back press as handled after leaving for the map.
		GameMainController.EnterScene(GameSceneID.Map);

		return true;
	}

	public override void OnDelayClose ()
	{
		base.OnDelayClose ();
	}

	protected override void OnShow ()
	{
		base.OnShow ();
		m_BackButton.gameObject.SetActive (true);

		StartCoroutine (ShowMiniStore ());
	}

	private IEnumerator InitCountDown()
	{
		if (m_TimeCountDown == null)
			yield break;

		// Outside the Show scene the countdown object is hidden and nothing else happens.
		if (m_MainCtrl.gameData.CurSceneID != GameSceneID.Show)
		{
			m_TimeCountDown.SetActive(false);
			yield break;
		}

		Text mCountDownText = m_TimeCountDown.GetComponentInChildren<Text>();
		if (mCountDownText == null)
		{
			m_TimeCountDown.SetActive(false);
			yield break;
		}

		// The price update request is sent, and the popup closes after the end of the current
		// frame.
		m_RequestUpdatePriceSignal.Dispatch ();
		yield return new WaitForEndOfFrame ();

		ClosePopup ();
	}

	private IEnumerator ShowMiniStore()
	{
		if (ShowTime != 0) {
			yield break;
		}

		// The counter is raised before the one-second wait, so a second OnShow during the wait
		// also skips the switch.
		ShowTime ++;

		if (ShowTime > 100) {
			ShowTime = 100;
		}
		yield return new WaitForSeconds (1f);

		// If the popup was closed during the wait, the mini store is not opened.
		if (m_status == PopupStatus.Close) {
			yield break;
		}

		_view.Close();
		m_MainCtrl.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
		MiniStoreManager.MiniStoreType = mStoreType.MiniStore;
	}

	public static void ClearShowTime()
	{
		ShowTime = 0;
	}
}
