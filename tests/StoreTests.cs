/*
 * Drives the store and lock flows inside a GameRun by tapping and waiting on scene objects, then
 * checks the run's log, the modal state, StoreData and the inventory. A purchase stays unpaid
 * unless the test itself calls Billing.CompleteTestPurchase while a store is waiting on it. A
 * rewarded ad fails unless CompleteNextTestAd was called before the request. The tests cover the
 * main, mini and rank stores, the scene lock mask and how often it reopens the mini store, and a
 * hat lock built by hand whose tap opens the mini store or plays an ad. Each test ends with
 * run.AssertClean.
 */
using System.Linq;
using System.Reflection;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The lock mask's popup, the store item buttons, the main, mini and
    /// rank stores, the rewarded-video lock, and the purchase and ad checks they rest on.</summary>
    public class StoreTests
    {
        /// <summary>
        /// The interface is cast to BillingService to reach CompleteTestPurchase; the cast throws
        /// InvalidCastException if Host holds another implementation.
        /// </summary>
        static BillingService Billing { get { return (BillingService)Host.Get<IBillingService>(); } }

        /// <summary>
        /// The key that StoreData gives a product. It is used both to complete a test purchase and
        /// to look the product up in InventoryStateModel.
        /// </summary>
        static string Key(GameProductID id) { return Host.Get<StoreData>().GetProductKey(id); }

        /// <summary>
        /// Before a purchase the main store's price label reads as an empty string; after it, the
        /// label reads "Unlocked".
        /// </summary>
        static string Price(string item) { return Host.Find(item + "/price").GetComponent<Text>().text; }

        /// <summary>
        /// Button names in the order GetComponentsInChildren returns them, so offers are compared
        /// as an ordered list, FullVersion first.
        /// </summary>
        static string[] Offers() { return Host.Find("MiniStore").GetComponentsInChildren<StoreItemButton>().Select(b => b.name).ToArray(); }

        /// <summary>
        /// Splitting on the text gives one more piece than there are matches. For example, "a X b
        /// X" splits into "a ", " b " and "", so the count is 3 - 1 = 2.
        /// </summary>
        static int Count(string log, string text) { return log.Split(text).Length - 1; }

        /// <summary>
        /// This line is logged each time the mini store popup opens. Counting it shows how often
        /// the lock mask opened the store.
        /// </summary>
        const string MiniStoreOpens = "Modality: open UIPrefabs/MiniStorePrefab";

        /// <summary>Goes to the scene as a load button does, through the transition.</summary>
        static void Enter(GameSceneID scene)
        {
            // The seven-second wait lets the load transition finish before the test looks at the
            // new scene.
            Host.Get<GameLoadLevelSignal>().Dispatch(scene);
            Host.Wait(7f);
        }

        static void OpenMainStore()
        {
            Host.Tap("AgeGateOK"); // the first start's age gate
            // Loading GameSceneID.Store puts the main store on screen; the tests then find its
            // items under "MainStore".
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Store);
            Host.Wait(1f);
        }

        /// <summary>A training-hat lock as the training room holds it: locked unless bought or
        /// unlocked by a rewarded video.</summary>
        static GameButtonLockView HatLock(string id)
        {
            // The object stays inactive while its fields are set. Unity runs a component's Awake
            // and OnEnable only on activation, so the lock view starts with id and both state
            // objects in place.
            var hat = new GameObject("Hat");
            hat.SetActive(false);
            var view = hat.AddComponent<GameButtonLockView>();
            // This CCButton is what the tests tap and what ChooseHat later passes back.
            hat.AddComponent<CCButton>();
            view.isNeverLock = false;
            view.mLockedObj = new GameObject("Locked");
            view.mGetFreeObj = new GameObject("GetFree");
            // id is private, so it is set by reflection. If no such field exists, GetField returns
            // null and SetValue throws.
            typeof(GameButtonLockView).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, id);
            hat.SetActive(true);
            return view;
        }

        [Fact]
        public void AStoreItemAsksForItsProductAndShowsItUnlockedOnceBought()
        {
            using (var run = new GameRun())
            {
                // With no paid purchase, a tap only logs the not-paid billing line and the
                // Cover_MainStore click. Spa stays locked and no On_Purchase is sent.
                OpenMainStore();
                Assert.Equal(string.Empty, Price("MainStore/Spa"));
                Host.Tap("MainStore/Spa");
                Host.Wait(1f);
                Assert.Contains("Billing: purchase of com.zenmenia.solnotra.spa (com.zenmenia.solnotra.spa) not paid", run.Log);
                Assert.Contains("Analytics: Cover_MainStore {Clicks=Bath,", run.Log);
                Assert.True(Host.Get<StoreData>().IsSceneLocked(GameSceneID.Spa));
                Assert.DoesNotContain("Analytics: On_Purchase", run.Log);

                // Paid by the test while the store asks: the main store's own path counts it.
                Host.Tap("MainStore/Spa");
                // The purchase is completed right after the second tap, while the store is waiting
                // on it. That lets the store's own flow log On_Purchase, set the label to Unlocked
                // and put the key in the inventory.
                Billing.CompleteTestPurchase(Key(GameProductID.Spa));
                Assert.Contains("Analytics: On_Purchase {Session_Number=1, Game_Duration=0, Scene_Name=Cover_MainStore}", run.Log);
                Assert.Equal("Unlocked", Price("MainStore/Spa"));
                Assert.Equal(string.Empty, Price("MainStore/Clinic"));
                Assert.True(Host.Get<InventoryStateModel>().HasItem(Key(GameProductID.Spa)));
                // A third tap on an item already owned only logs the warning.
                Host.Tap("MainStore/Spa");
                Assert.Contains("Warning: Is Already Buy Item", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMainStoreListsTheProductsHidesTheTestButtonsRestoresNothingAndCloses()
        {
            using (var run = new GameRun())
            {
                OpenMainStore();
                // The main store shows seven item buttons, and multitouch is off while it is open;
                // closing the store turns multitouch back on.
                Assert.Equal(7, Host.Find("MainStore").GetComponentsInChildren<StoreItemButton>().Length);
                Assert.False(Input.multiTouchEnabled);
                // Host.Find returns none of these buttons here, yet Transform.Find below still
                // reaches the inactive RestoreButton so its path can be tried.
                foreach (string hidden in new[] { "RestoreButton", "GodButton", "ResetButton", "UnlockShowButton" })
                    Assert.Null(Host.Find("MainStore/" + hidden));

                // Shown as on a platform that restores: billing restores nothing.
                Host.Find("MainStore").transform.Find("RestoreButton").gameObject.SetActive(true);
                Host.Tap("MainStore/RestoreButton");
                Assert.Contains("Billing: restore found no purchases", run.Log);
                Assert.Contains("{Clicks=Restore,", run.Log);
                // Billing finds nothing to restore, so Spa stays unpurchased.
                Assert.False(Host.Get<StoreData>().IsPurchased(GameProductID.Spa));

                Host.Tap("MainStore/CloseButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("NormalStorePrefab(Clone)"));
                Assert.False(Host.Get<IModalityManager>().IsModalPresent);
                Assert.True(Input.multiTouchEnabled);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMiniStoreOfALockedSceneOffersThatSceneAndClosesBackToTheMask()
        {
            using (var run = new GameRun())
            {
                Enter(GameSceneID.Spa);
                // A locked scene's mini store offers the full version first, then that scene's own
                // product. Closing it returns to the lock mask.
                Assert.Equal(new[] { "FullVersion", "Spa" }, Offers());
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("MiniStorePrefab(Clone)"));
                Assert.NotNull(Host.Find("SceneLockMaskPerfab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheRankStoreShowsTheRankNeededAndClosesOnlyOnceTheFullVersionIsBought()
        {
            using (var run = new GameRun())
            {
                // With rankStoreLimitIndex set to 7, the rank store shows the cup_5 and league_5
                // sprites.
                Host.Get<GameData>().rankStoreLimitIndex = 7;
                GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                Host.Wait(1f);
                Assert.Equal("cup_5", Host.Find("RankStore/Cup").GetComponent<Image>().sprite.name);
                Assert.Equal("league_5", Host.Find("RankStore/League").GetComponent<Image>().sprite.name);

                // Unpaid, the store stays; paid by the test while the store asks, its own path
                // counts the purchase and closes it, as the full version is owned.
                Host.Tap("RankStore/FullVersion");
                Host.Wait(1f);
                // The unpaid tap leaves the rank store open.
                Assert.NotNull(Host.Find("RankStorePrefab(Clone)"));
                Host.Tap("RankStore/FullVersion");
                Billing.CompleteTestPurchase(Key(GameProductID.FullVersion));
                Host.Wait(1f);
                Assert.Null(Host.Find("RankStorePrefab(Clone)"));
                // A count of exactly 1 shows that the purchase was counted once, matching
                // totalPurchaseNum.
                Assert.Equal(1, Count(run.Log, "Analytics: On_Purchase {Session_Number=1, Game_Duration=0, Scene_Name=Cover_RankStore}"));
                Assert.Equal(1, Host.Get<GameRecordStateModel>().totalPurchaseNum);
                run.AssertClean();
            }
        }

        [Fact]
        public void ARewardedVideoLockOpensTheMiniStoreWithoutAnAdAndUnlocksOnceOneIsWatched()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK"); // the first start's age gate
                var data = Host.Get<GameData>();
                // Nothing is bought and no ad is ready, so the lock shows its locked object. A tap
                // opens the mini store and requests no ad.
                var hat = HatLock("hat_crown");
                Assert.True(hat.mLockedObj.activeSelf);
                Host.Tap("Hat");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("MiniStorePrefab(Clone)"));
                Assert.DoesNotContain("Rewarded ad:", run.Log);
                Assert.False(data.GetExistRvButtonData("hat_crown"));
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);

                ((RewardedAds)Host.Get<IRewardedAds>()).CompleteNextTestAd();
                // Once an ad has been made ready, the lock switches to its get-free object and
                // logs the Gym_Hat impression.
                Assert.True(hat.mGetFreeObj.activeSelf);
                Assert.Contains("Analytics: Video_Available_Impression {Impression=Gym_Hat}", run.Log);
                // This time the tap plays the ad. Once it is watched, GameData records hat_crown,
                // and both the locked and get-free objects hide.
                Host.Tap("Hat");
                Host.Wait(1f);
                Assert.Contains("Analytics: Video_Clicked {Clicks=Gym_Training_Hat}", run.Log);
                Assert.Contains("Rewarded ad: test ad watched", run.Log);
                Assert.True(data.GetExistRvButtonData("hat_crown"));
                Assert.False(hat.mLockedObj.activeSelf || hat.mGetFreeObj.activeSelf);

                // With the hat unlocked, a tap chooses it: ChooseHat passes the same CCButton that
                // HatLock added.
                CCButton chosen = null;
                data.ChooseHat.AddListener(b => chosen = b);
                Host.Tap("Hat");
                Assert.Same(hat.GetComponent<CCButton>(), chosen);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheLockMaskOpensTheMiniStoreOncePerShowTimeAndItsBackButtonReturnsToTheMap()
        {
            using (var run = new GameRun())
            {
                MapTests.SaveAvatar();
                Enter(GameSceneID.Spa);
                // Entering the locked scene opens the mini store once, with no tap needed.
                Assert.Equal(1, Count(run.Log, MiniStoreOpens));

                // A new show time: the mask that the closed store brings back opens it by itself.
                SceneLockManager.ClearShowTime();
                // After ClearShowTime, closing the store brings the mask back and the mask opens
                // the store again, so the count reaches 2.
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(2f);
                Assert.Equal(2, Count(run.Log, MiniStoreOpens));
                // Within the same show time, a second close leaves the count at 2, even after
                // three seconds.
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(3f);
                Assert.Equal(2, Count(run.Log, MiniStoreOpens));

                // The lock panel's back button leaves the scene for the Map and removes the mask.
                Host.Tap("LockPanel/BackButton");
                Host.Wait(7f);
                Assert.Equal("Map", Engine.activeScene);
                Assert.Null(Host.Find("SceneLockMaskPerfab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void AnUnpaidPurchaseOrAnUnwatchedAdUnlocksNothing()
        {
            using (var run = new GameRun())
            {
                // Counts StoreUpdatePriceSignal dispatches; an unpaid purchase must not cause a
                // price refresh.
                int refreshed = 0;
                Host.Get<StoreUpdatePriceSignal>().AddListener(() => refreshed++);
                BuyItemResult result = null;
                // BuyItem is called directly. With no CompleteTestPurchase, the result comes back
                // Cancelled after the wait; if Done never fired, result would stay null and the
                // next line would throw.
                Host.Get<StoreManager>().BuyItem(Key(GameProductID.Spa), CurrencyType.AutoDetect).Done(r => result = r);
                Host.Wait(1f);
                Assert.Equal(BuyItemResultCode.Cancelled, result.resultCode);
                Assert.True(Host.Get<StoreData>().IsSceneLocked(GameSceneID.Spa));
                Assert.False(Host.Get<InventoryStateModel>().HasItem(Key(GameProductID.Spa)));
                Assert.Equal(0, refreshed);

                bool? watched = null;
                Host.Get<RewardedAdResultSignal>().AddListener((ok, element) => watched = ok);
                // No ad was queued with CompleteNextTestAd, so the result signal reports false
                // before Dispatch returns, and hat_crown stays unrecorded.
                Host.Get<RequestRewardedAdsSignal>().Dispatch(new GameElementData(GameElementType.State, "hat_crown"));
                Assert.False(watched);
                Assert.False(Host.Get<GameData>().GetExistRvButtonData("hat_crown"));
                run.AssertClean();
            }
        }

        [Fact]
        public void NoAdsTurnsRewardedVideoOffersOffSoTheLockOpensTheMiniStore()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK"); // the first start's age gate
                ((RewardedAds)Host.Get<IRewardedAds>()).CompleteNextTestAd();
                // NoAds is bought after an ad was made ready. The lock still shows locked rather
                // than get-free, and the tap opens the mini store with no ad request.
                Billing.CompleteTestPurchase(Key(GameProductID.NoAds));
                var hat = HatLock("hat_crown");
                Assert.True(hat.mLockedObj.activeSelf);
                Assert.False(hat.mGetFreeObj.activeSelf);
                Host.Tap("Hat");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("MiniStorePrefab(Clone)"));
                Assert.DoesNotContain("Rewarded ad:", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMiniStoreOffersWhatTheSceneOrTheDanceLockAsksFor()
        {
            using (var run = new GameRun())
            {
                var data = Host.Get<GameData>();
                // For each scene the mini store offers FullVersion and then that scene's product.
                // MainScene maps to AllItems.
                foreach (var expected in new[] { (GameSceneID.Clinic, "Clinic"), (GameSceneID.PhotoStudio, "Photo"), (GameSceneID.MainScene, "AllItems") })
                {
                    // The scene is set on GameData and the popup is shown directly, with no scene
                    // load.
                    data.CurSceneID = expected.Item1;
                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
                    Host.Wait(1f);
                    Assert.Equal(new[] { "FullVersion", expected.Item2 }, Offers());
                }
                data.CurSceneID = GameSceneID.Dance;
                // In the Dance scene the second offer follows LimitShowSceneProductId. Set to
                // NoAds, it adds no second item.
                data.LimitShowSceneProductId = GameProductID.DanceMoves;
                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
                Host.Wait(1f);
                Assert.Equal(new[] { "FullVersion", "DanceMoves" }, Offers());
                data.LimitShowSceneProductId = GameProductID.NoAds;
                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab");
                Host.Wait(1f);
                Assert.Equal(new[] { "FullVersion" }, Offers());
                run.AssertClean();
            }
        }

        [Fact]
        public void BuyingTheSceneInItsMiniStoreClosesItWithoutTheMaskButTheMainStoreBringsTheMaskBack()
        {
            using (var run = new GameRun())
            {
                Enter(GameSceneID.Clinic);
                // GoStoreButton replaces the mini store with the main store. Closing the main
                // store brings the lock mask back.
                Host.Tap("MiniStore/GoStoreButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("MiniStorePrefab(Clone)"));
                Host.Tap("MainStore/CloseButton");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("SceneLockMaskPerfab(Clone)"));

                // The test next taps MiniStore/Clinic, so it expects the mask's MapButton to bring
                // up the mini store. Buying Clinic there logs Doctor_MiniStore and leaves no modal
                // open.
                Host.Tap("SceneLockMaskPerfab(Clone)/Content/MapButton");
                Host.Wait(1f);
                Host.Tap("MiniStore/Clinic");
                Billing.CompleteTestPurchase(Key(GameProductID.Clinic));
                Host.Wait(1f);
                Assert.Contains("Analytics: On_Purchase {Session_Number=1, Game_Duration=0, Scene_Name=Doctor_MiniStore}", run.Log);
                Assert.False(Host.Get<IModalityManager>().IsModalPresent);
                run.AssertClean();
            }
        }
    }
}
