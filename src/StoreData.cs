/*
 * A scene singleton that holds the product table and decides ownership and scene locks. A product
 * counts as owned if the inventory holds its id, or if billing reports its IAP as bought, in which
 * case the inventory is updated to match. CheckFullversion applies bundle rules: the dance bundle
 * grants its two parts, both parts grant the bundle, and six listed products grant the full
 * version and every product. After each successful purchase, OnPurchasedDone syncs the inventory
 * with billing, applies these rules again and dispatches the price and refresh signals.
 */
using System.Collections.Generic;
using UnityEngine;

using TabTale;
/// <summary>
/// :.StoreData
/// 
/// provide a list of store product
/// 
/// </summary>
///
public class StoreData : GameView
{
	/// <summary>
	/// The first instance to wake becomes the singleton. Later ones destroy their component.
	/// </summary>
	private static StoreData _this;
   
    /// <summary>
    /// Keyed by product enum. Dictionary.Add throws on a repeated key, so each ID can be added only
    /// once.
    /// </summary>
    public Dictionary<GameProductID, StoreConfigData> m_ConfigData = new Dictionary<GameProductID, StoreConfigData>();
   

	/// <summary>
	/// Null until the first Awake has run.
	/// </summary>
	public static StoreData Instance
	{
		get
		{
			return _this;
		}
	}

    [Inject]
    public TabTale.Zenmenia.GameData gameData { get; set; }
	[Inject]
	public IBillingService m_BillingService { get; set; }
	[Inject]
	public PurchasesRestoredSignal purchaseRestoredSingal { get; set; }
	[Inject]
	public IAPPurchaseDoneSignal m_PurchaseDoneSignal { get; set; }
	[Inject]
	public ItemConfigModel m_ItemConfigModel { get; set; }
	[Inject]
	public IAPConfigModel m_IAPConfigModel { get; set; }
	[Inject]
	public InventoryStateModel m_Inventory { get; set; }

