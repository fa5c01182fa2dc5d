/*
 * Checks the cover page and the rate-us popup from a fresh GameRun that opens on the age gate.
 * AnswerAgeGate taps AgeUp once per year, confirms and waits half a second. Most tests pass the
 * gate with age 0 before they tap other buttons. Count matches text literally against the run log,
 * where analytics, social, web view and location calls appear. run.Restart reloads the game but
 * keeps what was saved, so the second half of a test checks what persisted: the intro being seen,
 * the age answer, and the rate-us choice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The cover page (start and intro, age gate and Game Center, music,
    /// terms and for parents, more apps) and the rate-us popup.</summary>
    public class CoverPageTests
    {
        /// <summary>
        /// Regex.Escape makes the braces and brackets in log text match as themselves, so
        /// "{Age=14}" is counted literally.
        /// </summary>
        static int Count(string log, string text) { return Regex.Matches(log, Regex.Escape(text)).Count; }

        static void AnswerAgeGate(int age)
        {
            // The age starts at zero and rises by one per tap, so AnswerAgeGate(14) taps fourteen
            // times and the log reads Age=14.
            for (int i = 0; i < age; i++) Host.Tap("AgeUp");
            Host.Tap("AgeGateOK");
            Host.Wait(0.5f);
        }

        [Fact]
        public void TheFirstStartPlaysTheIntroIntoTheMainSceneAndALaterStartGoesStraightThere()
        {
            using (var run = new GameRun())
            {
                // Age 0 closes the gate without unlocking Game Center.
                AnswerAgeGate(0);
                // No replay button on a first start, because the intro has not been seen yet.
                Assert.Null(Host.Find("GameIntroButton"));
                Host.Tap("CoverPageStart");
                Assert.True(Host.Get<GameData>().GamePlayStarted);
                Host.Wait(3f);
                Assert.NotNull(Host.Find("MentorCharacter_Root/MentorCharacter/top_mentor"));
                // The intro runs over a minute before the main scene loads. The saved
                // intronStepKey of 1 then marks the intro as seen.
                Host.Wait(70f);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Equal(1, Host.Get<GameRecordStateModel>().GetInt("intronStepKey"));
                Assert.Equal(1, Count(run.Log, "Analytics: First_Time_Flow_0_Intro_Completed"));

                // After the restart the replay button shows and Start goes straight to the hub, so
                // Intro_Started is still counted only once.
                run.Restart();
                Assert.NotNull(Host.Find("GameIntroButton"));
                Host.Tap("CoverPageStart");
                Host.Wait(5f);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Equal(1, Count(run.Log, "Analytics: First_Time_Flow_0_Intro_Started"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheGameCenterButtonShowsOnlyAfterAnAllowedAgeAndOpensTheLeaderboard()
        {
            using (var run = new GameRun())
            {
                Assert.NotNull(Host.Find("AgeGatePrefab(Clone)"));
                // A zero scale hides the Game Center button until an allowed age is given.
                Assert.Equal(Vector3.zero, Host.Find("GameCenterButton").transform.localScale);
                // 14 is above 13, so the age is logged as Age_more_than_13 and the button appears.
                AnswerAgeGate(14);
                Assert.Null(Host.Find("AgeGatePrefab(Clone)"));
                Assert.Equal(Vector3.one, Host.Find("GameCenterButton").transform.localScale);
                Assert.Contains("Analytics: Age {Age=14}", run.Log);
                Assert.Contains("Analytics: Age_more_than_13 {}", run.Log);
                Host.Tap("GameCenterButton");
                Assert.Contains("Social: leaderboard UI", run.Log);

                // After the restart neither the gate nor the hidden button comes back, so the
                // answer was saved.
                run.Restart();
                Assert.Null(Host.Find("AgeGatePrefab(Clone)"));
                Assert.Equal(Vector3.one, Host.Find("GameCenterButton").transform.localScale);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMusicToggleMutesEverythingAndTurnsTheCoverMusicBackOn()
        {
            using (var run = new GameRun())
            {
                AnswerAgeGate(0);
                var sound = Host.Get<SoundManager>();
                // Turning sound off mutes both the Music and Main layers and stops what plays on
                // Main.
                Host.Tap("MusicButton");
                Assert.False(Host.Get<GamePluginManager>().MusicIsOn);
                Assert.True(sound.IsLayerMuted(SoundLayer.Music));
                Assert.True(sound.IsLayerMuted(SoundLayer.Main));
                Assert.Empty(sound.Playing(SoundLayer.Main));
                Assert.Contains("Analytics: Cover_Page {Clicks=Sound_Off}", run.Log);

                // Stopping the music while it is muted shows that turning it on starts the cover
                // track again, and exactly that one track plays.
                sound.StopSoundLayer(SoundLayer.Music);
                Host.Tap("MusicButton");
                Assert.True(Host.Get<GamePluginManager>().MusicIsOn);
                Assert.False(sound.IsLayerMuted(SoundLayer.Music));
                Assert.Equal(new[] { "theatre_dance_music_02" }, sound.Playing(SoundLayer.Music));
                Assert.Contains("Analytics: Cover_Page {Clicks=Sound_On}", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TermsLogAndOpenThePolicyAndForParentsLogsAndShowsTheParentsPage()
        {
            using (var run = new GameRun())
            {
                AnswerAgeGate(0);
                Host.Tap("TermsOfUseButton");
                Assert.Contains("Analytics: Cover_Page {Clicks=Privacy_Policy}", run.Log);
                // The terms open in a web view, which shows up in the log.
                Assert.Contains("EtceteraAndroid: web view https://publisher.example/terms_of_use_none_multiview.html", run.Log);
                Host.Tap("ForParentButton");
                Assert.Contains("Analytics: Cover_Page {Clicks=For_Parents}", run.Log);
                // For parents goes through its location, which is logged as shown and then closed.
                Assert.Contains("Location ForParents: shown and closed", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void MoreAppsSlidesInOnceTheLocationIsReadyAndAsksForTheAppShelf()
        {
            using (var run = new GameRun())
            {
                AnswerAgeGate(0);
                int shelves = 0;
                Host.Get<RequestAppShelfSignal>().AddListener(() => shelves++);
                var view = Host.Find("MoreAppsButton").GetComponent<GameMoreAppsControllerView>();
                // Before any tap, the button already sits at its shown position.
                Assert.Equal(view.showPosVec, view.transform.localPosition);

                Host.Tap("MoreAppsButton");
                // One tap makes exactly one app-shelf request.
                Assert.Equal(1, shelves);
                Assert.Contains("Location MoreApps: shown and closed", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void RateUsOpensWhenAllowedAndRateNowIsSavedSoItIsNotAskedAgain()
        {
            using (var run = new GameRun())
            {
                int closes = 0;
                var states = new List<bool>();
                Host.Get<RateUsCloseSignal>().AddListener(() => closes++);
                // Button states are recorded in order: false while the popup is open, true again
                // when it closes.
                Host.Get<SetButtonStateSignal>().AddListener(states.Add);
                Host.Get<GameShowRateUsSignal>().Dispatch();
                Host.Wait(0.5f);
                Assert.NotNull(Host.Find("RateUsPrefab(Clone)"));
                Assert.Equal(new[] { false }, states);

                // Rate now closes the popup, fires the close signal once and saves isCanShowRateUs
                // as false.
                Host.Tap("RateUsNow");
                Host.Wait(1f);
                Assert.Null(Host.Find("RateUsPrefab(Clone)"));
                Assert.Equal(1, closes);
                Assert.Equal(new[] { false, true }, states);
                Assert.False(Host.Get<GameData>().isCanShowRateUs);

                run.Restart();
                // The counter is reset and the listener added again after the restart.
                closes = 0;
                Host.Get<RateUsCloseSignal>().AddListener(() => closes++);
                Host.Get<GameShowRateUsSignal>().Dispatch();
                // The close fires at once, before any wait, and no popup follows.
                Assert.Equal(1, closes);
                Host.Wait(0.5f);
                Assert.Null(Host.Find("RateUsPrefab(Clone)"));
                run.AssertClean();
            }
        }

        // Faults: the rules and branches that the jobs rest on.

        [Fact]
        public void ATapEndsEachIntroDialogAndSkippingAReplayLogsNoSecondCompletion()
        {
            using (var run = new GameRun())
            {
                AnswerAgeGate(0);
                Host.Tap("CoverPageStart");
                Host.Wait(7f);
                // Sends a finger-down every half second, at most 40 times (20 seconds), and stops
                // as soon as the scene leaves the cover page.
                for (int i = 0; i < 40 && Engine.activeScene == "CoverPage"; i++)
                {
                    Host.Get<DownEventSignal>().Dispatch(new FingerDownEvent());
                    Host.Wait(0.5f);
                }
                // Well under the 70 seconds an untouched intro takes.
                Assert.True(Time.time < 30f);
                Host.Wait(3f);
                Assert.Equal("MainScene", Engine.activeScene);

                run.Restart();
                // A replay started from the intro button is skipped after seven seconds.
                Host.Tap("GameIntroButton");
                Host.Wait(7f);
                Host.Tap("SkipIntro");
                Host.Wait(3f);
                Assert.Equal("MainScene", Engine.activeScene);
                // The street sound is logged twice across the two intro runs. Completion is logged
                // once, because the skipped replay adds none.
                Assert.Equal(2, Count(run.Log, "Sound Main: street"));
                Assert.Equal(1, Count(run.Log, "Analytics: First_Time_Flow_0_Intro_Completed"));
                run.AssertClean();
            }
        }

        [Fact]
        public void AnAgeOfThirteenKeepsTheGameCenterButtonHiddenAndIsNotAskedAgain()
        {
            using (var run = new GameRun())
            {
                // 13 is not above 13, so the age is logged as less_than_or_equal_13 and the button
                // stays hidden.
                AnswerAgeGate(13);
                Assert.Contains("Analytics: Age_less_than_or_equal_13 {}", run.Log);
                Assert.Equal(Vector3.zero, Host.Find("GameCenterButton").transform.localScale);

                run.Restart();
                Assert.Null(Host.Find("AgeGatePrefab(Clone)"));
                Assert.Equal(Vector3.zero, Host.Find("GameCenterButton").transform.localScale);
                // After the restart the gate stays closed and the saved answer still disallows
                // Game Center.
                Assert.False(GameMainController.Instance.IsAgeGateAllowed);
            }
        }

        [Fact]
        public void TheCoverShowsTheSavedCrewDressedAndNoCrewForTheLastGroup()
        {
            using (var run = new GameRun())
            {
                // With nothing saved yet, the cover shows the main character and the crew members
                // in their items, the first one at x = -1.5.
                Assert.NotNull(Host.Find("MainCharacter_Root/MainCharacter"));
                Assert.NotNull(Host.Find("TempRole_1_Root/TempRole_1/hair_c011"));
                Assert.NotNull(Host.Find("TempRole_2_Root/TempRole_2/shoes_c012"));
                Assert.Equal(-1.5f, Host.Find("TempRole_1_Root/TempRole_1").transform.position.x);

                var record = Host.Get<GameRecordStateModel>();
                // Points the saved crew at the last group before the restart.
                record.curCrewGroupIndex = Host.Get<GameData>().crewGroupsList.Count - 1;
                run.Restart();
                Assert.NotNull(Host.Find("MainCharacter_Root/MainCharacter"));
                // No crew stands on the cover for that group. The age gate still shows, because it
                // was never answered.
                Assert.Null(Host.Find("TempRole_1_Root"));
                Assert.NotNull(Host.Find("AgeGatePrefab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void ForbiddenTouchSilencesTermsAndForParentsAndTermsOnTheMapAreLoggedAsMap()
        {
            using (var run = new GameRun())
            {
                AnswerAgeGate(0);
                int forParents = 0;
                Host.Get<GameForParentSignal>().AddListener(() => forParents++);
                // Dispatching this layer value silences both buttons: no for-parents signal fires
                // and no privacy click is logged.
                Host.Get<ForbidButtonUITouchSignal>().Dispatch((ButtonLayerType)1);
                Host.Tap("TermsOfUseButton");
                Host.Tap("ForParentButton");
                Assert.Equal(0, forParents);
                Assert.DoesNotContain("Privacy_Policy", run.Log);

                // Lifting the block with None and moving to the map makes the terms click log
                // under Map.
                Host.Get<ForbidButtonUITouchSignal>().Dispatch(ButtonLayerType.None);
                Host.Get<GameData>().CurSceneID = GameSceneID.Map;
                Host.Tap("TermsOfUseButton");
                Host.Tap("ForParentButton");
                Assert.Equal(1, forParents);
                Assert.Contains("Analytics: Map {Clicks=Privacy_Policy}", run.Log);
            }
        }

        [Fact]
        public void RateUsLaterAsksAgainNextTimeAndNeverShowClosesAtOnce()
        {
            using (var run = new GameRun())
            {
                Host.Get<GameShowRateUsSignal>().Dispatch();
                Host.Wait(0.5f);
                // Later closes the popup but leaves getCanRateus true, so the next request opens
                // it again.
                Host.Tap("RateUsLater");
                Host.Wait(1f);
                Assert.Null(Host.Find("RateUsPrefab(Clone)"));
                Assert.True(Host.Get<GameRecordStateModel>().getCanRateus());
                Host.Get<GameShowRateUsSignal>().Dispatch();
                Host.Wait(0.5f);
                Assert.NotNull(Host.Find("RateUsPrefab(Clone)"));
                Host.Tap("RateUsClose");
                Host.Wait(1f);

                int closes = 0;
                Host.Get<RateUsCloseSignal>().AddListener(() => closes++);
                ((RateUsService)Host.Get<IRateUsService>()).NeverShow = true;
                Host.Get<GameShowRateUsSignal>().Dispatch();
                Assert.Equal(1, closes);
                Host.Wait(0.5f);
                Assert.Null(Host.Find("RateUsPrefab(Clone)"));
                run.AssertClean();
            }
        }
    }
}
