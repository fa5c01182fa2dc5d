/*
 * Drives the scene completion that the activity scenes share, using the salon as the host scene.
 * Coins dispatches the star signal and waits. OpenPopup sets the current scene before it adds the
 * finished-star modal, and ShowPopup also waits until that modal has closed. Each test runs inside
 * a GameRun and, except where it sets record fields first, begins by entering the salon. Progress
 * is read back through GameData and GameRecordStateModel, which the static properties fetch from
 * Host on every read. Record fields that the popup uses are set before the popup opens, because it
 * reads them when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The completion that the activity scenes share, in the hair salon: coins fill
    /// the score bar, a full bar asks for the gift, the star and skill popup raises the skill and
    /// the stars, then the next button and the thought bubble show.</summary>
    public class CompletionTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        /// <summary>
        /// The salon's score in points; in these tests it rises from 0 and stops at 100 once the
        /// bar is full.
        /// </summary>
        static float Score { get { return Data.GetSceneValue(GameSceneID.HairSalon); } }

        /// <summary>
        /// Unity names an instantiated prefab with a "(Clone)" suffix, so finding this name tells
        /// whether the popup is open.
        /// </summary>
        const string Popup = "FinishedStarPrefab(Clone)";

        /// <summary>Coins worth the value between them, as a finished step gives.</summary>
        static void Coins(int count, int value, float wait = 5f)
        {
            // The value is spread over the coins: Coins(5, 60) gives 12 per coin, which the first
            // test records as 12, 24, 36, 48, 60.
            Host.Get<GenerateStarSingal>().Dispatch(count, value);
            // The default five seconds lets the coins land and the bar fill before anything is
            // asserted.
            Host.Wait(wait);
        }

        /// <summary>The popup as a finished scene opens it.</summary>
        static void OpenPopup(GameSceneID scene)
        {
            // Set before the modal is added, so the popup raises the skill and stars of this scene
            // and not of the salon.
            Data.CurSceneID = scene;
            Host.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab", IModalMaskType.NonMasked), true, false);
        }

        /// <summary>The popup opened, waited for until it closes.</summary>
        static void ShowPopup(GameSceneID scene)
        {
            OpenPopup(scene);
            // Eight seconds covers the popup's whole run, so callers check a settled record once
            // it is asserted gone.
            Host.Wait(8f);
            Assert.Null(Host.Find(Popup));
        }

        [Fact]
        public void PointsClimbToAHundredThenTheGiftTheStarAndSkillPopupTheNextButtonAndTheBubble()
        {
            using (var run = new GameRun())
            {
                HairSalonTests.EnterSalon();
                var scores = new List<int>();
                var gifts = new List<GameSceneID>();
                int giftGold = 0;
                // The listeners keep every score step, every scene that asks for a gift, and each
                // arrival of gift gold, in order.
                Host.Get<ProgressBarScoreSignal>().AddListener(scores.Add);
                Host.Get<GameRequestGiftSignal>().AddListener(gifts.Add);
                Host.Get<GiftGoldMoveFinishSignal>().AddListener(() => giftGold++);
                // The bar starts empty on entering the salon.
                Assert.Equal("0/100", Host.Find("Score").GetComponent<Text>().text);

                Coins(5, 60);
                Assert.Equal(60f, Score);
                Assert.Equal("60/100", Host.Find("Score").GetComponent<Text>().text);
                // fillAmount is score / 100, here 60 / 100 = 0.6, compared to three decimals.
                Assert.Equal(0.6f, Host.Find("Bar").GetComponent<Image>().fillAmount, 3);
                Assert.Equal(new[] { 12, 24, 36, 48, 60 }, scores);
                Assert.Empty(gifts);

                // Another 60 would make 120, but the score stops at 100. The shorter wait catches
                // the full-bar effect while it still shows.
                Coins(5, 60, 4f);
                Assert.Equal(100f, Score);
                Assert.Equal("100/100", Host.Find("Score").GetComponent<Text>().text);
                Assert.True(Host.Find("FullEffect").activeSelf); // for two seconds
                // One more second lets the gift request, the gift gold and the completion count
                // land while the popup is still open and Next is not yet shown.
                Host.Wait(1f);
                Assert.Equal(new[] { GameSceneID.HairSalon }, gifts);
                Assert.Equal(1, giftGold);
                Assert.Equal(1, Record.GetSceneComplteCount(GameSceneID.HairSalon));
                Assert.Contains(GameSceneID.HairSalon, Data.CompleteSceneData);
                Assert.Contains(GameSceneID.HairSalon, Data.sceneIdList);
                Assert.NotNull(Host.Find(Popup));
                Assert.Null(Host.Find("Next"));

                // Once the popup closes, the record holds one star and style level 1 at half
                // progress, which the analytics log writes as Skill_50.
                Host.Wait(8f);
                Assert.Null(Host.Find(Popup));
                Assert.Equal(1, Record.currentStar);
                Assert.Equal(1, Record.styleLevel);
                Assert.Equal(0.5f, Record.styleProgress, 3);
                Assert.Contains("Analytics: Skills_Progress {Style=Level_1_Skill_50}", run.Log);
                // A first visit (the show not entered yet): the show tip stands for the bubble,
                // and the guide's arrow points at the next button, which leads to the spa.
                Assert.True(Host.Find("Next").activeSelf);
                Assert.True(Host.Find("BubbleShowTip").activeSelf);
                Assert.True(Host.Find("BubbleShowTip/gray").GetComponent<Image>().enabled);
                Assert.NotNull(Host.Find("nextguide"));
                // Tapping Next and waiting seven seconds loads the spa.
                Host.Tap("Next");
                Host.Wait(7f);
                Assert.Equal("Spa", Engine.activeScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void AFullBarTakesNoMorePointsAndAsksForItsGiftOnce()
        {
            using (var run = new GameRun())
            {
                HairSalonTests.EnterSalon();
                int gifts = 0;
                Host.Get<GameRequestGiftSignal>().AddListener(id => gifts++);
                // Total 95 + 2 × 16 = 127, capped at 100: the bar fills on the second call.
                Coins(1, 95, 3f);
                Coins(2, 16, 4f);
                Assert.Equal(100f, Score);
                // Ten more points on a full bar leave the score at 100 and ask for no second gift.
                Coins(1, 10, 3f);
                Assert.Equal(100f, Score);
                Assert.Equal("100/100", Host.Find("Score").GetComponent<Text>().text);
                Assert.Equal(1, gifts);
                Assert.Equal(1, Record.GetSceneComplteCount(GameSceneID.HairSalon));
                // Exactly one log line opens the popup, although coins kept coming after the bar
                // filled.
                Assert.Equal(1, run.Log.Split('\n').Count(l => l.Contains("open UIPrefabs/FinishedStarPrefab")));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheSameCompletionAskedTwiceWhileItsPopupShowsGivesOneGift()
        {
            using (var run = new GameRun())
            {
                // The training room's score bar and its game both ask in the same frame.
                HairSalonTests.EnterSalon();
                // Two dispatches back to back stand for both askers in one frame; only one popup
                // open is logged.
                Host.Get<GameRequestGiftSignal>().Dispatch(GameSceneID.TrainingRoom);
                Host.Get<GameRequestGiftSignal>().Dispatch(GameSceneID.TrainingRoom);
                Assert.Equal(1, run.Log.Split('\n').Count(l => l.Contains("open UIPrefabs/FinishedStarPrefab")));
            }
        }

        [Fact]
        public void ThePopupRaisesTheScenesSkillByItsLevelAndDifficultyAndCapsTheStars()
        {
            using (var run = new GameRun())
            {
                HairSalonTests.EnterSalon();
                // Stars already at their maximum, so the popup can be seen not to raise
                // currentStar past maxStar.
                Record.maxStar = 2;
                Record.currentStar = 2;

                // The clinic on hard: 0.5 at level 1, times 1.5; past 1 a level is gained.
                Data.mcurSlectDegree = Degree.Hard;
                // The gain is 0.5 × 1.5 = 0.75, and 0.5 + 0.75 = 1.25, so the level goes from 1 to
                // 2 with 0.25 left over.
                Record.fitnessProgress = 0.5f;
                ShowPopup(GameSceneID.Clinic);
                Assert.Equal(2, Record.fitnessLevel);
                Assert.Equal(0.25f, Record.fitnessProgress, 3);
                Assert.Equal(2, Record.currentStar);

                // Style at level 5 gains 0.3.
                Record.styleLevel = 5;
                // The log writes the gain as a percent, 30, next to the level.
                ShowPopup(GameSceneID.HairSalon);
                Assert.Equal(0.3f, Record.styleProgress, 3);
                Assert.Contains("Analytics: Skills_Progress {Style=Level_5_Skill_30}", run.Log);

                // The show gives no star: its icon alone flies, the scene's star is hidden while it
                // flies and shown again after, and from level 8 the gain stays at 0.15.
                Record.currentStar = 1;
                Record.danceLevel = 9;
                // OpenPopup rather than ShowPopup, so the scene's star icon can be checked
                // mid-flight after one second.
                OpenPopup(GameSceneID.Show);
                Host.Wait(1f);
                // A zero scale means the scene's star icon is hidden while the show icon flies.
                Assert.Equal(Vector3.zero, Host.Find("statesIcon").transform.localScale);
                Host.Wait(7f);
                Assert.Null(Host.Find(Popup));
                Assert.Equal(0.15f, Record.danceProgress, 3);
                // currentStar stays at 1, because the show gives no star.
                Assert.Equal(1, Record.currentStar);
                Assert.Equal(Vector3.one, Host.Find("statesIcon").transform.localScale);
                run.AssertClean();
            }
        }

        [Fact]
        public void AfterTheGuideTheSkillTipShowsOnceAndThePopupWaitsForItsShield()
        {
            using (var run = new GameRun())
            {
                // Marking the guide finished is what lets the skill tip show.
                Record.curGuideIndex = Data.GuideNum;
                HairSalonTests.EnterSalon();
                // Eleven seconds is longer than the eight a popup otherwise needs, yet the popup
                // stays open behind the shield.
                Coins(1, 100, 11f);
                Assert.NotNull(Host.Find(Popup));
                Assert.True(Host.Find("Shield").activeSelf);
                Assert.Equal(Vector3.one, Host.Find(Popup + "/FeedTipHand").transform.localScale); // on the skill's bar
                Assert.Equal(GameLocalization.Get("txt_tip_skill"), Host.Find("TipRight/TextParent/Text").GetComponent<Text>().text);
                Assert.True(Host.Get<GameMainController>().TipDialogIsShow);
                // The saved key is what keeps the skill tip from showing a second time.
                Assert.True(Record.HasKey("SkillTipDialogKey"));

                // Two more seconds pass and the popup still waits for the shield.
                Host.Wait(2f);
                Assert.NotNull(Host.Find(Popup));
                // A tap on the shield closes the popup and the tip dialog within three seconds.
                Host.Tap("Shield");
                Host.Wait(3f);
                Assert.Null(Host.Find(Popup));
                Assert.Null(Host.Find("TipDialog"));
                Assert.True(Host.Find("Next").activeSelf);
                // With the guide finished, no arrow points at Next.
                Assert.Null(Host.Find("nextguide"));
                run.AssertClean();
            }
        }

        [Fact]
        public void ForAReturningPlayerTheBubbleLoopsHidesOnRequestAndLeadsToTheShowOnceTheStarsAreFull()
        {
            using (var run = new GameRun())
            {
                // Guide finished, show already entered and stars full: the conditions of a
                // returning player.
                Record.curGuideIndex = Data.GuideNum;
                Record.SetFirstEnteredScene(GameSceneID.Show);
                Record.currentStar = Record.maxStar;
                HairSalonTests.EnterSalon();
                // Starts the bubble animation directly instead of finishing a scene.
                Data.OpenBubbleAni.Dispatch();
                Host.Wait(1f);
                Assert.True(Host.Find("BubbleBg").activeSelf);
                // The show tip is not used once the show has been entered.
                Assert.Null(Host.Find("BubbleShowTip"));
                Assert.Equal(GameSceneID.Show, Host.Find("BubbleBg").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                // Next leads to the hub, while the bubble leads to the show.
                Assert.Equal(GameSceneID.MainScene, Host.Find("Next").GetComponent<GameLoadLevelButtonView>().targetSceneId);

                // Shown about ten seconds, then away for twenty.
                Host.Wait(10f);
                Assert.Null(Host.Find("BubbleBg"));
                Host.Wait(20f);
                Assert.NotNull(Host.Find("BubbleBg"));

                // Hiding takes effect at once, without waiting for the loop.
                Data.HideBubbleSignal.Dispatch();
                Assert.Null(Host.Find("BubbleBg"));
                // 31 seconds is longer than one 30-second show-and-hide cycle, and the bubble
                // stays hidden.
                Host.Wait(31f);
                Assert.Null(Host.Find("BubbleBg"));
                Data.ReshowBubbleSignal.Dispatch();
                Host.Wait(1f);
                Assert.NotNull(Host.Find("BubbleBg"));

                // Tapping the bubble loads the show within seven seconds.
                Host.Tap("BubbleBg");
                Host.Wait(7f);
                Assert.Equal("Show", Engine.activeScene);
                run.AssertClean();
            }
        }
    }
}
