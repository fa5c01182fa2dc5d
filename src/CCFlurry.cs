using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// The in-house analytics calls of the stores and rewarded videos, sent through the plugin
/// manager.
/// </summary>
public static class CCFlurry
{
    /// <summary>
    /// A purchase made in a store; the plugin manager counts it and names it after the current
    /// scene, which is the scene every caller passes.
    /// </summary>
    public static void OnPurchase(GameSceneID pSceneID, mStoreType pStoreType)
    {
        GamePluginManager.Instance.PurchaseRecord(pStoreType);
    }

    /// <summary>
    /// A tap on an item's rewarded-video offer, as "Scene_item".
    /// </summary>
    public static void RewardedVideosClicked(GameSceneID pSceneID, string pItem)
    {
        GamePluginManager pPlugin = GamePluginManager.Instance;
        pPlugin.LogEvent("Video_Clicked", "Clicks", pPlugin.GetFlurryStringBySceneId(pSceneID) + "_" + pItem);
    }

    /// <summary>
    /// An item shows a rewarded-video offer, as "Scene_item".
    /// </summary>
    public static void RewardedVideosImpression(GameSceneID pSceneID, string pItem)
    {
        GamePluginManager pPlugin = GamePluginManager.Instance;
        pPlugin.LogEvent("Video_Available_Impression", "Impression", pPlugin.GetFlurryStringBySceneId(pSceneID) + "_" + pItem);
    }
}
