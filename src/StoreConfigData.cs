/*
 * Holds one product's id, name and no-ads flag. It serializes them as JSON for two config records:
 * an IAP entry and an item entry that share the same id.
 */
using TabTale;
using LitJson;
///  Build-in StoreData
public class StoreConfigData
{
    public GameProductID productID;          // key of StoreItem
    public string id;               // id of StoreItem 
    public string name;             // name of StoreItem 

    /// <summary>
    /// Set by the constructor, false unless passed.
    /// </summary>
    public bool noAdsIap;          // is noAds 

    public string keyName;

    public StoreConfigData(string _id, string _name, bool _IsNOAds = false)
    {
        id =  _id;
        name = _name; 
        noAdsIap = _IsNOAds;
     }

    /// <summary>
    /// The same id fills both id and iapId. Description and store are empty, and the product is
    /// marked non-consumable.
    /// </summary>
    public string GetDBIAPData()
    {
        IAPConfigData data = new IAPConfigData();
        data.id = id;
        data.iapId = id;
        data.name = name;
        data.description = string.Empty;
        data.store = string.Empty;
        data.consumable = false;
        data.noAdsIap = noAdsIap;

        return JsonMapper.ToJson(data);
    }

    /// <summary>
    /// Links the item to its IAP record by giving iapConfigId the same id, under category
    /// "Store_Product".
    /// </summary>
    public string GetDBItemData()
    {
        ItemConfigData data = new ItemConfigData();
        data.id = id;
        data.name = name;
        data.iapConfigId = id;
        data.category = "Store_Product";

        return JsonMapper.ToJson(data);
    }

}
