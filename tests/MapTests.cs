/*
 * Drives the map scene through the Host harness and checks what it shows. Each test opens a
 * GameRun, answers the age gate, saves an avatar, puts values into the shared GameRecordStateModel
 * and then enters the map. It then asserts on the objects it finds, on the record, on GameData and
 * on the run's log. Enter and OpenMap are the two ways in: Enter dispatches the load signal and
 * waits out the transition, while OpenMap shows the map directly. Each test ends with
 * run.AssertClean.
 */
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>On the map: entering it (stars, rank, music, rate-us, drags),
    /// travelling to a venue, its widgets, the status popups and the day's dress codes.</summary>
    public class MapTests
    {
        /// <summary>
        /// Read from Host on every use rather than stored, so each use gets whichever model Host
        /// holds at that moment.
        /// </summary>
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        /// <summary>
        /// The tests assert that Host.Find returns null for an absent object, so asking for the
        /// text of a missing object throws NullReferenceException rather than giving an empty
        /// string.
        /// </summary>
        static string Text(string name) { return Host.Find(name).GetComponent<Text>().text; }

        /// <summary>Leaves for the scene as a load button does, through the transition.</summary>
        static void Enter(GameSceneID scene)
        {
            // Sends the same signal a load button sends, so the scene switch goes through the
            // transition rather than opening the scene directly.
            Host.Get<GameLoadLevelSignal>().Dispatch(scene);
            // Seven seconds covers the transition and the load, so callers can assert on the new
            // scene straight away; callers that need the map's intro finished wait a further two
            // seconds.
            Host.Wait(7f);
        }

        /// <summary>Saves the player's avatar as the home scene does: the map, the rank list's own
        /// row and the profile show it, and log an error while there is none.</summary>
        internal static void SaveAvatar()
        {
            var plugins = Host.Get<GamePluginManager>();
            // A blank 4x4 texture is enough, because only the presence of the avatar sprite is
            // checked. It is written to the plugin manager's own characterAvatarImagePath, so the
            // scenes read it back from the same place.
            plugins.SaveTextureToPersistentDataPath(new Texture2D(4, 4, TextureFormat.ARGB32, false), plugins.characterAvatarImagePath);
        }

        /// <summary>The first start's age gate answered, the avatar saved, then the map once its
        /// intro is over.</summary>
        static void OpenMap()
        {
            Host.Tap("AgeGateOK");
            SaveAvatar();
            // Host.Open shows the map without the load transition, so no seven-second wait is
            // needed. The two seconds that follow cover the intro, during which drags are ignored
            // (see the drag test).
            Host.Open("Map");
            Host.Wait(2f);
        }

        [Fact]
        public void TheMapSetsTheStarsAndTheRankFromTheRecordPlaysItsMusicAndAsksForRateUsAfterAVenue()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                SaveAvatar();
                // Worked case: rank 90 is stored, but 1000 fans put the player at rank 87, so both
                // rankValue and lastRank become 87 and the event is logged as Up because the
                // number fell.
                Record.fansValue = 1000;
                Record.rankValue = 90;
                Record.currentStar = 2;
                Enter(GameSceneID.Map);
                Host.Wait(2f);

                // With showTimes left at its starting value the target is three stars; the next
                // test shows one star once showTimes is 1.
                Assert.Equal(3, Record.maxStar);
                Assert.Equal(87, Record.rankValue); // 960 fans reach the 13th of 99 levels
                Assert.Equal(87, Record.lastRank);
                Assert.Contains("Analytics: Rank_Reached_Up {Rank=87,", run.Log);
                Assert.Equal("2 / 3", Text("StarBar/StarText"));
                Assert.Equal("87", Text("TopBar/RankText"));
                Assert.Equal("1000", Text("TopBar/FansText"));
                Assert.NotNull(Host.Find("PlayerIcon").GetComponent<Image>().sprite); // the saved avatar
                Assert.Contains("map_music", Host.Get<SoundManager>().Playing(SoundLayer.Music));
                Assert.True(GameMainController.Instance.isCanDrag);
                Assert.Null(Host.Find("RateUsPrefab(Clone)")); // only the cover page was left

                // Visiting Dress and coming back adds a venue to the scenes left behind; only then
                // does the rate-us popup appear, and the list it counts from is emptied.
                Enter(GameSceneID.Dress);
                Enter(GameSceneID.Map);
                Host.Wait(2f);
                Assert.NotNull(Host.Find("RateUsPrefab(Clone)"));
                Assert.Empty(Host.Get<GameData>().RateusSceneList);
                run.AssertClean();
            }
        }

        [Fact]
        public void AfterTheFirstShowTheTargetIsOneStarAndTheRankIsTakenAtItsThresholdButNotKept()
        {
            using (var run = new GameRun())
            {
                // With showTimes at 1, the 960 fans give rank 87, which is a worse number than the
                // stored 80. So rankValue moves to 87 and a Down event is logged, while lastRank
                // stays at 80.
                Record.showTimes = 1;
                Record.fansValue = 960;
                Record.rankValue = 80;
                Record.lastRank = 80;
                OpenMap();
                Assert.Equal(1, Record.maxStar);
                Assert.Equal(87, Record.rankValue);
                Assert.Equal(80, Record.lastRank); // kept while the target is one star
                Assert.Contains("Analytics: Rank_Reached_Down {Rank=87,", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TappingAVenueZoomsTowardItAndLoadsItAfterTwoSecondsButTheStoreAtOnce()
        {
            using (var run = new GameRun())
            {
                OpenMap();
                Host.Tap("Buildings/Dress");
                // 1.6 seconds falls inside the two-second delay before loading, so the zoom has
                // finished but the scene is still Map.
                Host.Wait(1.6f);
                Assert.Equal(Vector3.one * 1.5f, Host.Find("MapMiddle").transform.localScale);
                Assert.False(GameMainController.Instance.isCanDrag);
                // While the zoom runs, another venue's button stops taking touches, so a second
                // venue cannot be chosen during the delay.
                Assert.False(Host.Find("Buildings/Clinic").GetComponent<GameLoadLevelMapButtonView>().allowTouch);
                Assert.Equal("Map", Engine.activeScene);
                // A further eight seconds covers both the rest of the delay and the transition
                // into Dress.
                Host.Wait(8f);
                Assert.Equal("Dress", Engine.activeScene);
                Assert.Equal(GameSceneID.Dress, Host.Get<GameData>().CurSceneID);
                Assert.Contains("Sound Main: 1.02", run.Log);

                Enter(GameSceneID.Map);
                Host.Wait(2f);
                // The store opens its popup at once, with no zoom and no delay, so dragging stays
                // enabled.
                Host.Tap("Buildings/Store");
                Assert.Contains("Modality: open UIPrefabs/NormalStorePrefab", run.Log);
                Assert.True(GameMainController.Instance.isCanDrag);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMapIsDraggedWithinItsEdgesOnlyOnceItsIntroIsOver()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                SaveAvatar();
                Host.Open("Map");
                Transform map = Host.Find("MapMove").transform;
                float start = map.position.x;
                // The map's intro is still running here, so this drag must leave the map where it
                // was.
                Host.Drag("MapMove", -3200, 0); // during the intro
                Assert.Equal(start, map.position.x);

                Host.Wait(2f);
                Host.Drag("MapMove", -3200, 0);
                // After the intro, a drag moves the map by more than 50 units, and the venues
                // accept touches again.
                Assert.True(map.position.x < start - 50);
                Assert.True(Host.Find("Buildings/Dress").GetComponent<GameLoadLevelMapButtonView>().allowTouch);
                // Ten very long drags push the map hard against its left edge; the position clamps
                // at 384 units left of the start, checked to three decimal places.
                for (int i = 0; i < 10; i++) Host.Drag("MapMove", -32000, 0);
                Assert.Equal(start - 384, map.position.x, 3);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheWidgetsDimTheVenuesAsTheLockViewDecidesHideTheTimerKeepABadgeTappedAndFlyAStar()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                SaveAvatar();
                // Owning the Spa product is what makes the lock view dim the Spa mesh to half red.
                GameRun.Buy(GameProductID.Spa);
                // This gift request is what starts the flying star that is checked below.
                Host.Get<GameRequestGiftSignal>().Dispatch(GameSceneID.Dress); // a venue hands its star on
                Record.currentStar = 3;
                Host.Open("Map");
                // The lock view dims the 3D venue and hides the UI one while their product is owned.
                Assert.Equal(0.5f, Host.Find("SpaMesh").GetComponent<MeshRenderer>().material.GetColor("_Color").r);
                Assert.NotNull(Host.Find("PhotoStudioSign"));
                Assert.Null(Host.Find("ShowTimer")); // the show is never locked, so no countdown
                Assert.Equal("head_bella", Host.Find("Portrait").GetComponent<Image>().overrideSprite.name);

                // The star starts out under StarBar and the full-bar mark is not yet there. After
                // half a second the star has landed, and the bar shows StarEnough and 3 / 3.
                Assert.NotNull(Host.Find("StarBar/FlyingStar(Clone)"));
                Assert.Null(Host.Find("StarEnough"));
                Host.Wait(0.5f);
                Assert.Null(Host.Find("FlyingStar(Clone)")); // it has landed on the full bar
                Assert.NotNull(Host.Find("StarBar/StarEnough"));
                Assert.Equal("3 / 3", Text("StarBar/StarText"));

                Assert.NotNull(Host.Find("ShowNewButton/NewHand"));
                // The tap waits until the intro is over, because input is held back until then.
                Host.Wait(2f);
                Host.Tap("ShowNewButton");
                Assert.Null(Host.Find("ShowNewButton/NewFlag"));
                // The tap is stored in the record under MapShowNewButton, which is why the hand is
                // gone when the map is opened again.
                Assert.True(Record.GetBool("MapShowNewButton"));
                Host.Open("Map");
                Assert.Null(Host.Find("ShowNewButton/NewHand"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheStatusButtonsOpenTheRankListTheVideosAndTheStarTipButNoSecondRankOrVideo()
        {
            using (var run = new GameRun())
            {
                OpenMap();
                Host.Tap("RankButton");
                Assert.NotNull(Host.Find("RankBackground(Clone)"));
                Host.Wait(1f);
                Host.Tap("VideoButton"); // the rank list shows
                Host.Wait(1f);
                // The rank list is still counted as open, so the video tap is ignored.
                Assert.Null(Host.Find("VideoBackground(Clone)"));

                Host.Get<GameData>().popupIsShow = false; // as the rank list does when it closes
                Host.Tap("VideoButton");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("VideoBackground(Clone)"));
                Host.Tap("RankButton");
                // Exactly one rank list exists: the first one was never closed, and the tap made
                // while the video popup shows adds no second.
                Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "RankBackground(Clone)");

                Record.currentStar = 1;
                Host.Wait(1f);
                Host.Tap("StarBar");
                Host.Wait(1f);
                Assert.Equal("1/3", Text("StarNotEnough/ProgressBar/Count"));
                // One star out of a target of three gives a fill of 0.333, checked to three
                // decimal places.
                Assert.Equal(1f / 3, Host.Find("StarNotEnough/ProgressBar/Fill").GetComponent<Image>().fillAmount, 3);
                Host.Tap("ClosePopup");
                Host.Wait(1f);
                Assert.Null(Host.Find("StarNotEnoughTip(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMapsDressCodeShowsTheDaysTwoCodesAfterTheyChange()
        {
            using (var run = new GameRun())
            {
                SaveAvatar();
                Host.Open("Map");
                var data = Host.Get<GameData>();
                Host.Get<RequestDressCodesSignal>().Dispatch();
                // The dress code is the day's master and deputy properties joined by " & ", and
                // the two must differ.
                Assert.Equal(data.CurMasterProperty + " & " + data.CurDeputyProperty, Host.Find("DressCode").GetComponent<TextMesh>().text);
                Assert.NotEqual(data.CurMasterProperty, data.CurDeputyProperty);
                run.AssertClean();
            }
        }
    }
}
