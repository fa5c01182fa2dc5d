/*
 * Checks the game's app-level services by running it in a GameRun, driving it through Host (taps,
 * waits, opening scenes, fetching bound models, signals and services) and reading the lines the
 * run logs for analytics, billing and errors. ComeBackAfter fakes an absence: it quits, moves the
 * saved close time back in the model's JSON file and restarts. MapRank opens the map and reads the
 * rank shown there. Restarts happen inside one run, so the tests fetch models and services again
 * after a restart rather than reuse the earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Play;
using TabTale;
using TabTale.Analytics;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The plugin manager's bookkeeping, notifications, permissions,
    /// dress codes, analytics, and the entitlements in StoreData.</summary>
    public class AppServiceTests
    {
        /// <summary>Quits, sets the saved close time that many days back and starts again.</summary>
        static void ComeBackAfter(GameRun run, int days)
        {
            // The model is taken before the quit, but its CloseAppTime is read after it, so the
            // stamp searched for is the value the model holds once the quit is done.
            var record = Host.Get<GameRecordStateModel>();
            Engine.Quit();
            string file = Path.Combine(Application.persistentDataPath, "GameRecordStateModel.json");
            // Both times go through the same JSON serializer, so the old stamp is matched as text
            // in exactly the form it has in the file.
            string stamp = System.Text.Json.JsonSerializer.Serialize(record.CloseAppTime);
            string earlier = System.Text.Json.JsonSerializer.Serialize(DateTime.Now.AddDays(-days));
            // Every occurrence of the stamp is replaced; if the text is not found, the file stays
            // as it was and the restarted game sees no absence.
            File.WriteAllText(file, File.ReadAllText(file).Replace(stamp, earlier));
            // The restart reads the edited file, so the game finds a close time that many days
            // earlier than now.
            run.Restart();
        }

        static int MapRank()
        {
            MapTests.SaveAvatar();
            Host.Open("Map");
            // int.Parse throws a FormatException if the rank label holds anything but a plain
            // integer.
            return int.Parse(Host.Find("TopBar/RankText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void PlayTimeAndCloseTimeAreKeptAndAnAbsenceOfTwoWeeksDropsTheRankTwice()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                Assert.Equal(1, record.totalSessionNum);
                Assert.Equal("language_en", GameLocalization.language);
                // Waiting 61 seconds gives a totalTime of 1, so the counter does not step once per
                // second.
                Host.Wait(61f);
                Assert.Equal(1, record.totalTime);
                record.fansValue = 1000; // rank 87

                Engine.Focus(false);
                Assert.True((DateTime.Now - record.CloseAppTime).TotalSeconds < 5);
                // Fifteen days back: rank 87 becomes 89, one step down for each full week away.
                ComeBackAfter(run, 15);
                Assert.Equal(2, Host.Get<GameRecordStateModel>().totalSessionNum);
                Assert.Equal(89, MapRank());
                // The trailing comma ends the match after the rank, so the event's other
                // parameters are not checked.
                Assert.Contains("Analytics: Rank_Reached_Down {Rank=89,", run.Log);
            }
        }

        [Fact]
        public void AMonthAwayDropsTheRankThreeTimesAtMostAndNeverBelowTheLowest()
        {
            using (var run = new GameRun())
            {
                Host.Get<GameRecordStateModel>().fansValue = 225; // rank 94
                // Thirty days from rank 94 give 97: three steps down, not four.
                ComeBackAfter(run, 30);
                Assert.Equal(97, MapRank());
                Host.Get<GameRecordStateModel>().fansValue = 30; // rank 98
                // From rank 98, thirty days give 99, not 101: the drop stops at the lowest rank.
                ComeBackAfter(run, 30);
                Assert.Equal(99, MapRank());
            }
        }

        [Fact]
        public void NotificationsAreRequestedAfterTheStartAndAgainWhenFocusComesBack()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide(); // notifications wait for the guide's end
                int requests = 0;
                Host.Get<RequestGeneralLocalNotificationSignal>().AddListener(() => requests++);
                Host.Tap("AgeGateOK"); // the request waits while a popup (the first start's age gate) is open
                Engine.Focus(false);
                Engine.Focus(true);
                Host.Wait(1f);
                Assert.Equal(1, requests);
                run.AssertClean();
            }
        }

        [Fact]
        public void APermissionIsAskedOfTheDeviceAndAnUnknownOneIsRefused()
        {
            using (var run = new GameRun())
            {
                var plugins = Host.Get<GamePluginManager>();
                // These are nullable so that a callback that never comes leaves null, which fails
                // both Assert.True and Assert.False instead of reading as a refusal.
                bool? camera = null, unknown = null;
                // RequestPremission is a coroutine, so it is started on the plugin manager and the
                // answer arrives through the callback during the wait below.
                plugins.StartCoroutine(plugins.RequestPremission(GamePluginManager.PERMISSION_CAMERA, "photo", ok => camera = ok));
                plugins.StartCoroutine(plugins.RequestPremission("android.permission.NONE", "none", ok => unknown = ok));
                Host.Wait(1f);
                Assert.True(camera);
                Assert.False(unknown);
            }
        }

        [Fact]
        public void TheDaysTwoDressCodesArePickedAtStartAndAnnounced()
        {
            using (var run = new GameRun())
            {
                var data = Host.Get<GameData>();
                Assert.NotEqual(string.Empty, data.CurMasterProperty);
                Assert.NotEqual(data.CurMasterProperty, data.CurDeputyProperty);
                bool announced = false;
                Host.Get<DressCodesChangeSignal>().AddListener(() => announced = true);
                // A listener runs inside Dispatch, so the announcement can be checked at once,
                // without a wait.
                Host.Get<RequestDressCodesSignal>().Dispatch();
                Assert.True(announced);

                // Random is seeded from the clock: the starts do not all pick the same two (six
                // alike would be one chance in 24 million).
                var picks = new HashSet<string> { data.CurMasterProperty + "+" + data.CurDeputyProperty };
                for (int i = 0; i < 5; i++)
                {
                    run.Restart();
                    picks.Add(Host.Get<GameData>().CurMasterProperty + "+" + Host.Get<GameData>().CurDeputyProperty);
                }
                // The set drops repeated pairs, so a count above one means at least two different
                // pairs were picked.
                Assert.True(picks.Count > 1);
            }
        }

        [Fact]
        public void ButtonTapsAndSceneEventsReachAnalyticsWithTheirParameters()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Host.Tap("MoreAppsButton");
                Assert.Contains("Analytics: Cover_Page {Clicks=More_Apps}", run.Log);
                var flurry = Host.Find("MoreAppsButton").GetComponent<GameButtonFlurryView>();
                // With needSceneId, the cover's scene name is put before the event name, so "Apps"
                // is logged as "Cover_Apps".
                flurry.eventName = "Apps";
                flurry.needSceneId = true;
                flurry.parameterNams = new[] { "Clicks", "Where" };
                flurry.parameterValues = new[] { "More_Apps", "Cover" };
                Host.Tap("MoreAppsButton");
                // Each name and value pair gets its own log line: Clicks and Where appear in two
                // separate Cover_Apps lines.
                Assert.Contains("Analytics: Cover_Apps {Clicks=More_Apps}", run.Log);
                Assert.Contains("Analytics: Cover_Apps {Where=Cover}", run.Log);

                var plugins = Host.Get<GamePluginManager>();
                plugins.SceneEntryRecord(GameSceneID.Spa, true);
                Assert.Contains("Analytics: Spa_entry_locked {Game_Duration=0, Session_Number=1, Progress=0}", run.Log);
                // The first call logs nothing; only the second call for the same key reaches
                // analytics.
                plugins.RecordDicFlurry("Second_Visit");
                Assert.DoesNotContain("Analytics: Second_Visit", run.Log);
                plugins.RecordDicFlurry("Second_Visit");
                Assert.Contains("Analytics: Second_Visit", run.Log);

                // Two parameter names against one value: the tap logs a count error, named after
                // the button, instead of the event.
                flurry.parameterValues = new[] { "More_Apps" };
                Host.Tap("MoreAppsButton");
                Assert.Contains("Error: MoreAppsButton Flurry Parameter Count Error !", run.Log);
            }
        }

        [Fact]
        public void TheVotingVideosSpecialOfferAsksForTheFullVersionAndItsClickIsLogged()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                MapTests.SaveAvatar();
                Host.Open("Map");
                Host.Wait(2f);
                Host.Tap("RankButton");
                Host.Wait(1f);
                Host.Tap("RankItem_0/Image_Video");
                Host.Wait(1f);
                Host.Tap("VideoSpecialOffer");
                Assert.Contains("Analytics: VotingVideo_Store {Clicks=full_version, Game_Duration=0, Session_Number=1}", run.Log);
                // The store is asked for the full version's product key, so the logged purchase
                // must name the same product.
                Assert.Contains("Billing: purchase of " + Host.Get<StoreData>().GetProductKey(GameProductID.FullVersion), run.Log);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void ScenesStayLockedUntilBoughtAndBundlesUnlockWhatTheyHold()
        {
            using (var run = new GameRun())
            {
                var store = Host.Get<StoreData>();
                // The cast reaches CompleteTestPurchase, which IBillingService does not offer.
                var billing = (BillingService)Host.Get<IBillingService>();
                Assert.True(store.IsSceneLocked(GameSceneID.Spa));
                Assert.False(store.IsSceneLocked(GameSceneID.Map));
                int refreshed = 0;
                Host.Get<StoreUpdatePriceSignal>().AddListener(() => refreshed++);

                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.Spa));
                Assert.False(store.IsSceneLocked(GameSceneID.Spa));
                Assert.True(store.IsSceneLocked(GameSceneID.Clinic));
                // One price refresh per completed purchase.
                Assert.Equal(1, refreshed);

                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.DanceMoves));
                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.DanceTime));
                // Buying the two dance products marks the bundle that holds them as bought.
                Assert.True(store.IsPurchased(GameProductID.UltimateDance));

                run.Restart();
                var again = Host.Get<StoreData>();
                Assert.False(again.IsSceneLocked(GameSceneID.Spa));
                // After the restart the Spa purchase is still in force, while the photo studio is
                // still locked.
                Assert.True(again.IsSceneLocked(GameSceneID.PhotoStudio));
                ((BillingService)Host.Get<IBillingService>()).CompleteTestPurchase(again.GetProductKey(GameProductID.FullVersion));
                Assert.False(again.IsSceneLocked(GameSceneID.PhotoStudio));
                // The full version unlocks the photo studio and counts NoAds as bought, although
                // NoAds was never bought on its own.
                Assert.True(again.IsPurchased(GameProductID.NoAds));
            }
        }
    }
}
