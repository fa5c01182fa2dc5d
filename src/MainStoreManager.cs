/*
 * Runs the full store popup. On start it shows a dimming backdrop when no mask is active, hides
 * the restore button and the test-only buttons, sets each item button's purchase callback to a
 * purchase report, and makes the full-version item pulse. Clicks and back presses are forwarded as
 * store-click analytics events through OnProductClick. The God and Reset buttons either grant
 * every configured product or wipe saved data. In the main scene and on the cover page, Show and
 * Hide grow the popup out of the bottom-left anchor recorded in Start and shrink it back there.
 * Multi-touch is off while listeners are attached.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
/// <summary>
/// :.Main Store
/// </summary>
public class MainStoreManager : CCPopupView
{
    
    /// <summary>
    /// Dispatched after GodPurchase; each StoreItemButton listens to it and re-runs UpdatePrice.
    /// </summary>
    [Inject]
    public StoreUpdatePriceSignal m_RequestUpdatePriceSignal { get; set; }
    [Inject]
    public InventoryStateModel m_Inventory { get; set; }
    /// <summary>
    /// Item buttons dispatch a product label on this signal, and OnProductClick forwards it to
    /// analytics.
    /// </summary>
    [Inject]
    public ProducteItemClickSingle m_ProducteClickSingle { get; set; }
    
    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSingal { get; set; }

    [SerializeField]
    GameObject m_RestoreBtn;
    [SerializeField]
    GameObject m_RemoveAdsBtn;

    [SerializeField]
    GameObject m_PosLeftBottom;
    [SerializeField]
    GameObject m_PosCenterBottom;

    /// <summary>
    /// World position of the bottom-left anchor, captured in Start. Show starts from it and Hide
    /// returns to it.
    /// </summary>
    Vector3 StartPos = Vector3.zero;

    /// <summary>
    /// Backdrop that is moved under the popup's parent when that parent's Mask child is inactive.
    /// It is destroyed in RemoveListeners, so it does not outlive the popup after leaving its
    /// hierarchy.
    /// </summary>
    public GameObject grayBg;

    bool needCheckSceneLock = false;
    /// <summary>
    /// Holds the Input.multiTouchEnabled value seen in AddListeners so that RemoveListeners can put
    /// it back.
    /// </summary>
    bool multiTouchEnable = false;

    /// <summary>
    /// Hidden in Start unless the game is in test mode.
    /// </summary>
    public GameObject unlockShowButton;

    protected override void AddListeners()
    {
        m_ProducteClickSingle.AddListener(OnProductClick);
        // The current value must be saved before it is overwritten on the next line, or the
        // restore in RemoveListeners would always turn multi-touch off.
        multiTouchEnable = Input.multiTouchEnabled;
        Input.multiTouchEnabled = false;
        base.AddListeners();
    }
    protected override void RemoveListeners()
    {
        Input.multiTouchEnabled = multiTouchEnable;
        m_ProducteClickSingle.RemoveListener(OnProductClick);
        Destroy(grayBg.gameObject);
        base.RemoveListeners();
    }
    protected override void Start()
    {
        // The backdrop stays at zero scale unless no other mask is dimming the screen. In that
        // case it is set as first sibling so it draws behind the popup.
        grayBg.transform.localScale = UnityEngine.Vector3.zero;
        var next = base.transform.parent.FindChild("Mask").gameObject;
        if (!next.activeSelf)
        {
            grayBg.transform.SetParent(base.transform.parent);
            grayBg.transform.SetAsFirstSibling();
            grayBg.transform.localScale = UnityEngine.Vector3.one;
        }


        // The popup is scaled to one before the anchor is read. At zero scale a child's world
        // position would collapse onto the popup's own position. It is zeroed again afterwards so
        // it stays invisible until Show animates it.
        transform.localScale = UnityEngine.Vector3.one;
        StartPos = m_PosLeftBottom.transform.position;
        transform.localScale = UnityEngine.Vector3.zero;

        base.Start();

        if (m_RestoreBtn != null)
        {
            m_RestoreBtn.gameObject.SetActive(false);
        }
        if (m_RemoveAdsBtn != null)
        {
            m_RemoveAdsBtn.transform.localPosition = new Vector3(0, -330, 0);
        }

       
        popupkey = "store";

        // Every item button in this popup reports a purchase through AfterPurchased. Only the
        // full-version button pulses, from 0.95 to 1.0 and back every 0.7 s.
        var  test = GetComponentsInChildren<StoreItemButton>();

        for(int i = 0;i < test.Length; ++i)
        {
            test[i].afterPurchased = this.AfterPurchased;

            if(test[i].ProductID == GameProductID.FullVersion)
            {
                test[i].transform.localScale = Vector3.one * 0.95f;
                LeanTween.scale(test[i].gameObject, Vector3.one * (1.0f), 0.7f).setLoopPingPong();

            }
        }
        // Outside test mode the unlock button and the God and Reset buttons are hidden. In test
        // mode all three stay usable.
        if(!TabTale.Zenmenia.GameData.TestMode)
        {
            unlockShowButton.gameObject.SetActive(false);

            var tempAryBtns = transform.GetComponentsInChildren<CCButton>();

            foreach(var temp in tempAryBtns)
            {
                if(temp.ButtonID == GameButtonID.Store_God || temp.ButtonID == GameButtonID.Store_Reset)
                {
                    temp.gameObject.SetActive(false);
                }
            }
        }
        
    }
    // MARK: Button Event

    public override bool OnBackButtonPress()
    {
        // If the base handles the back press, it returns true. Otherwise a "Close" click is
        // recorded and false is returned.
        if (base.OnBackButtonPress())
            return true;

        OnProductClick("Close");
        return false;
    }

    protected override void OnButtonClick(CCButton button)
    {
        base.OnButtonClick(button);

        switch (button.ButtonID)
        {
            case GameButtonID.Popup_Close:
                ClosePopup();

                OnProductClick("Close");

                break;

            // Uses the restore view component if the button has one. The "Restore" click is
            // recorded either way.
            case GameButtonID.Store_Restore:
                {
                    var restoreBtn = button.GetComponent<TabTale.RestoreButtonView>();
                    if (restoreBtn != null)
                    {
                        restoreBtn.OnClick();
                    }
                    OnProductClick("Restore");
                }
                break;

            case GameButtonID.Store_God:
                GodPurchase();
                break;

            case GameButtonID.Store_Reset:
                StoreReset();
                break;

            default:
                 break;
            
        }
    }
    private void AfterPurchased()
    {
        SendPurchasedFlurry();
    }

    /// <summary>
    /// Sets quantity 1 for every product id in the store table. It then dispatches the price
    /// signal, so item buttons show their owned state, and the button refresh signal.
    /// </summary>
    private void GodPurchase()
    {
        foreach (var item in StoreData.Instance.m_ConfigData)
        {
            m_Inventory.SetQuantity(item.Value.id, 1);
        }

        m_RequestUpdatePriceSignal.Dispatch();
        refreshRvSingal.Dispatch();
    }
    /// <summary>
    /// Clears all PlayerPrefs and the asset cache, and deletes game.db under the persistent data
    /// path if it exists. State already loaded in memory is untouched, hence the 2-second message
    /// asking for a restart.
    /// </summary>
    private void StoreReset()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Caching.CleanCache();

        string filePath = Application.persistentDataPath + "/DB/game.db";

       

        if(System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        CCLog.ShowPopMsg("please restart the game, make sure the reset availably", 2f);
    }
    /// <summary>
    /// After the base close, if the current scene is still locked, the scene-lock popup opens.
    /// Closing the store without buying the scene therefore leaves the lock in place.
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
        CCFlurry.OnPurchase(sceneID, mStoreType.MainStore);
    }

    private void OnProductClick(string pItem)
    {
        if (string.IsNullOrEmpty(pItem))
        {
            return;
        }

        TabTale.Zenmenia.GamePluginManager.Instance.SendStoreClickFlurry("MainStore", pItem);
    }

    /// <summary>
    /// In the main scene or on the cover page it remembers the target position, jumps to StartPos
    /// at zero scale, then scales to one and moves back over 0.5 s with an overshooting ease. It
    /// returns that 0.5 as the duration. Other scenes use the base animation.
    /// </summary>
    protected override float Show()
    {
        if (TabTale.Zenmenia.GameData.Instance.CurSceneID == GameSceneID.MainScene || TabTale.Zenmenia.GameData.Instance.CurSceneID == GameSceneID.CoverPage)
        {
            Vector3 tempVec = this.transform.position;
            this.transform.position = StartPos;
            this.transform.localScale = Vector3.zero;
            this.gameObject.SetActive(true);
            LeanTween.scale(this.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            LeanTween.move(this.gameObject, tempVec ,0.5f).setEase(LeanTweenType.easeOutBack) ;
            return 0.5f;
        }
        return base.Show ();
    }
    /// <summary>
    /// Mirrors Show: it scales to zero and moves to StartPos over 0.5 s, and returns 0.5.
    /// </summary>
    protected override float Hide()
    {
        if (TabTale.Zenmenia.GameData.Instance.CurSceneID == GameSceneID.MainScene || TabTale.Zenmenia.GameData.Instance.CurSceneID == GameSceneID.CoverPage)
        {
            LeanTween.scale(this.gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
            LeanTween.move(this.gameObject, StartPos, 0.5f).setEase(LeanTweenType.easeInBack);
            return 0.5f;
        }
        return base.Hide ();
    }
    
}
