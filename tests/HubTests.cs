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
    /// <summary>J18 and J19 in the hub: the activity panel, the stars of finished scenes, the stage
    /// door, and the tutorial's guide, tip bubbles and tip hands. The hub's own manager is not in
    /// the game's files: where it calls the hub's views, the tests call them as it would.</summary>
    public class HubTests
    {
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static MainSceneUIControl HubUI { get { return Host.Find("MainSceneUI").GetComponent<MainSceneUIControl>(); } }

        static Color TitleColor(string activity) { return Host.Find(activity + "/title_bg").GetComponent<Image>().color; }

        [Fact]
        public void TheActivitiesButtonOpensThePanelWithItsLocksAndTheBackButtonClosesIt()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide();
                var parts = new List<GameSceneID>();
                Host.Get<GameData>().ChangeMainSceneIdSignal.AddListener(parts.Add);
                Host.Open("MainScene");
                Assert.Null(Host.Find("Dress/title_bg"));
                Host.Tap("ActivitiesButton");
                Host.Wait(3f);
                Assert.Equal(new[] { GameSceneID.Activity_Selection }, parts);
                Assert.NotNull(Host.Find("Dress/title_bg"));
                Assert.NotNull(Host.Find("Spa/lock")); // not bought
                Assert.Null(Host.Find("Dress/lock"));
                Assert.NotNull(Host.Find("TrainingRoom/rankLock")); // no full version, no two shows yet
                Assert.True(UnityEngine.EventSystems.EventSystem.current.enabled);

                Host.Tap("ActivityBackButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("Dress/title_bg"));
                Assert.Null(Host.Find("ActivityBackButton"));
                run.AssertClean();
            }
        }

        [Fact]
        public void StarsFlyForFinishedScenesIntoTheRecordAndTheDoorOpensOnceTheStarsAreFull()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide();
                var data = Host.Get<GameData>();
                Record.maxStar = 3;
                Record.currentStar = 1;
                Host.Open("MainScene");
                Record.SetFirstEnteredScene(GameSceneID.Dress, false); // a visit after the first
                Host.Open("Dress"); // where the star is earned
                Record.currentStar = 2;
                data.AddCompleteScene(GameSceneID.Dress);
                Host.Open("MainScene");
                Assert.NotNull(Host.Find("Door/PlayShowGrayButton"));
                Assert.Null(Host.Find("Door/PlayShowButton"));

                MainSceneUIControl ui = HubUI; // the hub flies the stars once the panel is open
                ui.OnEnterPanelAnimOverCallbackOnce = () => ui.StartCoroutine(ui.showGetStar());
                Host.Tap("ActivitiesButton");
                Host.Wait(5f);
                Assert.Equal(1, Record.GetEnterSceneStarNum(GameSceneID.Dress));
                Assert.Empty(data.CompleteSceneData);
                Assert.Contains(GameSceneID.Dress, data.haveCompleteData);
                Assert.Equal(2, data.mCurGetStarNum);
                Assert.Equal("2/3", Host.Find("ProgressBar/progressNum").GetComponent<Text>().text);
                Assert.Contains("Analytics: Show_Scene_Progress_After_1st_Time_Flow {2=DU}", run.Log);

                Host.Get<CloseOrOpenDoor>().Dispatch(true);
                Host.Wait(2f);
                Assert.NotNull(Host.Find("Door/PlayShowButton"));
                Assert.Null(Host.Find("Door/PlayShowGrayButton"));
                Assert.Equal(3, Record.currentStar);
                Assert.Contains("Sound Main: 7.14", run.Log);
                Host.Open("MainScene");
                Assert.NotNull(Host.Find("Door/PlayShowButton"));
                run.AssertClean();
            }
        }

        [Fact]
        public void AnActivityUnlocksOnceWithItsAnimationAndTheTrainingRoomAfterTwoShows()
        {
            using (var run = new GameRun())
            {
                GameRun.EndGuide();
                GameRun.Buy(GameProductID.Spa);
                Record.ShowCompleteTimes = 2;
                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                Host.Wait(4f);
                Assert.Null(Host.Find("Spa/lock"));
                Assert.Null(Host.Find("TrainingRoom/rankLock"));
                Assert.Contains(GameSceneID.Spa, Record.recordListOfAnim);
                Assert.Contains(GameSceneID.TrainingRoom, Record.recordListOfAnim);
                Assert.True(Record.NeedShowTrainGuide);
                Assert.NotNull(Host.Find("TrainingRoom/guide"));
                Assert.NotNull(Host.Find("Clinic/lock"));

                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                Host.Wait(0.5f);
                Assert.Null(Host.Find("Spa/lock")); // the unlock is not shown again
                run.AssertClean();
            }
        }

        [Fact]
        public void TheGuideShowsTheRecordsStepWhoseLastRevealsTheHubsButtons()
        {
            using (var run = new GameRun())
            {
                Host.Open("MainScene");
                Assert.Null(Host.Find("RankButton")); // hidden until the guide is over
                var guide = Host.Find("GuideSystem").GetComponent<GuideSystemControl>();
                int touches = 0;
                guide.OnTargetBtnTouch = () => touches++;
                guide.ShowGuide();
                Host.Wait(1.5f);
                Assert.Equal(GameLocalization.Get("txt_guide_0_mentor"), Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.StartsWith("Welcome", Host.Find("dialog_text").GetComponent<Text>().text);
                Assert.NotNull(Host.Find("GuideHand"));
                Assert.NotNull(Host.Find("GuideMask"));

                Host.Tap("guidebut");
                Assert.Equal(1, touches);
                Assert.Null(Host.Find("GuideHand"));

                Record.curGuideIndex = 6;
                guide.ShowGuide();
                Host.Wait(1.5f);
                Assert.NotNull(Host.Find("GuideHand"));
                Assert.NotNull(Host.Find("RankButton"));
                Assert.NotNull(Host.Find("ButtonMoreApps"));
                run.AssertClean();
            }
        }

        [Fact]
        public void DuringTheGuideOnlyDressStaysWhiteUntilTheFirstShowIsDone()
        {
            using (var run = new GameRun())
            {
                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                Host.Wait(3f);
                Assert.Equal(Color.white, TitleColor("Dress"));
                Assert.Equal(0.5f, TitleColor("MakeUp").r);
                Assert.Null(Host.Find("ActivityBackButton")); // no way back during the guide

                Record.curGuideIndex = 3;
                Host.Open("MainScene");
                Host.Tap("ActivitiesButton");
                Host.Wait(3f);
                Assert.Equal(Color.white, TitleColor("MakeUp"));
                run.AssertClean();
            }
        }

        [Fact]
        public void ATipBubbleShowsItsHandLaterAndGoesOnATouchAndATipHandMovesForItsIndexOnly()
        {
            using (var run = new GameRun())
            {
                Host.Open("MainScene");
                GameMainController.Instance.showOrHideTipDialogSignal.Dispatch("Try the dress!", 1);
                Host.Wait(1f);
                Assert.Equal("Try the dress!", Host.Find("TipRight/TextParent/Text").GetComponent<Text>().text);
                Assert.Equal(0f, Host.Find("TipRight").transform.localPosition.x);
                Assert.Null(Host.Find("TipRight/TipHandParent/TipHand"));
                Host.Wait(4f);
                Assert.NotNull(Host.Find("TipRight/TipHandParent/TipHand"));
                Host.Tap("ActivitiesButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("TipDialog"));

                var data = Host.Get<GameData>();
                var finished = new List<int>();
                data.feedTipHandFinishedSignal.AddListener(finished.Add);
                Vector3[] path = { new Vector3(10, 20, 0), new Vector3(100, 20, 0) };
                data.showFeedTipHandSignal.Dispatch(1, true, path);
                Assert.Equal(Vector3.zero, Host.Find("FeedTipHand").transform.localScale);
                data.showFeedTipHandSignal.Dispatch(0, true, path);
                Assert.Equal(Vector3.one, Host.Find("FeedTipHand").transform.localScale);
                Host.Wait(0.5f);
                Assert.True(Host.Find("FeedTipHand").transform.localPosition.x > 10);
                Host.Wait(3f);
                Assert.Equal(new[] { 0 }, finished);
                Assert.Equal(Vector3.zero, Host.Find("FeedTipHand").transform.localScale);
                run.AssertClean();
            }
        }
    }
}
