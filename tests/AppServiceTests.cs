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
    /// <summary>J04–J08 and J51: the plugin manager's bookkeeping, notifications, permissions,
    /// dress codes, analytics, and the entitlements in StoreData.</summary>
    public class AppServiceTests
    {
        [Fact]
        public void PlayTimeAndCloseTimeAreKeptAndAnAbsenceOfTwoWeeksDropsTheRankTwice()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                Assert.Equal(1, record.totalSessionNum);
                Assert.Equal("language_en", GameLocalization.language);
                Host.Wait(61f);
                Assert.Equal(1, record.totalTime);

                Engine.Focus(false);
                Assert.True((DateTime.Now - record.CloseAppTime).TotalSeconds < 5);
                Engine.Quit();

                string file = Path.Combine(Application.persistentDataPath, "GameRecordStateModel.json");
                string stamp = System.Text.Json.JsonSerializer.Serialize(record.CloseAppTime);
                string earlier = System.Text.Json.JsonSerializer.Serialize(DateTime.Now.AddDays(-15));
                File.WriteAllText(file, File.ReadAllText(file).Replace(stamp, earlier));
                int drops = 0;
                Engine.Reset();
                Play.Scenes.Register();
                Engine.sceneLoaded += scene => Host.Get<RankAttenuationSignal>().AddListener(() => drops++);
                Engine.LoadScene(Play.Scenes.First);
                Host.Wait(1f);
                Assert.Equal(2, drops);
                Assert.Equal(2, Host.Get<GameRecordStateModel>().totalSessionNum);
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
                bool? camera = null, unknown = null;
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
                Assert.True(picks.Count > 1);
            }
        }

        [Fact]
        public void ButtonTapsAndSceneEventsReachAnalyticsWithTheirParameters()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK"); // the first start's age gate
                var flurry = new GameObject("TermsButton").AddComponent<GameButtonFlurryView>();
                flurry.eventName = "Privacy";
                flurry.needSceneId = true;
                flurry.parameterNams = new[] { "Clicks", "Where" };
                flurry.parameterValues = new[] { "Privacy_Policy", "Cover" };
                Host.Tap("TermsButton");
                Assert.Contains("Analytics: Cover_Privacy {Clicks=Privacy_Policy}", run.Log);
                Assert.Contains("Analytics: Cover_Privacy {Where=Cover}", run.Log);

                var plugins = Host.Get<GamePluginManager>();
                plugins.SceneEntryRecord(GameSceneID.Spa, true);
                Assert.Contains("Analytics: Spa_entry_locked {Game_Duration=0, Session_Number=1, Progress=0}", run.Log);
                plugins.RecordDicFlurry("Second_Visit");
                Assert.DoesNotContain("Analytics: Second_Visit", run.Log);
                plugins.RecordDicFlurry("Second_Visit");
                Assert.Contains("Analytics: Second_Visit", run.Log);

                flurry.parameterValues = new[] { "Privacy_Policy" };
                Host.Tap("TermsButton");
                Assert.Contains("Error: TermsButton Flurry Parameter Count Error !", run.Log);
            }
        }

        [Fact]
        public void ScenesStayLockedUntilBoughtAndBundlesUnlockWhatTheyHold()
        {
            using (var run = new GameRun())
            {
                var store = Host.Get<StoreData>();
                var billing = (BillingService)Host.Get<IBillingService>();
                Assert.True(store.IsSceneLocked(GameSceneID.Spa));
                Assert.False(store.IsSceneLocked(GameSceneID.Map));
                int refreshed = 0;
                Host.Get<StoreUpdatePriceSignal>().AddListener(() => refreshed++);

                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.Spa));
                Assert.False(store.IsSceneLocked(GameSceneID.Spa));
                Assert.True(store.IsSceneLocked(GameSceneID.Clinic));
                Assert.Equal(1, refreshed);

                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.DanceMoves));
                billing.CompleteTestPurchase(store.GetProductKey(GameProductID.DanceTime));
                Assert.True(store.IsPurchased(GameProductID.UltimateDance));

                run.Restart();
                var again = Host.Get<StoreData>();
                Assert.False(again.IsSceneLocked(GameSceneID.Spa));
                Assert.True(again.IsSceneLocked(GameSceneID.PhotoStudio));
                ((BillingService)Host.Get<IBillingService>()).CompleteTestPurchase(again.GetProductKey(GameProductID.FullVersion));
                Assert.False(again.IsSceneLocked(GameSceneID.PhotoStudio));
                Assert.True(again.IsPurchased(GameProductID.NoAds));
            }
        }
    }
}
