/*
 * Runs a small store popup that shows one offer, chosen from the current scene, and a button that
 * closes it and opens the full store prefab. Setup follows the main store: a dimming backdrop when
 * no mask is active, multi-touch off while open, a purchase callback on each item button, and
 * click events labelled "MiniStore". A successful purchase here also closes the popup. When the
 * user leaves for the full store, multi-touch is not restored.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
/// <summary>
/// :_:.MiniStoreManager
/// </summary>
public class MiniStoreManager : CCPopupView
{  
	
    [Inject]
    public TabTale.Zenmenia.GameMainController m_MainControl { get; set; }
	[Inject]
	public ProducteItemClickSingle m_ProducteClickSingle { get; set; }
    [Inject]
    public TabTale.Zenmenia.GameData gameData { get; set; }

    [SerializeField]
    GameObject m_ItemSpa;
    [SerializeField]
    GameObject m_ItemClinic;
    [SerializeField]
    GameObject m_ItemShow;
    [SerializeField]
	GameObject m_ItemSalon;
	[SerializeField]
	GameObject m_ItemAllitems;
	[SerializeField]
	GameObject m_ItemDanceMoves;
	[SerializeField]
	GameObject m_ItemDanceTimes;

	/// <summary>
	/// Static, so it is shared by every instance. OnProductClick sends events only while it equals
	/// MiniStore, and the purchase report carries it as the store type.
	/// </summary>
	public static mStoreType MiniStoreType = mStoreType.MiniStore;

	bool needCheckSceneLock = false;
    /// <summary>
    /// Set just before switching to the full store. RemoveListeners then skips restoring
    /// multi-touch and leaves it as this popup set it.
    /// </summary>
    bool isGoStore = false;

    public GameObject grayBg;

    bool multiTouchEnable = false;

	protected override void AddListeners()
	{
		m_ProducteClickSingle.AddListener (OnProductClick);
        // The old value is saved before being overwritten so that RemoveListeners can restore it.
        multiTouchEnable = Input.multiTouchEnabled;
        Input.multiTouchEnabled = false;
        base.AddListeners();
    }
	protected override void RemoveListeners()
	{
        if (!isGoStore)
        {
            Input.multiTouchEnabled = multiTouchEnable;
        }
		m_ProducteClickSingle.RemoveListener (OnProductClick);
        Destroy(grayBg.gameObject);
        base.RemoveListeners();
    }
    protected override void Start()
    {
        base.Start();

        // The backdrop appears at full scale only when the parent's Mask child is inactive. It is
        // placed first among siblings so it draws behind.
        grayBg.transform.localScale = UnityEngine.Vector3.zero;
        var next = base.transform.parent.FindChild("Mask").gameObject;
        if (!next.activeSelf)
        {
            grayBg.transform.SetParent(base.transform.parent);
            grayBg.transform.SetAsFirstSibling();
            grayBg.transform.localScale = UnityEngine.Vector3.one;
        }

        popupkey = "store";

        // Every item button here calls AfterPurchased on success. The full-version button pulses
        // between 0.7 and 1.0.
        var test = GetComponentsInChildren<StoreItemButton>();

        for (int i = 0; i < test.Length; ++i)
        {
            test[i].afterPurchased = this.AfterPurchased;

            if (test[i].ProductID == GameProductID.FullVersion)
            {
                // Starts the full-version item button at 0.7 so it pulses up to full size.
                test[i].gameObject.transform.localScale = Vector3.one*0.7f;
                LeanTween.scale(test[i].gameObject, Vector3.one * (1.0f), 0.7f).setLoopPingPong();

            }
        }

        InitButton();
	}

    /// <summary>
    /// Hides all seven offers, then shows at most one based on the current scene. For Show and
    /// Dance the choice comes from gameData.LimitShowSceneProductId. For example, in Dance with
    /// DanceTime only m_ItemDanceTimes is shown. Unlisted scenes, or any other product ID, leave
    /// every offer hidden.
    /// </summary>
    private void InitButton()
    {
        m_ItemSpa.SetActive(false);
        m_ItemClinic.SetActive (false);
        m_ItemShow.SetActive(false);
        m_ItemSalon.SetActive(false);
        m_ItemAllitems.SetActive(false);
        m_ItemDanceTimes.SetActive(false);
        m_ItemDanceMoves.SetActive(false);

        GameSceneID sceneID = TabTale.Zenmenia.GameData.Instance.CurSceneID;
        switch(sceneID)
		{
		case GameSceneID.Spa:
			m_ItemSpa.SetActive(true);
			break;
        case GameSceneID.Clinic:
			m_ItemClinic.SetActive(true);
			break;
        case GameSceneID.Show:
        case GameSceneID.Dance:
		{
				switch(gameData.LimitShowSceneProductId)
				{
					case(GameProductID.UltimateDance):
					{
						m_ItemShow.SetActive(true);
					}
					break;
					case(GameProductID.AllItems):
					{
						m_ItemAllitems.SetActive(true);
					}
					break;
					case(GameProductID.DanceMoves):
					{
						m_ItemDanceMoves.SetActive(true);
					}
					break;
					case(GameProductID.DanceTime):
					{
						m_ItemDanceTimes.SetActive(true);
					}
					break;
					default:
					{
						
					}
						break;
				}
		}
			break;
		case GameSceneID.PhotoStudio:
			m_ItemSalon.SetActive(true);
			break;
		//other
        case GameSceneID.Dress:
        case GameSceneID.MakeUp:
        case GameSceneID.Home:
        case GameSceneID.HairSalon:
        case GameSceneID.Restaurant:
        case GameSceneID.TrainingRoom:
        case GameSceneID.MainScene:
        case GameSceneID.SelectCrew:
			m_ItemAllitems.SetActive(true);
			break;
        }
    }

    /// <summary>
    /// If the base handles the back press, it returns true. Otherwise a "Close" click is recorded
    /// and false is returned.
    /// </summary>
    public override bool OnBackButtonPress()
    {
        if (base.OnBackButtonPress())
            return true;

        OnProductClick("Close");

        return false;
    }

    /// <summary>
    /// Only the close and go-store buttons are handled. Every other ID is ignored.
    /// </summary>
    protected override void OnButtonClick(CCButton button)
    {
        switch (button.ButtonID)
        {
            case GameButtonID.Popup_Close:
                ClosePopup();
                OnProductClick("Close");
                break;

            case GameButtonID.Store_Gostore:
                {
                    // Must be set before closing, so that RemoveListeners sees it when it runs and
                    // leaves multi-touch off.
                    isGoStore = true;
                    _view.Close();
                  
                    m_MainControl.ShowPopup("UIPrefabs/NormalStorePrefab", IModalMaskType.Masked);
                    OnProductClick("Main_Store");
                    break;
                }
            
            default:
                 break;
            
        }
    }

    /// <summary>
    /// Unlike the main store, a successful purchase also closes this popup.
    /// </summary>
    private void AfterPurchased()
    {
        SendPurchasedFlurry();
        ClosePopup();
    }

    /// <summary>
    /// After the base close, the scene-lock popup opens if the current scene is still locked.
    /// </summary>
    public override void OnDelayClose()
    {
        base.OnDelayClose();
        if (storeData.IsSceneLocked(TabTale.Zenmenia.GameData.Instance.CurSceneID))
        {
            // if scene is lock, show lock msgBox
            m_MainCtrl.ShowPopup("UIPrefabs/SceneLockMaskPerfab", IModalMaskType.Masked);
        }

    }

    private void SendPurchasedFlurry()
    {
        var sceneID = m_MainCtrl.gameData.CurSceneID;
        CCFlurry.OnPurchase(sceneID, MiniStoreType);
    }

    /// <summary>
    /// Empty labels are dropped, and so is every store type other than MiniStore, because the name
    /// stays empty.
    /// </summary>
    private void OnProductClick(string pItem)
    {
        if(string.IsNullOrEmpty(pItem))
        {
            return;
        }

        string name = string.Empty;

        if(MiniStoreType == mStoreType.MiniStore)
        {
            name = "MiniStore";
        }

        if(string.IsNullOrEmpty(name))
        {
            return;
        }

        TabTale.Zenmenia.GamePluginManager.Instance.SendStoreClickFlurry(name, pItem);
    }
}
