/*
 * Checks scene loading and the scene lock mask through the Host harness. One test builds load
 * buttons on the spot and taps them to follow a scene switch from the first tap to the finished
 * load. The other dispatches the lock-mask signal with and without a locked current scene. Results
 * are read back from GameData, the record model, found objects and the run's log.
 */
using System.Linq;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Loading a scene, and the lock mask over a locked scene.</summary>
    public class NavigationTests
    {
        static GameLoadLevelButtonView Button(string name, GameSceneID target)
        {
            // A bare GameObject carrying only the load-button view is enough for Host.Tap to find
            // it by name and trigger the switch.
            var button = new GameObject(name).AddComponent<GameLoadLevelButtonView>();
            button.targetSceneId = target;
            return button;
        }

        [Fact]
        public void ATappedLoadButtonSwitchesSceneBehindTheTransitionAndDropsASecondRequest()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK"); // the first start's age gate
                var data = Host.Get<GameData>();
                Host.Get<GameRecordStateModel>().curGuideIndex = data.GuideNum; // no interstitial during the guide
                MapTests.SaveAvatar();
                Button("GoMap", GameSceneID.Map);
                Button("GoHome", GameSceneID.Home);
                // Tap returns true when it reaches the button, and the transition starts at once,
                // so the switch is not yet marked finished.
                Assert.True(Host.Tap("GoMap"));
                Assert.False(GameMainController.Instance.SceneTranstionFinished);
                Assert.NotNull(Host.Find("UI Scene Transition(Clone)"));
                // This second request is made while the transition is still running; the run ends
                // in Map, which shows the request was dropped.
                Host.Tap("GoHome");
                Host.Wait(8f);

                Assert.Equal("Map", Engine.activeScene);
                Assert.Equal(GameSceneID.Map, data.CurSceneID);
                // Coming from the cover page, lastSceneId is CoverPage and the rate-us list
                // records that single scene.
                Assert.Equal(GameSceneID.CoverPage, data.lastSceneId);
                Assert.Equal(new[] { GameSceneID.CoverPage }, data.RateusSceneList);
                Assert.Equal(1, Host.Get<GameRecordStateModel>().EnterSceneCountWithRankPopClose);
                Assert.True(GameMainController.Instance.SceneTranstionFinished);
                Assert.Null(Host.Find("UI Scene Transition(Clone)"));
                Assert.Contains("New Scene Loaded! Empty", run.Log);
                Assert.Contains("Location SceneTransitions: shown and closed", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheLockMaskCoversALockedSceneOnlyAndTurnsIntoTheMiniStore()
        {
            using (var run = new GameRun())
            {
                // The starting scene is not locked, so the signal puts up no mask.
                Host.Get<GameSceneLockMaskSignal>().Dispatch(true);
                Host.Wait(1f);
                Assert.Null(Host.Find("SceneLockMaskPerfab(Clone)"));

                // Nothing is bought in this run, so making Spa the current scene makes the scene
                // count as locked, and the mask appears as a modal.
                Host.Get<GameData>().CurSceneID = GameSceneID.Spa;
                Host.Get<GameSceneLockMaskSignal>().Dispatch(false);
                Host.Wait(1f);
                Assert.NotNull(Host.Find("SceneLockMaskPerfab(Clone)"));
                Assert.True(Host.Get<IModalityManager>().IsModalPresent);

                // With the mask already up, the same signal opens the mini store.
                Host.Get<GameSceneLockMaskSignal>().Dispatch(true);
                Host.Wait(1f);
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
            }
        }
    }
}
