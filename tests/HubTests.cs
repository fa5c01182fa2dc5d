/*
 * Drives the hub scene, "MainScene", and checks the activity panel, the star progress bar, the
 * stage door and the tutorial guide. Tests that are not about the guide call GameRun.EndGuide
 * first; the others start the guide from the beginning or set Record.curGuideIndex to a later
 * step. A finished scene is simulated by raising Record.currentStar and calling
 * GameData.AddCompleteScene before the hub opens again; the hub then moves the star into the
 * record and opens the door. Results are read from the scene's objects, from record fields and
 * from the analytics and sound lines collected in run.Log.
 */
using System.Collections.Generic;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>In the hub: the activity panel, the stars of finished scenes, the stage
    /// door, and the tutorial's guide, tip bubbles and tip hands, as the hub's manager leads them.</summary>
    public class HubTests
    {
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        /// <summary>
        /// A guide step marks the activity to pick with a white title and greys the others, whose
        /// red channel is 0.5.
        /// </summary>
        static Color TitleColor(string activity) { return Host.Find(activity + "/title_bg").GetComponent<Image>().color; }

        [Fact]
        public void TheActivitiesButtonOpensThePanelWithItsLocksAndTheBackButtonClosesIt()
        {
            using (var run = new GameRun())
            {
                // Ending the guide first lets the panel open on a tap instead of through the
                // tutorial.
                GameRun.EndGuide();
                Host.Open("MainScene");
                Assert.Null(Host.Find("Dress/title_bg"));
                Host.Tap("ActivitiesButton");
                Host.Wait(3f);
                Assert.NotNull(Host.Find("Dress/title_bg"));
                Assert.NotNull(Host.Find("Spa/lock")); // not bought
                Assert.Null(Host.Find("Dress/lock"));
                Assert.NotNull(Host.Find("TrainingRoom/rankLock")); // no full version, no two shows yet
                // Input is still enabled once the panel has opened.
                Assert.True(UnityEngine.EventSystems.EventSystem.current.enabled);
                // The start line of the timed event is matched whole; the end line below is
                // matched only up to "timed end, ", since a duration follows it.
                Assert.Contains("Analytics: Activity Selection_duration_unlocked {} (timed start)", run.Log);

                Host.Tap("ActivityBackButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("Dress/title_bg"));
                Assert.Null(Host.Find("ActivityBackButton"));
                Assert.Contains("Analytics: Activity Selection_duration_unlocked {} (timed end, ", run.Log);
                // The panel opens again after it has been closed.
                Host.Tap("ActivitiesButton"); // and again
                Host.Wait(3f);
                Assert.NotNull(Host.Find("Dress/title_bg"));
                run.AssertClean();
            }
        }

        [Fact]
        public void StarsFlyForFinishedScenesIntoTheRecordAndTheBarOpensTheDoorWhichTheShowsSpendingCloses()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide();
                var data = Host.Get<GameData>();
                // With a maximum of 3 stars and 2 already earned, the star from Dress makes the
                // bar read "3/3".
                Record.maxStar = 3;
                Record.currentStar = 2;
                Host.Open("MainScene");
                Record.SetFirstEnteredScene(GameSceneID.Dress, false); // a visit after the first
                Host.Open("Dress"); // where the star is earned
                // The star that Dress would earn is simulated by raising currentStar and listing
                // Dress as completed before going back.
                Record.currentStar = 3;
                data.AddCompleteScene(GameSceneID.Dress);
                Host.Open("MainScene");
                Assert.NotNull(Host.Find("Door/PlayShowGrayButton")); // until the star lands
                Assert.Null(Host.Find("Door/PlayShowButton"));

                Host.Wait(5f); // the panel opens and the star flies
                Assert.Equal(1, Record.GetEnterSceneStarNum(GameSceneID.Dress));
                // Once the star lands it is counted for Dress, the pending completed list is
                // emptied and Dress moves to haveCompleteData.
                Assert.Empty(data.CompleteSceneData);
                Assert.Contains(GameSceneID.Dress, data.haveCompleteData);
                Assert.Equal("3/3", Host.Find("ProgressBar/Count").GetComponent<Text>().text);
                Assert.Contains("Analytics: Show_Scene_Progress_After_1st_Time_Flow {3=DU}", run.Log);
                Assert.Contains("Analytics: Show_Scene_Unlocked_After_1st_Time_Flow {Count=1}", run.Log);
                // While the panel is still open the door stays grey, even with all stars in.
                Assert.Null(Host.Find("Door/PlayShowButton"));

                // Closing the panel opens the door, plays the sound logged as "Sound Main: 7.14"
                // and points the door at crew selection; the door stays open when the hub is
                // reloaded.
                Host.Tap("ActivityBackButton");
                Host.Wait(2f);
                Assert.NotNull(Host.Find("Door/PlayShowButton"));
                Assert.Null(Host.Find("Door/PlayShowGrayButton"));
                Assert.Contains("Sound Main: 7.14", run.Log);
                Assert.Equal(GameSceneID.SelectCrew, Host.Find("Door/PlayShowButton").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                Host.Open("MainScene");
                Assert.NotNull(Host.Find("Door/PlayShowButton"));

                // With the stars spent the door turns grey again, and both the star count and the
                // bar drop to 0.
                Record.currentStar = 0; // as the show spends them
                Host.Open("MainScene");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("Door/PlayShowGrayButton"));
                Assert.Equal(0, data.mCurGetStarNum);
                Assert.Equal("0/3", Host.Find("ProgressBar/Count").GetComponent<Text>().text);
                run.AssertClean();
            }
        }

        [Fact]
        public void AnActivityUnlocksOnceWithItsAnimationAndTheTrainingRoomAfterTwoShows()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide();
                // Buying Spa and having two shows finished unlock Spa and the training room at the
                // same time.
                GameRun.Buy(GameProductID.Spa);
                Record.ShowCompleteTimes = 2;
                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                Host.Wait(4f);
                Assert.Null(Host.Find("Spa/lock"));
                Assert.Null(Host.Find("TrainingRoom/rankLock"));
                // Both are added to the record's animation list, which keeps their unlock from
                // playing again on the next visit.
                Assert.Contains(GameSceneID.Spa, Record.recordListOfAnim);
                Assert.Contains(GameSceneID.TrainingRoom, Record.recordListOfAnim);
                Assert.True(Record.NeedShowTrainGuide);
                Assert.NotNull(Host.Find("TrainingRoom/guide"));
                // The clinic stays locked, since nothing in this test unlocks it.
                Assert.NotNull(Host.Find("Clinic/lock"));

                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                // The short wait checks that the lock is already gone when the panel opens, with
                // no unlock shown again.
                Host.Wait(0.5f);
                Assert.Null(Host.Find("Spa/lock")); // the unlock is not shown again
                run.AssertClean();
            }
        }

        [Fact]
        public void TheGuideOpensThePanelForDressThenAfterItsStarForDanceWithTheOthersGrey()
        {
            using (var run = new GameRun())
            {
                // The guide has not been ended here, so the hub starts it at step 0.
                Host.Open("MainScene");
                Assert.Null(Host.Find("RankButton")); // hidden until the guide is over
                Host.Wait(2f);
                Assert.Equal(GameLocalization.Get("txt_guide_0_mentor"), Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.StartsWith("Welcome", Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.NotNull(Host.Find("GuideMask"));
                // Dismissing the mentor's dialog removes the mask and opens the panel with only
                // Dress picked out.
                Host.Tap("guidebut");
                Host.Wait(3f);
                Assert.Null(Host.Find("GuideHand"));
                Assert.Null(Host.Find("GuideMask"));
                Assert.Equal(Color.white, TitleColor("Dress"));
                Assert.Equal(0.5f, TitleColor("MakeUp").r);
                Assert.Null(Host.Find("ActivityBackButton")); // no way back during the guide
                Host.Tap("Dress/title_bg");
                Host.Wait(8f);
                Assert.Equal("Dress", Engine.activeScene);
                // Entering Dress moves the guide on to step 1.
                Assert.Equal(1, Record.curGuideIndex);

                Host.Open("MainScene"); // back with the star of the dress-up
                // The wait lets the Dress star land before step 1's dialog is read.
                Host.Wait(5f);
                Assert.Equal(1, Record.GetEnterSceneStarNum(GameSceneID.Dress));
                Assert.Equal(GameLocalization.Get("txt_guide_1_mentor"), Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.Equal(Color.white, TitleColor("Dance"));
                Assert.Equal(0.5f, TitleColor("Dress").r);
                // At step 1 the dialog is dismissed and the now white Dance title is tapped, which
                // leads into the dance scene.
                Host.Tap("guidebut");
                Host.Tap("Dance/title_bg");
                Host.Wait(8f);
                Assert.Equal("Dance", Engine.activeScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheLastStarOpensTheDoorToTheCrewWhoseChoiceLeadsBackThroughItToTheFirstShow()
        {
            using (var run = new GameRun())
            {
                // The hub is visited once with 1 star. The test then leaves for the empty scene
                // and sets the state a finished dance leaves: guide step 2, 2 stars and Dance
                // completed.
                Record.currentStar = 1;
                Host.Open("MainScene");
                Host.Open("Empty");
                Record.curGuideIndex = 2; // the dance is saved, with its star
                Record.currentStar = 2;
                Host.Get<GameData>().AddCompleteScene(GameSceneID.Dance);
                Host.Open("MainScene");
                // The door is not open yet; the wait lets the star land, the panel close and guide
                // step 2 start.
                Assert.Null(Host.Find("Door/PlayShowButton"));
                Host.Wait(6f);
                Assert.Contains("Sound Main: 7.14", run.Log);
                Assert.Null(Host.Find("Dance/title_bg")); // the panel closed for the door
                Assert.Equal(GameLocalization.Get("txt_guide_2_mentor"), Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.NotNull(Host.Find("GuideTouchImage"));
                // The door first leads to crew selection. Choosing a crew returns to the hub with
                // the guide's touch image up again, and the door then starts the show at its stage
                // design step.
                Host.Tap("PlayShowButton");
                Host.Wait(8f);
                Assert.Equal("SelectCrew", Engine.activeScene);
                Host.Tap("Select");
                Host.Wait(8f);
                Assert.Equal("MainScene", Engine.activeScene);
                Host.Wait(2f);
                Assert.NotNull(Host.Find("GuideTouchImage"));
                Host.Tap("PlayShowButton");
                Host.Wait(8f);
                Assert.Equal("Show", Engine.activeScene);
                Assert.Equal(DanceStep.DesignStage, Host.Get<GameData>().curDanceStep);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void AfterTheFirstShowTheGuidesLastStepsEndItAndRevealTheHubsButtons()
        {
            using (var run = new GameRun())
            {
                // The test starts from step 3, the guide's state after the first show.
                Record.curGuideIndex = 3;
                Host.Open("MainScene");
                Host.Wait(2f);
                Assert.Equal(GameLocalization.Get("txt_guide_3_mentor"), Host.Find("dialog_text").GetComponent<Text>().text);
                Host.Tap("guidebut");
                Host.Wait(2f);
                // One tap moves the guide from step 3 to step 4.
                Assert.Equal(4, Record.curGuideIndex);
                Host.Tap("guidebut");
                Host.Wait(4f);
                Assert.NotNull(Host.Find("MakeUp/title_bg"));
                Assert.Equal(Color.white, TitleColor("MakeUp"));
                // With the MakeUp panel open at this step, the rank button is still hidden.
                Assert.Null(Host.Find("RankButton"));
                Host.Tap("guidebut");
                Host.Wait(3f);
                Assert.Null(Host.Find("MakeUp/title_bg"));
                // The next tap closes the panel and shows the rank, more-apps and parents buttons.
                Assert.NotNull(Host.Find("RankButton"));
                Assert.NotNull(Host.Find("ButtonMoreApps"));
                Assert.NotNull(Host.Find("Button - ForParent"));
                // The guide is over only after the last tap, which also removes the mask.
                Assert.False(Host.Get<GameMainController>().GuideOver);
                Host.Tap("guidebut");
                Assert.True(Host.Get<GameMainController>().GuideOver);
                Assert.Null(Host.Find("GuideMask"));
                Host.Wait(1f);
                // Both buttons react to a tap, and each logs its location as shown and closed.
                Assert.True(Host.Tap("Button - ForParent"));
                Assert.Contains("Location ForParents: shown and closed", run.Log);
                Assert.True(Host.Tap("ButtonMoreApps"));
                Assert.Contains("Location MoreApps: shown and closed", run.Log);
                Host.Tap("ActivitiesButton");
                Host.Wait(3f);
                // After the guide the panel has its back button again.
                Assert.NotNull(Host.Find("ActivityBackButton"));
                run.AssertClean();
            }
        }

        [Fact]
        public void ATipBubbleShowsItsHandLaterAndGoesOnATouchAndATipHandMovesForItsIndexOnly()
        {
            using (var run = new GameRun())
            {
                Host.Open("MainScene");
                // With 1 as its second argument, the bubble shows on the right, at x 0.
                GameMainController.Instance.showOrHideTipDialogSignal.Dispatch("Try the dress!", 1);
                Host.Wait(1f);
                Assert.Equal("Try the dress!", Host.Find("TipRight/TextParent/Text").GetComponent<Text>().text);
                Assert.Equal(0f, Host.Find("TipRight").transform.localPosition.x);
                Assert.Null(Host.Find("TipRight/TipHandParent/TipHand"));
                // The hand is not there after 1 second but appears by 5 seconds.
                Host.Wait(4f);
                Assert.NotNull(Host.Find("TipRight/TipHandParent/TipHand"));
                // A tap elsewhere removes the whole tip dialog.
                Host.Tap("ActivitiesButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("TipDialog"));

                var data = Host.Get<GameData>();
                var finished = new List<int>();
                // Each finished signal adds its index to the list.
                data.feedTipHandFinishedSignal.AddListener(finished.Add);
                Vector3[] path = { new Vector3(10, 20, 0), new Vector3(100, 20, 0) };
                // Dispatched with index 1, the hand keeps scale zero; index 0 shows it at full
                // scale.
                data.showFeedTipHandSignal.Dispatch(1, true, path);
                Assert.Equal(Vector3.zero, Host.Find("FeedTipHand").transform.localScale);
                data.showFeedTipHandSignal.Dispatch(0, true, path);
                Assert.Equal(Vector3.one, Host.Find("FeedTipHand").transform.localScale);
                Host.Wait(0.5f);
                // Half a second in, the hand has moved along the path past its first point at x
                // 10.
                Assert.True(Host.Find("FeedTipHand").transform.localPosition.x > 10);
                Host.Wait(3f);
                // When the path ends, the finished signal fires once with index 0 and the hand
                // shrinks to zero.
                Assert.Equal(new[] { 0 }, finished);
                Assert.Equal(Vector3.zero, Host.Find("FeedTipHand").transform.localScale);
                run.AssertClean();
            }
        }
    }
}
