using System.Collections.Generic;
using System.Linq;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The training room: its lock, the difficulty, the tips, the hats, the
    /// rotate, jump and balance games on the music's tap buttons, the score bar and the next
    /// scene.</summary>
    public class TrainingTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static float Bar { get { return Data.GetSceneValue(GameSceneID.TrainingRoom); } }

        /// <summary>Enters the room as a load button does; two shows done open it.</summary>
        static void Enter(bool unlocked)
        {
            Host.Tap("AgeGateOK");
            if (unlocked) Record.ShowCompleteTimes = 2;
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.TrainingRoom);
            Host.Wait(7f);
        }

        /// <summary>Picks the difficulty, closes the tips if they show, and waits out the
        /// count-down: the music starts.</summary>
        static void Start(string degree)
        {
            Assert.True(Host.Tap(degree));
            Host.Wait(1f);
            if (Host.Find("Tips/CloseButton") != null) Host.Tap("Tips/CloseButton");
            Host.Wait(3.5f);
        }

        static readonly HashSet<GameObject> s_Handled = new HashSet<GameObject>();

        /// <summary>The newest tap button not handled yet, waited for.</summary>
        static GameObject NextButton()
        {
            for (int i = 0; i < 200; i++)
            {
                GameObject button = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                    .LastOrDefault(g => g.name.StartsWith("Catwalk_Button_") && !s_Handled.Contains(g));
                Host.Wait(Engine.FrameTime); // a button takes touches from its first frame on
                if (button != null)
                {
                    s_Handled.Add(button);
                    return button;
                }
            }
            return null;
        }

        /// <summary>Taps the next tap button (each button of a pair) once its ring has closed to
        /// the given size.</summary>
        static GameObject TapButton(float ring = 0.5f)
        {
            GameObject button = NextButton();
            if (button == null) return null;
            foreach (Transform bg in button.GetComponentsInChildren<Transform>().Where(t => t.name == "Image - Button - BG").ToArray())
            {
                while (bg.localScale.x > ring) Host.Wait(Engine.FrameTime);
                Host.Tap(button.name + (bg.parent == button.transform ? "" : "/" + bg.parent.name) + "/Button");
            }
            return button;
        }

        /// <summary>Taps every button on the beat until the score bar is full, then lets the star
        /// popups close and the next button pop in.</summary>
        static void PlayToTheEnd()
        {
            for (int i = 0; i < 100 && Bar < 100f; i++)
                TapButton();
            for (int i = 0; i < 20 && Host.Find("FinishedStarPrefab(Clone)") != null; i++)
                Host.Wait(1f);
            Host.Wait(1f);
        }

        static bool Wears(string cloth) { return Host.Find("MainCharacter/" + cloth) != null; }

        [Fact]
        public void TheDifficultyStartsTheGamesTheHatIsPutOnAndTheEndLeadsToTheNextScene()
        {
            using (var run = new GameRun())
            {
                Enter(true);
                Assert.Contains("Modality: open UIPrefabs/TrainingSelectPrefab", run.Log);
                Assert.DoesNotContain("RankStorePrefab", run.Log);
                Start("Degree_Medium");
                Assert.Equal(Degree.Medium, Data.mcurSlectDegree);
                Assert.True(Record.GetBool("First_Guide_Train"));
                Assert.Null(Host.Find("TrainingSelectPrefab(Clone)"));
                Assert.NotNull(Host.Find("TrainingManager/opera_stage_music_02"));

                // The free hat goes on; a locked one sends to the store until All Items is bought,
                // then takes the first one's place.
                Host.Tap("training_hat_001");
                Host.Wait(0.5f);
                Assert.True(Wears("training_hat_001"));
                Host.Tap("training_hat_003");
                Host.Wait(0.5f);
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);
                GameRun.Buy(GameProductID.AllItems);
                Host.Get<RequestRefreshButtonRvSignal>().Dispatch();
                Host.Tap("training_hat_003");
                Host.Wait(0.5f);
                Assert.True(Wears("training_hat_003"));
                Assert.False(Wears("training_hat_001"));

                PlayToTheEnd();
                GameSceneID next = Host.Find("Next").GetComponent<GameLoadLevelButtonView>().targetSceneId;
                Assert.Contains(next, new[] { GameSceneID.HairSalon, GameSceneID.Clinic, GameSceneID.Spa });
                Assert.DoesNotContain(next, Data.readyToScenesList);
                Host.Tap("Next");
                Host.Wait(7f);
                Assert.Equal(next.ToString(), Engine.activeScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void ButtonsComeAtTheHitTimesTapsCountAndTheBalanceGameEndsTheSessionIntoTheRecordAndBar()
        {
            using (var run = new GameRun())
            {
                Enter(true);
                Start("Degree_Easy");
                // The first hit of the Easy song is at 2 s: its button comes 0.3 s before.
                AudioSource music = Host.Find("TrainingManager/opera_stage_music_01").GetComponent<AudioSource>();
                for (int i = 0; i < 100 && Host.Find("ButtonPanel").transform.childCount == 0; i++) Host.Wait(Engine.FrameTime);
                Assert.InRange(music.time, 1.7f, 1.7f + 2 * Engine.FrameTime);

                // Perfect: 80 for a single button, 50 for each of a pair.
                bool pair = TapButton().name == "Catwalk_Button_Double";
                int[] counts = pair ? new[] { 2, 100, 2 } : new[] { 1, 80, 1 };
                Assert.Equal(counts, new[] { Data.CombooNum, Data.ScoreNum, Data.PerfectNum });
                Host.Wait(1f);
                Assert.Equal(counts[1].ToString(), Host.Find("Score_num").GetComponent<Text>().text);
                Assert.Equal(counts[2].ToString(), Host.Find("Perfect_num").GetComponent<Text>().text);

                // A button left alone runs out: a miss ends the combo.
                NextButton();
                Host.Wait(2f);
                Assert.Equal(0, Data.CombooNum);
                Assert.Equal("0", Host.Find("Comboo_num").GetComponent<Text>().text);

                // Rotate, then jump (their views go), then balance, whose taps fill the bar.
                Host.Wait(40f);
                var manager = Host.Find("TrainingManager");
                Assert.Null(manager.GetComponent<GameRotateTrainingView>());
                Assert.Null(manager.GetComponent<GameJumpTrainingView>());
                Assert.True(Data.isTrainingBalance);
                Assert.Equal(0f, Bar);
                PlayToTheEnd();
                Assert.Equal(100f, Bar);
                Assert.Equal(1, Record.BalanceSceneTimes);
                Assert.Equal(1, Record.GetSceneComplteCount(GameSceneID.TrainingRoom));
                Assert.Contains(GameSceneID.TrainingRoom, Data.CompleteSceneData);

                // The session is over: no more buttons, and past the round's time no time-out.
                int score = Data.ScoreNum;
                Host.Wait(40f);
                Assert.Null(Host.Find("Catwalk_Button_One"));
                Assert.Equal(score, Data.ScoreNum);
                Assert.DoesNotContain("TrainingFinishedPrefab", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void ARoundLeftUntappedTimesOutIntoTheFinishedPanelWhoseAgainLoadsTheRoomAgain()
        {
            using (var run = new GameRun())
            {
                GameRun.Buy(GameProductID.FullVersion);
                Enter(false);
                Start("Degree_Easy");
                Host.Wait(121f);
                Assert.True(Host.Find("TimeOut").activeSelf);
                Host.Wait(2f);
                Assert.Contains("Modality: open UIPrefabs/TrainingFinishedPrefab", run.Log);
                Assert.True(Host.Tap("TrainingAgain"));
                Host.Wait(7f);
                Assert.Equal("TrainingRoom", Engine.activeScene);
                Assert.Null(Host.Find("TrainingFinishedPrefab(Clone)"));
                Assert.NotNull(Host.Find("TrainingSelectPrefab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void LockedTheRoomOffersTheRankStoreClosedUnboughtItGoesBackAndTheFullVersionOpensIt()
        {
            using (var run = new GameRun())
            {
                Enter(false);
                Assert.Contains("Modality: open UIPrefabs/RankStorePrefab", run.Log);
                Assert.Equal(4, Data.rankStoreLimitIndex);
                Assert.DoesNotContain("TrainingSelectPrefab", run.Log);
                Host.Tap("RankStore/CloseButton");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);

                // Bought in the room, the store closes onto the difficulties, without the tips.
                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.TrainingRoom);
                Host.Wait(7f);
                Host.Tap("RankStore/FullVersion");
                GameRun.Buy(GameProductID.FullVersion); // paid while the store asks
                Host.Wait(1f);
                Assert.Null(Host.Find("RankStorePrefab(Clone)"));
                Assert.NotNull(Host.Find("TrainingSelectPrefab(Clone)"));
                Host.Tap("Degree_Hard");
                Host.Wait(2f);
                Assert.DoesNotContain("TrainingTips", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheRingsSizeGradesATapAndTheTipsShowOnlyOnTheFirstVisit()
        {
            using (var run = new GameRun())
            {
                Record.SetData("First_Guide_Train", true);
                Enter(true);
                Assert.True(Host.Tap("Degree_Easy")); // these buttons come in the count-down, before the beats'
                Host.Wait(1f);

                // Early (the ring still wide) is good, a little later cool, half closed perfect.
                foreach (float ring in new[] { 1f, 0.8f, 0.5f })
                {
                    Data.mGenerButtonSignal.Dispatch(ButtonType.One, 0.833f);
                    TapButton(ring);
                }
                Assert.Equal(new[] { 3, 60 + 70 + 80, 1 }, new[] { Data.CombooNum, Data.ScoreNum, Data.PerfectNum });

                // A pair scores each of its buttons: 50 for perfect.
                Data.mGenerButtonSignal.Dispatch(ButtonType.Double, 0.833f);
                TapButton(0.5f);
                Assert.Equal(new[] { 5, 310, 3 }, new[] { Data.CombooNum, Data.ScoreNum, Data.PerfectNum });

                Host.Wait(2f);
                Assert.DoesNotContain("TrainingTips", run.Log);
                Assert.NotNull(Host.Find("TrainingManager/opera_stage_music_01"));
                run.AssertClean();
            }
        }

        [Fact]
        public void OnHardThePairsTurnSingleInTheCrazyTimeAndAtMaxStarsTheNextSceneIsTheShow()
        {
            using (var run = new GameRun())
            {
                Record.SetData("First_Guide_Train", true);
                Enter(true);
                Start("Degree_Hard");
                Host.Wait(25f);
                foreach (var button in Object.FindObjectsOfType<DanceSceneDoubleButton>()) Object.Destroy(button.gameObject);
                Data.mGenerButtonSignal.Dispatch(ButtonType.Double, 0.833f);
                Host.Wait(Engine.FrameTime);
                Assert.Null(Host.Find("Catwalk_Button_Double"));

                Record.currentStar = Record.maxStar;
                Data.OpenBubbleAni.Dispatch();
                Assert.Equal(GameSceneID.Dance, Host.Find("Next").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                Assert.Equal("To the show!", Host.Find("NextText").GetComponent<Text>().text);
                Assert.Equal(3, Data.readyToScenesList.Count);
                run.AssertClean();
            }
        }
    }
}