	[Inject]
	public StoreUpdatePriceSignal m_UpdateStoreSingal{ get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSingnal{ get; set; }
		// Use this for initialization
    protected void Awake()
	{
        if (_this != null)
        {
            Destroy(this);
        }
        else
        {
            _this = this;
        }

        // Filling the table in Awake lets Start methods elsewhere, such as StoreItemButton's, look
        // up product keys.
        InitInfo();
    }

	protected override void Start()
	{
		base.Start();
	}

	protected override void AddListeners()
	{
		base.AddListeners ();
		m_PurchaseDoneSignal.AddListener (OnPurchasedDone);
	}


	protected override void RemoveListeners()
	{
		base.RemoveListeners ();
		m_PurchaseDoneSignal.RemoveListener (OnPurchasedDone);
	}

    /// <summary>
    /// Registers nine products. Only the full version and no-ads are flagged noAdsIap. Calling this
    /// again on the same instance would throw on the duplicate keys.
    /// </summary>
    protected void InitInfo()
    {
        StoreConfigData cData;

        cData = new StoreConfigData("com.zenmenia.solnotra.fullversion","fullversion" , false);

        cData.noAdsIap = true;
        m_ConfigData.Add(GameProductID.FullVersion, cData);

        cData = new StoreConfigData("com.zenmenia.solnotra.spa", "spa");
        
        m_ConfigData.Add(GameProductID.Spa, cData);

        cData = new StoreConfigData("com.zenmenia.solnotra.doctor", "clinic");
        m_ConfigData.Add(GameProductID.Clinic, cData);

       
        cData = new StoreConfigData("com.zenmenia.solnotra.allitems","all_items");
        m_ConfigData.Add(GameProductID.AllItems, cData);

        cData = new StoreConfigData("com.zenmenia.solnotra.noads","noads");
        cData.noAdsIap = true;
        
        m_ConfigData.Add(GameProductID.NoAds, cData);

        cData = new StoreConfigData("com.zenmenia.solnotra.dancepack", "show");
        m_ConfigData.Add(GameProductID.UltimateDance, cData);


		cData = new StoreConfigData("com.zenmenia.solnotra.photo", "photo",false);
		m_ConfigData.Add (GameProductID.Photo, cData);
        
        cData = new StoreConfigData("com.zenmenia.solnotra.allslots", "dancetime",false);
		m_ConfigData.Add (GameProductID.DanceTime, cData);

        cData = new StoreConfigData("com.zenmenia.solnotra.allmoves", "dancemoves",false);
        m_ConfigData.Add(GameProductID.DanceMoves, cData);
    }

    /// <summary>
    /// Returns the product's id string. An unknown ID logs an error and returns an empty string.
    /// </summary>
    public string GetProductKey(GameProductID ID)
    {
        if(m_ConfigData.ContainsKey(ID))
        {
            return m_ConfigData[ID].id;
        }
        Debug.LogError(string.Format("{0} is exist in StoreData",ID));
        return string.Empty;
    }



    /// <summary>
    /// Checks the inventory first. If billing reports the IAP as bought, quantity 1 is written to
    /// the inventory, so later checks are answered from there. Even a read can therefore change the
    /// inventory.
    /// </summary>
    private bool IsPurchasedProduct( GameProductID ID)
    {
        var enumToString = Instance.GetProductKey(ID);
        var iapId = m_IAPConfigModel.GetIAPId(enumToString);
        if (m_Inventory.HasItem(enumToString))
        {
             return true;
        }
        else if (m_BillingService.IsPurchased(iapId))
        {

            if(!m_Inventory.HasItem(enumToString))
            {
                m_Inventory.SetQuantity(enumToString, 1);//clinic fullversion
            }

            return true;
        }else
        {
            return false;
        }
    }


    // MARK: Is purchased product
    // FullVersion
    // Spa
    // Clinic
    public bool IsPurchased(GameProductID ID)
    {
        // Owning the full version counts as owning every product. Otherwise the bundle rules run
        // before the ID is checked. For example, with DanceMoves and DanceTime bought,
        // IsPurchased(UltimateDance) returns true because CheckFullversion grants the bundle.
        if(IsPurchasedProduct(GameProductID.FullVersion))
        {
            return true;
        }
        CheckFullversion();
        return IsPurchasedProduct(ID);
    }

    /// <summary>
    /// Does nothing once the full version is owned.
    /// </summary>
    public void CheckFullversion()
    {
         if(IsPurchasedProduct(GameProductID.FullVersion)){return;}
        //Danceshow
        if(IsPurchasedProduct(GameProductID.UltimateDance))
        {
            // Owning the dance bundle grants both of its parts.
            var productKey = Instance.GetProductKey(GameProductID.DanceMoves);
            var iapId = m_IAPConfigModel.GetIAPId(productKey);
            if (!m_Inventory.HasItem(productKey))
				m_Inventory.SetQuantity(productKey, 1);

            productKey = Instance.GetProductKey(GameProductID.DanceTime);
            iapId = m_IAPConfigModel.GetIAPId(productKey);
            if (!m_Inventory.HasItem(productKey))
				m_Inventory.SetQuantity(productKey, 1);
        }

        // Requires six products; the two dance parts are not on the list. Because &&
        // short-circuits, checks after the first unowned product do not run. If all six are owned,
        // the full version and every product in the table are set to 1.
        if (IsPurchasedProduct(GameProductID.Spa) && IsPurchasedProduct(GameProductID.UltimateDance) && IsPurchasedProduct(GameProductID.Clinic)
            && IsPurchasedProduct(GameProductID.Photo) 
            && IsPurchasedProduct(GameProductID.AllItems)
            && IsPurchasedProduct(GameProductID.NoAds)
            )
        {
            var productKey = Instance.GetProductKey(GameProductID.FullVersion);
            m_Inventory.SetQuantity(productKey, 1);

            foreach(KeyValuePair<GameProductID, StoreConfigData> temp in Instance.m_ConfigData)
            {
                var dataKey = temp.Value.id;
                m_Inventory.SetQuantity(dataKey, 1);
            }
        }

         // Runs after the full-version test. Suppose Spa, Clinic, Photo, AllItems, NoAds and both
         // dance parts are owned. This call grants UltimateDance, but the full version is granted
         // only on the next call.
         if (IsPurchasedProduct(GameProductID.DanceMoves) && IsPurchasedProduct(GameProductID.DanceTime))
         {
            var productKey = Instance.GetProductKey(GameProductID.UltimateDance);
            m_Inventory.SetQuantity(productKey, 1);

            productKey = Instance.GetProductKey(GameProductID.DanceMoves);
            m_Inventory.SetQuantity(productKey, 1);
            
            productKey = Instance.GetProductKey(GameProductID.DanceTime);
            m_Inventory.SetQuantity(productKey, 1);
         }
    }

    // MARK: Is locked Scene
    public bool IsCurSceneLock
    {
        get
        {
            // Checks the scene that gameData currently reports.
            return IsSceneLocked(gameData.CurSceneID);
        }
    }
    /// <summary>
    /// Only Spa, Clinic and PhotoStudio can be locked, each by its own product. Since IsPurchased
    /// is used, owning the full version unlocks all three. Any other scene returns false.
    /// </summary>
    public bool IsSceneLocked(GameSceneID pSceneID)
    {
        switch (pSceneID)
        {
            case GameSceneID.Spa:
                {
                    if (!IsPurchased(GameProductID.Spa))
                    {
                        return true;
                    }
                }
                break;
            case GameSceneID.Clinic:
                {
                    if (!IsPurchased(GameProductID.Clinic))
                    {
                        return true;
                    }
                }
                break;
            case GameSceneID.PhotoStudio:
                {
                    if (!IsPurchased(GameProductID.Photo))
                    {
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    private void AddBehavior()
    {
        var behaviorObj = new GameObject("BehaviorInfo");
        behaviorObj.transform.parent = this.transform;
        var behvior = behaviorObj.AddComponent<CCBehavior>();
    }

    /// <summary>
    /// Failed results are ignored. If billing reports the full version, every product in the table
    /// is set to 1. If it reports the dance bundle, both dance parts are set. Each product whose
    /// IAP billing reports is also set.
    /// </summary>
    private void OnPurchasedDone(PurchaseIAPResult result)
    {
        if (result.result != PurchaseIAP.Success)
        {
            return;
        }
        var productKey = Instance.GetProductKey(GameProductID.FullVersion);
        bool purchased = false;
        var iapId = m_IAPConfigModel.GetIAPId(productKey);
        if (m_BillingService.IsPurchased(iapId))
        {
            purchased =  true;
        }

        productKey = Instance.GetProductKey(GameProductID.UltimateDance);
        iapId = m_IAPConfigModel.GetIAPId(productKey);
        if (m_BillingService.IsPurchased(iapId))
        {
            productKey = Instance.GetProductKey(GameProductID.DanceMoves);
            m_Inventory.SetQuantity(productKey, 1);

            productKey = Instance.GetProductKey(GameProductID.DanceTime);
            m_Inventory.SetQuantity(productKey, 1);
        }

        foreach(KeyValuePair<GameProductID, StoreConfigData> temp in Instance.m_ConfigData)
        {
            var key = temp.Value.id;
            var id = m_IAPConfigModel.GetIAPId(key);
            if (purchased || m_BillingService.IsPurchased(id))
            {

                m_Inventory.SetQuantity(key, 1);
            }
        }

        // The bundle rules then run, and afterwards the dispatches tell every StoreItemButton to
        // re-run UpdatePrice.
        CheckFullversion();


        m_UpdateStoreSingal.Dispatch();
        refreshRvSingnal.Dispatch();
        
        
    }
}
