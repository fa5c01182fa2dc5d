/*
 * Sets up the rank store popup. It shows cup and league art for the current rank limit and places
 * the cup just to the right of the league image. It pulses the full-version item and reacts to
 * purchases by logging an analytics event. When the full version is owned, it also fires the
 * inspector-assigned unityEvents. Product clicks arriving on producteClickSingle are logged while
 * the view is registered.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class RankStoreManager : GameView
{
	public Sprite[] cupSprites;
	public Sprite[] leagueSprites;


	public Image cupImage;
	public Image leagueImage;
	/// <summary>
	/// Static and shared, so any code that sets it changes the store type reported by
	/// SendPurchasedFlurry.
	/// </summary>
	public static mStoreType MiniStoreType = mStoreType.RankStore;

	[Inject]
	public GameMainController mainController{ get; set; }

	[Inject]
	public ProducteItemClickSingle producteClickSingle { get; set; }

	[Inject]
	public GameData gameData{ get; set; }
	public UnityEngine.Events.UnityEvent unityEvents;
	protected override void OnRegister ()
	{
		base.OnRegister ();

		producteClickSingle.AddListener (OnProductClick);

		// The rank limit is shifted to a zero-based index and clamped to 0..4, e.g. 1 gives 0 and
		// 7 gives 4. Both sprite arrays therefore need at least five entries.
		int index = Mathf.Clamp(gameData.rankStoreLimitIndex-1,0, 4);
		cupImage.sprite = cupSprites [index];
		leagueImage.sprite = leagueSprites [index];

		cupImage.SetNativeSize ();
		leagueImage.SetNativeSize ();
		float leagueImageX = leagueImage.transform.localPosition.x;
		// Places the cup centre half the league width plus half the cup width past the league,
		// minus 20. For example, league x 0, width 200, scale 1 and cup width 100 give 0+100+50-20
		// = 130.
		leagueImageX = leagueImageX + ((leagueImage.mainTexture.width * leagueImage.transform.localScale.x) / 2) + (cupImage.mainTexture.width / 2) - 20;
		CCPosition.SetLocal_X (cupImage.transform, leagueImageX);
	}

	protected override void OnUnRegister ()
	{
		producteClickSingle.RemoveListener (OnProductClick);

		base.OnUnRegister ();
	}

	// Use this for initialization
	private void Start ()
	{
		StoreItemButton[] storeItems = GetComponentsInChildren<StoreItemButton> ();
		foreach(var item in storeItems)
		{
			// Every child store button reports back through AfterPurchased after a purchase.
			item.afterPurchased = AfterPurchased;
			if(item.ProductID == GameProductID.FullVersion)
			{
				// The full-version button starts at 0.9 scale and ping-pongs to 1 over 0.7 s
				// indefinitely.
				item.transform.localScale = Vector3.one*0.9f;
				LeanTween.scale (item.gameObject, Vector3.one, 0.7f).setLoopPingPong();
			}
		}
	}

	private void AfterPurchased ()
	{
		//send flurry
		SendPurchasedFlurry ();
		
		// unityEvents is invoked only once the full version is reported as purchased, not for
		// other products.
		if (StoreData.Instance.IsPurchased (GameProductID.FullVersion) && unityEvents != null) {
			unityEvents.Invoke ();
		}
	}


	private void SendPurchasedFlurry ()
	{
		GameSceneID sceneID = gameData.CurSceneID;
		//send purchase event
		CCFlurry.OnPurchase (sceneID,MiniStoreType);
	}

	private void OnProductClick (string pItem)
	{
		// Null or empty product ids are not logged.
		if (string.IsNullOrEmpty (pItem)) {
			return;
		}

		GamePluginManager.Instance.SendStoreClickFlurry ("RankStore", pItem);
	}
}
