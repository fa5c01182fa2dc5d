/*
 * A button bound to one product through the inspector. In Start it resolves that product to item
 * and IAP ids using the store table and the config models, then shows the price. The price-update
 * signal re-runs UpdatePrice, which switches between the localized price and an owned label. A
 * click buys the item if it is not owned and both the network and billing are ready; otherwise it
 * shows the no-connection popup. An owned item only logs a warning. Each click also dispatches the
 * product's label, and a successful purchase runs afterPurchased, which the store popups replace
 * with their own handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// Store item button.
/// 
/// Hold Store item behavior
/// 
/// </summary>

public class StoreItemButton : CCButton
{
    /// <summary>
    /// A no-op by default, so it can be invoked even when no popup has set it.
    /// </summary>
    public System.Action afterPurchased = () => { };
    [SerializeField]
    private Text price;
    [SerializeField]
    private Text Name;
    [SerializeField]
    private GameProductID m_ProductID;


    [Inject]
    public NetworkCheck m_Network { get; set; }
    [Inject]
    public StoreManager m_StoreManager { get; set; }
    [Inject]
    public StoreUpdatePriceSignal m_RequestUpdatePriceSignal { get; set; }
    [Inject]
    public ItemConfigModel m_ItemConfigModel { get; set; }
    [Inject]
    public InventoryStateModel m_Inventory { get; set; }
    [Inject]
    public IBillingService m_BillingService { get; set; }
    [Inject]
    public GameMainController m_MainControl { get; set; }
    [Inject]
    public ProducteItemClickSingle m_ProducteClickSingle { get; set; }
    [Inject]
    public IAPConfigModel m_IAPConfigModel { get; set; }
    [Inject]
    public StoreData m_StoreData { get; set; }

    public GameProductID ProductID
    {
        get { return m_ProductID; }
    }

    /// <summary>
    /// Filled in Start from the product's entry in the item config.
    /// </summary>
    private ItemConfigData m_ItemConfig;
    private string m_IapID;
    private string m_ItemID;

    /// <summary>
    /// Turns on the constant pulse in OnEnable and the custom press scaling in OnButtonPress.
    /// </summary>
    [SerializeField]
    private bool m_AnimationEnable;
    protected override void AddListeners()
    {
        base.AddListeners();
        m_RequestUpdatePriceSignal.AddListener(UpdatePrice);
    }
    /// <summary>
    /// Detaches UpdatePrice so the signal no longer reaches this button.
    /// </summary>
    protected override void OnUnRegister()
    {
        base.RemoveListeners();
        m_RequestUpdatePriceSignal.RemoveListener(UpdatePrice);
    }
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();

        var productKey = StoreData.Instance.GetProductKey(m_ProductID);
        m_ItemConfig = m_ItemConfigModel.GetItem(productKey);
        m_IapID = m_IAPConfigModel.GetIAPId(m_ItemConfig.id);
        m_ItemID = m_ItemConfig.id;
        // Cleared before UpdatePrice runs, so the label stays empty if billing has no price string
        // yet.
        price.text = string.Empty;

        UpdatePrice();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_AnimationEnable)
        {
            PlayPingpong();
        }
    }
    /// <summary>
    /// Cancels any tween on this object first so loops do not stack. It then pulses from 0.92 to
    /// 1.0 and back every 0.7 s.
    /// </summary>
    public void PlayPingpong()
    {
        LeanTween.cancel(gameObject);
        transform.localScale = Vector3.one * 0.92f;
        LeanTween.scale(gameObject, Vector3.one * (1.0f), 0.7f).setLoopPingPong();
    }
    protected override void OnButtonPress(bool press)
    {

        // With animation on, nothing happens if the button is disabled or PressAnimation is off.
        // Pressing sets scale 1.0 and releasing sets 0.8, then onPress fires and tweens stop. On
        // release the pulse restarts from 0.92.
        if (m_AnimationEnable)
        {
            if (!m_Enable)
                return;

            if (!PressAnimation)

                return;

            float scale = press ? 1.0f : 0.8f;
            transform.localScale = UnityEngine.Vector3.one * scale;
            onPress.Invoke(this, press);

            LeanTween.cancel(this.gameObject);

            if (!press)
            {
                PlayPingpong();
            }
        }
        else
        {
            base.OnButtonPress(press);
        }
    }
    protected override void OnButtonClick()
    {
        base.OnButtonClick();

        // Ownership is checked first, so an owned item never starts a purchase.
        if (IsPurchased())
        {
            Debug.LogWarning("Is Already Buy Item");
        }
        else if (m_Network.HasInternetConnection() && m_BillingService.IsInitialised)
        {
            // BuyItem's result reaches OnPurchaseFinished through Done.
            m_StoreManager.BuyItem(m_ItemID, CurrencyType.AutoDetect).Done(OnPurchaseFinished);
        }
        else
        {
            m_Network.ShowNoConnectionPopup();
        }

        // Runs after every branch, so the click is recorded whether or not a purchase starts.
        OnItemClick();

    }

    /// <summary>
    /// Only a success result runs afterPurchased.
    /// </summary>
    private void OnPurchaseFinished(BuyItemResult pResult)
    {
        if(pResult.resultCode != BuyItemResultCode.Success)
        {
            return ;
        }
        afterPurchased();
    }


    private bool NotPurchased(GameProductID ID)
    {
        if(m_StoreData.IsPurchased(ID))
        {
            return false;
        }
        return true;
    }

    private bool IsPurchased()
    {
        return m_StoreData.IsPurchased(m_ProductID);
    }

    /// <summary>
    /// When owned: if there is a Name label, it shows a localized string and the price is hidden;
    /// otherwise the price label shows the unlocked text. For NoAds it also hides a sibling named
    /// kuang and moves Name to x -75. When not owned, the billing price replaces the text only if
    /// it is non-empty.
    /// </summary>
    public void UpdatePrice()
    {
        // if there is inventory storage, is purchased
        if (IsPurchased())
        {
            if (Name != null){
                Name.text = GameLocalization.Get("txt_store_no_ads");
                price.gameObject.SetActive(false);
            }else{
               
               
                price.text = GameLocalization.Get("txt_store_product_unlocked"); 
            }
            if (ProductID == GameProductID.NoAds){
                if(price.transform.parent.Find("kuang") != null){
                   price.transform.parent.Find("kuang").gameObject.SetActive(false);
                }
                Name.transform.localPosition = new Vector3 (-75,Name.transform.localPosition.y,Name.transform.localPosition.z);
            }

            return;
        }
        else if (m_ItemConfig != null)
        {
            var pricestr = m_BillingService.GetLocalizedPriceString(m_IapID);
            if (!string.IsNullOrEmpty(pricestr))
            {
                price.text = pricestr;
            }
            if (Name != null)
            {
                Name.text = GameLocalization.Get("txt_store_remove_ads");
            }
        }
    }

    /// <summary>
    /// Maps each product to a fixed label, for example Spa to "Bath". IDs that are not mapped
    /// dispatch nothing.
    /// </summary>
    private void OnItemClick()
    {
        string name = string.Empty;
        switch (m_ProductID)
        {
            case GameProductID.AllItems:
                name = "AllItems";
                break;
            case GameProductID.Clinic:
                name = "Doctor";
                break;
            case GameProductID.FullVersion:
                name = "Full_VerSion";
                break;
            case GameProductID.NoAds:
                name = "NoAds";
                break;
            case GameProductID.UltimateDance:
                name = "Dance";
                break;
            case GameProductID.Photo:
                name = "Photo";
                break;
            case GameProductID.Spa:
                name = "Bath";
                break;
            case GameProductID.DanceTime:
                name = "DanceTime";
                break;
            case GameProductID.DanceMoves:
                name = "DanceMoves";
                break;
        }

        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        m_ProducteClickSingle.Dispatch(name);
    }
}
