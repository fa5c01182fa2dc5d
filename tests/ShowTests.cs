/*
 * Drives the Show scene end to end through a test host. Each test starts a GameRun, shapes the
 * saved record and game data through ReturningPlayer and direct field writes, and opens the scene.
 * It then taps named objects and waits in host seconds, asserting on DanceStep, scores, saved
 * records and the run's log. GameData and the record model are fetched from the host on every use,
 * so each test sees the state its own run set up. The helpers need an order of calls:
 * ReturningPlayer before Host.Open, TapAlong only while the dance plays, and VoteForTheOtherShow
 * only after the dance has finished. Every test ends by asserting a clean run or a log with no
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The entry gate, designing the stage, picking a song, the effect packs, performing,
    /// saving the show, the voting video, final score, exits and replay, and pausing and leaving
    /// in the Show scene.</summary>
    public class ShowTests
    {
        /// <summary>
        /// Fetched from the host on each read and not kept in a field, so each test reads the
        /// instance its current run holds.
        /// </summary>
        static GameData Data { get { return Host.Get<GameData>(); } }

        /// <summary>
        /// The saved player record. Tests write its fields before Host.Open to choose the path the
        /// scene takes, such as whether the entry gate stands or the design steps run.
        /// </summary>
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        /// <summary>A player past the tutorial with that many shows done, a routine of eight moves
        /// saved and, unless told otherwise, the stars that open the stage door; she enters the
        /// show as the hub's door sends her.</summary>
        static void ReturningPlayer(int shows, bool enoughStars = true)
        {
            // The age gate is tapped away first, before any record field is written or scene
            // opened.
            Host.Tap("AgeGateOK");
            // Setting the guide index to GuideNum marks the tutorial as done. Tests that want the
            // first show's design steps lower it to 2 after this call.
            Record.curGuideIndex = Data.GuideNum;
            // Both counters take the same value. Entering the show raises showTimes by one (5
            // becomes 6 in the dance test), and finishing raises ShowCompleteTimes (1 becomes 2).
            Record.ShowCompleteTimes = shows;
            Record.showTimes = shows;
            // Moves 0 through 7 in order. The recorded video's animOrderIndex is expected to equal
            // this list, and with a routine saved the show goes straight to the dance.
            Record.designDanceStepDataList = Enumerable.Range(0, 8).ToList();
            // Either maxStar or nothing. The gate's counter reads it against 2 as "0/2", and 0
            // raises the entry gate.
            Record.currentStar = enoughStars ? Record.maxStar : 0;
            // Makes Show the scene the hub's door leads to; Host.Open("Show") then enters it.
            Data.CurSceneID = GameSceneID.Show;
        }

        /// <summary>
        /// Polls the condition every quarter second of host time, so a 10 s limit means at most 40
        /// waits. The loop stops early once done() holds; the final check fails the test, with the
        /// limit in its message, if it never did.
        /// </summary>
        static void WaitFor(Func<bool> done, float seconds)
        {
            for (float t = 0f; t < seconds && !done(); t += 0.25f) Host.Wait(0.25f);
            Assert.True(done(), "waited " + seconds + " s");
        }

        /// <summary>Taps each tap button of the dance when its ring has half closed (a perfect
        /// tap), until the dance is over; the taps made.</summary>
        static int TapAlong()
        {
            // Counts single taps, so a two-part button adds two.
            int taps = 0;
            // Buttons already tapped, so a ring that stays in the window for several polls is
            // tapped once. HashSet.Add returns false for a repeat, and the && stops there.
            var tapped = new HashSet<Transform>();
            // Returns only when the step leaves PlayDance, which is when the dance is over.
            while (Data.curDanceStep == DanceStep.PlayDance)
            {
                Transform panel = Host.Find("CombooButPanel").transform;
                // Only the last child is looked at, as the newest button. With an empty panel
                // there is nothing to tap on this poll.
                Transform button = panel.childCount > 0 ? panel.GetChild(panel.childCount - 1) : null;
                // The closing ring is found by its object name among all descendants, the button
                // itself included.
                Transform ring = button != null ? button.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Image - Button - BG") : null;
                // A scale strictly between 0.4 and 0.6 counts as half closed. Polling every 1/32 s
                // catches the ring only if it stays in that band through at least one poll.
                if (ring != null && ring.localScale.x < 0.6f && ring.localScale.x > 0.4f && tapped.Add(button))
                {
                    // Names ending in "one" have a single target. Any other button has two halves,
                    // and both are tapped, each adding to the count.
                    foreach (string target in button.name.EndsWith("one") ? new[] { "/Button" } : new[] { "/Button1/Button", "/Button2/Button" })
                    {
                        Host.Tap("CombooButPanel/" + button.name + target);
                        taps++;
                    }
                }
                // Polls 32 times per second of host time.
                Host.Wait(1f / 32f);
            }
            return taps;
        }

        /// <summary>The judges' words are tapped away; the other dancer's video plays, gets three
        /// stars and ends; the final score comes.</summary>
        static void VoteForTheOtherShow()
        {
            // The dance must hand over to the video step within 10 s. The other dancer's recording
            // must then begin within 30 s, before a star can be given.
            WaitFor(() => Data.curDanceStep == DanceStep.ViewVideo, 10f);
            WaitFor(() => Data.isPlayingRecord, 30f);
            // VotingStar2 is the star giving the three-star vote.
            Host.Tap("VotingStar2");
            WaitFor(() => Data.curDanceStep == DanceStep.ShowFinalScore, 30f);
            // Six more seconds let the final score's counted-up values settle before the callers
            // read them.
            Host.Wait(6f);
        }

        /// <summary>
        /// Reads the UI Text on the named object. A missing object, or one with no Text, fails the
        /// test with an exception instead of a plain assertion.
        /// </summary>
        static string Text(string name) { return Host.Find(name).GetComponent<Text>().text; }

        [Fact]
        public void TheGateWantsTheStarsAndSendsToAnActivityOrTheHubButLetsThemIn()
        {
            using (var run = new GameRun())
            {
                // One show done and no stars, so the entry gate must appear.
                ReturningPlayer(1, false);
                Host.Open("Show");
                Assert.Contains("Modality: open UIPrefabs/ShowEnterLimitUIPrefab (Masked)", run.Log);
                // The counter shows the current stars over the stars needed.
                Assert.Equal("0/2", Text("StarCount"));
                Assert.Equal(DanceStep.Start, Data.curDanceStep);
                Assert.False(Host.Tap("SwitchToDesignDance")); // under the gate's mask
                Assert.Equal(DanceStep.Start, Data.curDanceStep);
                // The gate's go button sends the player to one of the four activity scenes. Seven
                // seconds covers the scene change.
                Host.Tap("LimitGoScene");
                Host.Wait(7f);
                Assert.Contains(Engine.activeScene, new[] { "Dress", "MakeUp", "TrainingRoom", "HairSalon" });
                Assert.Equal(EnteySceneClickType.From_Done_Click, Data.ClickEnteySceneType);

                // Opening the show again raises the same gate, and closing it returns to the hub
                // instead.
                Host.Open("Show");
                Host.Tap("ShowLimitClose");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);

                // With full stars the gate is skipped: no star counter exists, and the saved
                // routine lets the dance begin at once.
                Record.currentStar = Record.maxStar;
                Record.curGuideIndex = Data.GuideNum; // a first visit to the dress scene starts the guide again
                Host.Open("Show");
                Assert.Null(Host.Find("StarCount"));
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                Assert.Contains("Analytics: Show_entry_unlocked", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void DesigningTheStageSwapsTheModelsAndScoresEachCategoryOnce()
        {
            using (var run = new GameRun())
            {
                // No show done and guide index 2 put the scene on the stage-design step of the
                // first show.
                ReturningPlayer(0);
                Record.curGuideIndex = 2;
                Host.Open("Show");
                Host.Wait(1f);
                Assert.Equal(DanceStep.DesignStage, Data.curDanceStep);
                Assert.Contains("Modality: open UIPrefabs/ShowDesignStageTIpPopup (NonMasked)", run.Log);
                // The design tip is stored as seen under its prefab name, so it opens only once.
                Assert.True(Record.HasKey("ShowDesignStageTIpPopup"));
                Assert.NotNull(Host.Find("Show_Items_Musics(Clone)"));

                // Opening a category closes the tip popup.
                Host.Tap("Category_Curtains");
                Host.Wait(1f);
                Assert.Null(Host.Find("ShowDesignStageTIpPopup(Clone)"));
                Assert.Equal(Vector3.one, Host.Find("FeedTipHand_1").transform.localScale); // the hint on an item
                Host.Tap("Grid/ShowCurtain_02");
                Host.Wait(1.5f);
                Assert.Equal(Vector3.zero, Host.Find("FeedTipHand_1").transform.localScale);
                // The curtain holder keeps one child, the chosen model.
                Assert.Equal(new[] { "ShowCurtain_02" }, Host.Find("StageCurtain").transform.GetChildren().Select(t => t.name));
                // A category's first pick adds 80 to the stage score. Picking another curtain
                // swaps the model but leaves the score at 80, so each category counts once.
                Assert.Equal(80, Data.StageScore);
                Host.Tap("Grid/ShowCurtain_01");
                Host.Wait(1.5f);
                Assert.Equal("ShowCurtain_01", Host.Find("StageCurtain").transform.GetChild(0).name);
                Assert.Equal(80, Data.StageScore);

                // Each entry is category/item: the part before the slash names the category tab,
                // and the part after it names the grid item.
                foreach (string category in new[] { "Sceneries/ShowScenery_02", "Floors/ShowFloor_02", "Lights/ShowLight_02", "Musics/opera_stage_music_02" })
                {
                    Host.Tap("Category_" + category.Split('/')[0]);
                    Host.Wait(1f);
                    Host.Tap("Grid/" + category.Split('/')[1]);
                    Host.Wait(1.5f);
                }
                // Five categories at 80 each make 400.
                Assert.Equal(400, Data.StageScore);
                Assert.Equal(Host.Find("SwitchToDesignDance").transform.position, Host.Find("FeedTipHand_0").transform.position); // the hint on Next
                Assert.Equal("opera_stage_music_02", Data.currMusicModelName);
                // Choosing a song logs a music stop.
                Assert.Contains("Music: stop", run.Log);
                // Both sides are sorted, so only the set of names matters. The later curtain pick
                // replaced the earlier one.
                Assert.Equal(new[] { "ShowCurtain_01", "ShowScenery_02", "ShowFloor_02", "ShowLight_02", "opera_stage_music_02" }.OrderBy(n => n), Data.listDesignStageData.OrderBy(n => n));

                // Next moves to dance design, where the tutorial's pack is chosen and the tap
                // game's tips open masked. Closing them saves the first-guide flag and starts the
                // dance.
                Host.Tap("SwitchToDesignDance");
                Host.Wait(1f);
                Assert.Equal(DanceStep.DesignDance, Data.curDanceStep);
                Assert.Equal(3, Data.selectEffectPackIndex); // the tutorial's pack
                Assert.Contains("Modality: open UIPrefabs/MiniGameTips (Masked)", run.Log);
                Host.Tap("CloseButton");
                Host.Wait(1f);
                Assert.True(Record.GetBool("ShowScene_First_Guide"));
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheMusicLibraryCellOpensTheStoreCountrysSongsAndAPickWithoutSubscriptionOpensTheMusicApp()
        {
            using (var run = new GameRun())
            {
                // The same first-show setup reaches the stage design with the music category
                // available.
                ReturningPlayer(0);
                Record.curGuideIndex = 2;
                Host.Open("Show");
                Host.Wait(1f);
                Host.Tap("Category_Musics");
                Host.Wait(1f);
                // The library cell in the music category lists the store country's songs: three
                // titles, the first by one artist.
                Host.Tap("Image_musicPlugin");
                Host.Wait(1f);
                Transform grid = Host.Find("Songs/Grid").transform;
                Assert.Equal(new[] { "Spotlight Step", "Curtain Call", "Midnight Pirouette" }, grid.GetChildren().Select(t => t.Find("Title").GetComponent<Text>().text));
                Assert.Equal("Studio Nine", Text("Songs/Grid/ShowMusicSongItem(Clone)/Artist"));
                // The analytics event carries the scene and the step.
                Assert.Contains("Analytics: UM_Song_list_online {Scene=Show, Step=2e}", run.Log);

                // The songs stand one under another, each on the screen.
                Assert.True(Host.Tap("Songs/Grid/ShowMusicSongItem(Clone)#2"));
                // Without a subscription a pick hands off to the music app by URL and nothing is
                // chosen. The picked flag stays false, the song info stays null and the item's
                // Select mark stays hidden.
                Assert.True(Host.Tap("Songs/Grid/ShowMusicSongItem(Clone)"));
                Assert.Contains("Application.OpenURL: music://", run.Log);
                Assert.False(Data.havePickedSong);
                Assert.Null(Data.pickedSongInfo);
                Assert.False(Host.Find("Songs/Grid/ShowMusicSongItem(Clone)").transform.Find("Select").gameObject.activeSelf);
                run.AssertClean();
            }
        }

        [Fact]
        public void AReplayOffersTheEffectPacksAndTheChosenPackDrivesTheNextDance()
        {
            using (var run = new GameRun())
            {
                // One show done, with UltimateDance bought before the scene opens.
                ReturningPlayer(1);
                GameRun.Buy(GameProductID.UltimateDance);
                Host.Open("Show");
                // The dance plays without taps and has 120 s to finish.
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                VoteForTheOtherShow();
                // Entering raised showTimes from 1 to 2.
                Assert.Equal(2, Record.showTimes);
                // With UltimateDance bought, the replay button shows no lock.
                Assert.Null(Host.Find("ShowFinalScoreReplay/Lock"));

                // The view puts the replay button below the screen (left as written), where no tap
                // reaches it; after the tutorial only the replay leads to the effect packs, so the
                // test puts it back beside the next button.
                Transform replay = Host.Find("ShowFinalScoreReplay").transform;
                Assert.Equal(-90000f, replay.localPosition.y);
                Assert.False(Host.Tap("ShowFinalScoreReplay"));
                replay.localPosition = Host.Find("ShowFinalScoreNext").transform.localPosition;
                Host.Tap("ShowFinalScoreReplay");
                Host.Wait(1f);
                // Replay goes back to dance design, where the effect packs popup opens unmasked.
                Assert.Equal(DanceStep.DesignDance, Data.curDanceStep);
                Assert.Contains("Modality: open UIPrefabs/selectEffectPopup (NonMasked)", run.Log);
                // The Star pack sets pack index 3, is stored as the used pack, logs its analytics
                // event and sets the flag that the event was sent.
                Host.Tap("EffectPack_Star");
                Host.Wait(1f);
                Assert.Null(Host.Find("selectEffectPopup(Clone)"));
                Assert.Equal(3, Data.selectEffectPackIndex);
                Assert.Equal("_EffectPack_Star", Record.HaveUseEffectPack);
                Assert.Contains("Analytics: Special_effect_selection {pack=EffectPack_Star_locked}", run.Log);
                Assert.True(Record.GetBool("Record_SelectEffect_Flurry"));

                Host.Tap("CloseButton"); // the tap game's tips, once
                Host.Wait(1f);
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                Assert.Equal(2, Record.showTimes); // the same show, danced again
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                Assert.Equal(71, Data.danceScore); // eight moves, no tap: 55, and 30 % more for pack 3
                // The second finish counts one more completed show and adds a second saved video.
                Assert.Equal(2, Record.ShowCompleteTimes);
                Assert.Equal(2, Record.ShowRecordList.Count);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void TheShowDancesTheRoutineWhileTheTapsScoreAndRecordsWhatItShows()
        {
            using (var run = new GameRun())
            {
                // Five shows done, so this is the sixth and no tutorial step runs.
                ReturningPlayer(5);
                Host.Open("Show");
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                Assert.Equal(6, Record.showTimes);
                Assert.True(Data.isEnteredShow);
                // The show's data are filled when the dance starts: the routine order, the default
                // item of each category with the music first, three dancer positions, and the
                // moves and crew achievements.
                Assert.Equal(800, Data.DanceScore);
                Assert.Equal(Enumerable.Range(0, 8), Data.curRecordVideoData.animOrderIndex);
                Assert.Equal(new[] { "opera_stage_music_01", "ShowCurtain_01", "ShowScenery_01", "ShowFloor_01", "ShowLight_01" }, Data.curRecordVideoData.sceneModels);
                Assert.Equal(new[] { 0, 1, 2 }, Data.curRecordVideoData.rolesPosIndex);
                Assert.Equal(Enumerable.Range(0, 8), Record.danceMovesAchievementsList);
                Assert.Equal(new[] { 0 }, Record.crewsAchievementsList);

                // Every tap TapAlong makes falls in the perfect window, so the perfect count
                // equals the taps.
                int taps = TapAlong();
                Assert.True(taps >= 20, taps + " taps");
                Assert.Equal(taps, Data.PerfectNum);
                Assert.Null(Host.Find("PerfectPanel"));
                Assert.InRange(Data.danceScore, 55, 100);
                Assert.InRange(Data.styleScore, 50, 80);
                Assert.Equal(0, Data.fitnessScore);
                // With fitness at 0, only style and dance feed the fans. For example, style 60 and
                // dance 90 give 1800 × 150 / 300 + 120 = 1020.
                Assert.Equal(Mathf.RoundToInt(1800f * (Data.styleScore + Data.danceScore) / 300 + 120), Data.fansNum);
                List<string> effects = Data.curRecordVideoData.danceEffectData;
                Assert.True(effects.Count > 10, effects.Count + " effects");
                // Each effect entry is comma separated, with its name second. The score is 40 per
                // distinct name, so entries naming A, B and A again give 80.
                Assert.Equal(40 * effects.Select(e => e.Split(',')[1]).Distinct().Count(), Data.EffectsScore);
                // Finishing leaves showTimes where entering set it.
                Assert.Equal(6, Record.showTimes);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }
        [Fact]
        public void TheEndOfTheShowSavesItsVideoWithThePreviewAndCountsItsFans()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(1);
                // A known fan count before the show, to check when the show's fans reach the
                // record.
                Record.fansValue = 100;
                Host.Open("Show");
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                Assert.Equal(2, Record.ShowCompleteTimes);
                // Style, fitness, dance and fans, in that order.
                Assert.Equal(new[] { 90, 20, 90, 712 }, new[] { Data.styleScore, Data.fitnessScore, Data.danceScore, Data.fansNum });
                Assert.Equal(1, Record.ShowVideoTotalNum);
                // The preview picture is saved as a PNG in the persistent data path, named after
                // the show's name, which is 2_0 here.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ShowRecordTexture_2_0.png")));
                RecordVideoData video = JsonMapper.ToObject<RecordVideoData>(Record.ShowRecordList.Single());
                // The new video is also kept as the player's rank video.
                Assert.Equal(Record.ShowRecordList[0], Record.PlayerRankVideo);
                Assert.Equal("2_0", video.showName);
                Assert.Equal("ShowRecordTexture_2_0", video.preViewTexturePath);
                Assert.True(video.isMy);
                Assert.Equal(1, video.showTimesIndex);
                Assert.Equal(300, video.fansNum); // the fans before the show and its three scores
                Assert.Equal(Enumerable.Range(0, 8), video.animOrderIndex);
                Assert.Contains("Modality: open UIPrefabs/ShowViewVideoUIPrefab (NonMasked)", run.Log);

                Host.Wait(4f); // the picture flies into the album, then the voting comes
                Assert.Null(Host.Find("Capture"));
                Assert.Equal(DanceStep.ViewVideo, Data.curDanceStep);
                Assert.Equal(100, Record.fansValue); // counted when the show is left
                run.AssertClean();
            }
        }

        [Fact]
        public void TheFinalScoreCountsUpAndNextAsksForARatingBeforeTheHubWhereTheVideoWaits()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(1);
                // Rank 45 chooses the cup picture checked below.
                Record.rankValue = 45;
                MapTests.SaveAvatar();
                Host.Open("Show");
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                VoteForTheOtherShow();
                Assert.Contains("Modality: open UIPrefabs/ShowFinalScoreUIPrefab (NonMasked)", run.Log);
                // Each bar shows its score out of 100, with its fill at score / 100, so 90 gives
                // 0.9.
                Assert.Equal(new[] { "90 / 100", "20 / 100", "90 / 100" }, new[] { "Look", "Shape", "Dance" }.Select(bar => Text(bar + "_Score/Value")));
                Assert.Equal(0.9f, Host.Find("Look_Score").GetComponent<Image>().fillAmount, 3);
                Assert.False(Host.Find("LookBar/Shine").GetComponent<GameLeanTweenAlphaView>().enabled); // shines when full
                // The total is the sum of the three scores: 90 + 20 + 90 = 200.
                Assert.Equal("+200", Text("Total_Score"));
                Assert.Equal("712", Text("Total_FansScore"));
                Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal(Vector3.one, Host.Find("Cup_" + i + "/Cup").transform.localScale));
                Assert.Equal("cup_3", Host.Find("Cup_0/Cup").GetComponent<Image>().sprite.name); // rank 45
                // The close button is hidden at scale zero, which leaves Next as the way on.
                Assert.Equal(Vector3.zero, Host.Find("ShowFinalScoreClose").transform.localScale);
                WaitFor(() => Host.Find("ShowFinalScoreUIPrefab(Clone)/FeedTipHand").transform.localScale == Vector3.one, 10f); // the hint on Next

                // Next first asks for a rating while the Show scene is still active. Later then
                // leaves for the hub.
                Host.Tap("ShowFinalScoreNext");
                Host.Wait(1f);
                Assert.Contains("Modality: open UIPrefabs/RateUsPrefab (NonMasked)", run.Log);
                Assert.Equal("Show", Engine.activeScene);
                Host.Tap("RateUsLater");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);
                // Once the show is left, the record's fan count holds the show's 712 fans.
                Assert.Equal(712, Record.fansValue);
                Assert.Equal(0, Record.currentStar); // a second show wants the stars anew
                Assert.True(Data.showSceneFinished);

                // The hub's video list shows the saved video, with its preview loaded at half the
                // screen width.
                Host.Open("Map");
                // The map takes taps only once it can be dragged.
                WaitFor(() => Host.Get<GameMainController>().isCanDrag, 20f);
                Host.Tap("VideoButton");
                Host.Wait(1f);
                Texture preview = Host.Find("Grid/ShowRecordVideoItemPrefab(Clone)/Preview").GetComponent<RawImage>().texture;
                Assert.Equal(Screen.width / 2, preview.width);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void AfterTheFifthShowALowTotalStillEarnsOneCup()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(5);
                // Only four moves are saved, on top of the five-show player.
                Record.designDanceStepDataList = Enumerable.Range(0, 4).ToList();
                Host.Open("Show");
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                VoteForTheOtherShow();
                Assert.InRange(Data.styleScore + Data.fitnessScore + Data.danceScore, 1, 120); // no taps, four moves
                // Even this low total shows the first cup, while the second stays hidden.
                Assert.Equal(Vector3.one, Host.Find("Cup_0/Cup").transform.localScale);
                Assert.Equal(Vector3.zero, Host.Find("Cup_1/Cup").transform.localScale);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void PausingTheDanceStopsItAndLeavingAsksFirst()
        {
            using (var run = new GameRun())
            {
                // Two shows done and full stars, so the dance starts at once.
                ReturningPlayer(2);
                Host.Open("Show");
                Host.Wait(2f);
                // The default song plays from the stage's music object.
                AudioSource music = Host.Find("StageMusic/opera_stage_music_01").GetComponent<AudioSource>();
                Assert.True(music.isPlaying);
                // MusicPause toggles the song: the first tap stops it and the second resumes it.
                Host.Tap("MusicPause");
                Assert.False(music.isPlaying);
                Host.Tap("MusicPause");
                Assert.True(music.isPlaying);

                Host.Tap("DancePause");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("UIPopupParent/ShowPauseUIPrefab(Clone)"));
                // The pause popup freezes game time. With timeScale 0, Time.time stays put across
                // two seconds of host time.
                Assert.Equal(0f, Time.timeScale);
                float clock = Time.time;
                Host.Wait(2f);
                Assert.Equal(clock, Time.time);
                Host.Tap("ShowPauseClose");
                Host.Wait(1f);
                // Closing the popup restores normal speed.
                Assert.Equal(1f, Time.timeScale);
                Assert.Null(Host.Find("ShowPauseUIPrefab(Clone)"));
                // Coming back to the app mid-dance pauses it too.
                Engine.Focus(false);
                Engine.Focus(true);
                Host.Wait(1f);
                Assert.NotNull(Host.Find("ShowPauseUIPrefab(Clone)"));
                Host.Tap("ShowPauseClose");
                Host.Wait(1f);

                // Home asks for confirmation. Closing the confirmation keeps the dance running at
                // normal speed.
                Host.Tap("DancePause");
                Host.Tap("ShowPauseHome");
                Host.Wait(1f);
                Host.Tap("ShowConfirmClose");
                Host.Wait(1f);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                // Confirming leaves for the hub, and time runs normally there.
                Host.Tap("DancePause");
                Host.Tap("ShowPauseHome");
                Host.Wait(1f);
                Host.Tap("ShowConfirmOk");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(0, Record.currentStar); // the dance began: the stars are spent
                run.AssertClean();
            }
        }

        [Fact]
        public void LockedStageItemsOpenTheMiniStoreUntilUltimateDanceIsBought()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(0);
                // The first-show setup opens the stage design with nothing bought.
                Record.curGuideIndex = 2;
                Host.Open("Show");
                Host.Wait(1f);
                Host.Tap("Category_Curtains");
                Host.Wait(1f);
                // Curtain 03 carries a lock while UltimateDance is unbought.
                Assert.NotNull(Host.Find("Grid/ShowCurtain_03/Lock"));
                Host.Tap("Grid/ShowCurtain_03");
                Host.Wait(1.5f);
                // A locked item opens the mini store for UltimateDance and leaves the stage and
                // its score untouched.
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab (Masked)", run.Log);
                Assert.Equal(GameProductID.UltimateDance, Data.LimitShowSceneProductId);
                Assert.Equal("ShowCurtain_01", Host.Find("StageCurtain").transform.GetChild(0).name);
                Assert.Equal(0, Data.StageScore);
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);

                // Buying while the grid is open removes the lock without reopening the grid.
                GameRun.Buy(GameProductID.UltimateDance);
                Assert.Null(Host.Find("Grid/ShowCurtain_03/Lock"));
                Host.Tap("Grid/ShowCurtain_03");
                Host.Wait(1.5f);
                Assert.Equal("ShowCurtain_03", Host.Find("StageCurtain").transform.GetChild(0).name);
                // Paid items used on the stage are listed by name.
                Assert.Equal(new[] { "ShowCurtain_03" }, Data.listUsedIapItems);
                Assert.Equal(80, Data.StageScore);
                run.AssertClean();
            }
        }

        [Fact]
        public void RankAndVideoPacksOpenTheirStoresAndARankPackOnceUsedWantsAVideo()
        {
            using (var run = new GameRun())
            {
                // No stars, so the entry gate stands, and the pack popup is opened over it
                // directly.
                ReturningPlayer(1, false);
                Host.Open("Show");
                var main = Host.Get<GameMainController>();
                main.ShowPopup("UIPrefabs/selectEffectPopup", IModalMaskType.NonMasked); // as the show's pack step does
                Host.Wait(1f);
                Host.Tap("EffectPack_Star");
                // At the starting rank, the Star pack opens the rank store with its limit index
                // set to 4.
                Assert.Contains("Modality: open UIPrefabs/RankStorePrefab (NonMasked)", run.Log);
                Assert.Equal(4, Data.rankStoreLimitIndex);
                // The Party pack opens the mini store for UltimateDance. Neither tap chooses a
                // pack, so the popup stays open and the index stays 0.
                Host.Tap("EffectPack_Party");
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab (Masked)", run.Log);
                Assert.Equal(GameProductID.UltimateDance, Data.LimitShowSceneProductId);
                Assert.NotNull(Host.Find("selectEffectPopup(Clone)"));
                Assert.Equal(0, Data.selectEffectPackIndex);

                Record.rankValue = 70; // the Rising League
                // Reopening the show takes up the new rank.
                Host.Open("Show");
                main.ShowPopup("UIPrefabs/selectEffectPopup", IModalMaskType.NonMasked);
                Host.Wait(1f);
                Host.Tap("EffectPack_Star");
                Host.Wait(1f);
                Assert.Equal(3, Data.selectEffectPackIndex);
                Assert.Equal("_EffectPack_Star", Record.HaveUseEffectPack);
                Assert.Null(Host.Find("selectEffectPopup(Clone)"));

                // Once used, the Star pack shows a lock again, and a tap on it leaves the popup
                // open.
                main.ShowPopup("UIPrefabs/selectEffectPopup", IModalMaskType.NonMasked);
                Host.Wait(1f);
                Assert.NotNull(Host.Find("EffectPack_Star/Lock")); // no video is ready
                Host.Tap("EffectPack_Star");
                Assert.NotNull(Host.Find("selectEffectPopup(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheGateOpensOnceUltimateDanceIsBoughtFromItsStore()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(1, false);
                Host.Open("Show");
                // The gate's store button opens the mini store for UltimateDance and marks the
                // show scene as where the limit came from. The step stays Start while the store is
                // open.
                Host.Tap("LimitGoStore");
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab (Masked)", run.Log);
                Assert.True(Data.isLimitShowScene);
                Assert.Equal(GameProductID.UltimateDance, Data.LimitShowSceneProductId);
                Host.Wait(2f);
                Assert.Equal(DanceStep.Start, Data.curDanceStep);

                // Buying closes the gate and starts the dance, and the stars stay at 0.
                GameRun.Buy(GameProductID.UltimateDance);
                Host.Wait(1f);
                Assert.Null(Host.Find("ShowEnterLimitUIPrefab(Clone)"));
                Assert.Equal(DanceStep.PlayDance, Data.curDanceStep);
                Assert.Equal(0, Record.currentStar);
                run.AssertClean();
            }
        }

        [Fact]
        public void BoughtScenesAndFinishedActivitiesRaiseTheScoresOfALaterShow()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(5);
                // The test expects all items bought and the training room finished to lift style
                // and fitness into the 75 to 100 range.
                GameRun.Buy(GameProductID.AllItems);
                Data.haveCompleteData.Add(GameSceneID.TrainingRoom);
                Host.Open("Show");
                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                Assert.InRange(Data.styleScore, 75, 100);
                Assert.InRange(Data.fitnessScore, 75, 100); // the clinic is still locked
                // Fans follow the sum of all three scores. For example, 80 + 80 + 90 = 250 gives
                // 1800 × 250 / 300 + 120 = 1620.
                Assert.Equal(Mathf.RoundToInt(1800f * (Data.styleScore + Data.fitnessScore + Data.danceScore) / 300 + 120), Data.fansNum);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void TheFirstShowTellsTheJudgesStoryMovesTheTutorialOnAndKeepsTheStars()
        {
            using (var run = new GameRun())
            {
                // A first show at guide step 2.
                ReturningPlayer(0);
                Record.curGuideIndex = 2;
                Record.ShowTeachStep = 1; // as the tutorial's dance design leaves it
                Host.Open("Show");
                Host.Wait(1f);
                // From the stage design the player moves to dance design and closes the tips,
                // which starts the first show's story.
                Host.Tap("SwitchToDesignDance");
                Host.Wait(1f);
                Host.Tap("CloseButton");
                // The judge's first line may take up to 12 s to appear, and the hand hint is held
                // back while the story runs.
                WaitFor(() => Text("JudgeDialog/TextParent/Bubble/Text").Length > 0, 12f);
                Assert.Equal(GameLocalization.Get("txt_tutorial_6_1_judge"), Text("JudgeDialog/TextParent/Bubble/Text"));
                Assert.True(Data.IsDelayShowHandTip);
                // Each story line waits for the full-screen button, and tapping it passes to the
                // next speaker: judge, then mentor, then judge.
                WaitFor(() => Host.Find("BgButton") != null, 1f);
                Host.Tap("BgButton");
                Host.Wait(1f);
                Assert.Equal(GameLocalization.Get("txt_tutorial_6_2_mentor"), Text("MentorDialog/TextParent/Bubble/Text"));
                WaitFor(() => Host.Find("BgButton") != null, 1f);
                Host.Tap("BgButton");
                Host.Wait(1f);
                Assert.Equal(GameLocalization.Get("txt_tutorial_6_3_judge"), Text("JudgeDialog/TextParent/Bubble/Text"));
                // Tapping the stage ends the story and lets the hand hint show.
                Host.Tap("Stage");
                Host.Wait(1f);
                Assert.False(Data.IsDelayShowHandTip);
                // The special effects slide in with their hint; a tapped one plays and is recorded.
                Assert.True(Data.IsTeachStep);
                // Tapping an effect ends the teach step, raises ShowTeachStep to 2 and records one
                // entry ending in the effect's name.
                Host.Tap("Grid/Light_Effect_02");
                Assert.False(Data.IsTeachStep);
                Assert.Equal(2, Record.ShowTeachStep);
                Assert.EndsWith(",Light_Effect_02", Data.curRecordVideoData.danceEffectData.Single());

                WaitFor(() => Data.curDanceStep == DanceStep.Finished, 120f);
                // Finishing the first show moves the guide on to 3.
                Assert.Equal(3, Record.curGuideIndex);
                Assert.Equal(new[] { 80, 20, 75, 337 }, new[] { Data.styleScore, Data.fitnessScore, Data.danceScore, Data.fansNum });
                VoteForTheOtherShow();
                Host.Tap("ShowFinalScoreNext");
                Host.Wait(1f);
                Host.Tap("RateUsLater");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);
                // Leaving stores the show's 337 fans in the record.
                Assert.Equal(337, Record.fansValue);
                Assert.Equal(2, Record.currentStar); // the first show keeps the stars
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }
    }
}
