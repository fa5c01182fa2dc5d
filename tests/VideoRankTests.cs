/*
 * Checks the map's "My dances" list and its replay, the voting popup, the rank list and mini rank,
 * the rank-up popup, the profile panel and two developer tools by driving the running game. Each
 * test opens a GameRun in a using block, sets record fields through Record before or after
 * OpenMap, then taps, types and waits through Host. It asserts on scene objects, on GameData and
 * GameRecordStateModel fields and on lines in run.Log. SaveShow and the two parsers share the
 * record's JSON lists, so a test can write shows, let the game change them and read the stored
 * flags back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>My dances (the saved videos and their replay), the voting popup, the rank list and
    /// the rivals' videos, the rank-up popup, the profile and the developer tools.</summary>
    public class VideoRankTests
    {
        /// <summary>
        /// Fetched from Host on every access rather than cached, so each read sees the model of the
        /// current run.
        /// </summary>
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static GameData Data { get { return Host.Get<GameData>(); } }

        static string Text(string name) { return Host.Find(name).GetComponent<Text>().text; }

        static string SpriteName(string name) { return Host.Find(name).GetComponent<Image>().sprite.name; }

        /// <summary>
        /// Only the x scale is read; the tests use 0 and 1 to tell a hidden panel from a shown one.
        /// </summary>
        static float Scale(string name) { return Host.Find(name).transform.localScale.x; }

        /// <summary>Whether the row's video button shows its "new" flag.</summary>
        static bool NewFlag(string row) { return Host.Find(row + "/Image_Video").transform.Find("NewFlag").gameObject.activeSelf; }

        /// <summary>The names that the game's buttons dispatch from now on.</summary>
        static List<string> NameButtons()
        {
            var names = new List<string>();
            // Every dispatch after this call appends its name to the list, so it holds only names
            // sent from now on. Tests check a name is absent before an event and present after it.
            Host.Get<GameCommonNameButtonSignal>().AddListener(names.Add);
            return names;
        }

        /// <summary>A returning player with those fans on the map once its intro is over: the age
        /// gate answered, the avatar saved, the tutorial over.</summary>
        static void OpenMap(int fans)
        {
            Host.Tap("AgeGateOK");
            // Saves the avatar as the map tests do, so the map opens for a returning player rather
            // than a new one.
            MapTests.SaveAvatar();
            Record.curGuideIndex = Data.GuideNum;
            // Fans are set before the map opens, so the rank, league and rank-up popup worked out
            // on opening see them. For example, 22000 fans put the player at rank 35, in league 2.
            Record.fansValue = fans;
            Host.Open("Map");
            // Two seconds let the map finish opening before the test taps anything.
            Host.Wait(2f);
        }

        /// <summary>A show saved as the show scene saves it at its end: the player in a
        /// helmet with the first crew, a stage, eight moves from the first one given, two effects and
        /// a cheer.</summary>
        static void SaveShow(string name, int firstMove)
        {
            // Fans and crew index are fixed, so only the name and the moves tell two saved shows
            // apart.
            var video = new RecordVideoData { showName = name, fansNum = 300, crewIndex = 0 };
            video.allCloths.AddRange(new[] { "top_01", "skirt_01", "helmet_01" });
            video.allMakeupTools.Add("lipstick_001_1");
            video.morphData.AddRange(new[] { "Face,2", "Eye,1" });
            video.crewSkinIndex.AddRange(new[] { 1, 3 });
            video.rolesPosIndex.AddRange(new[] { 0, 1, 2 });
            video.sceneModels.AddRange(new[] { "ShowCurtain_01", "ShowMusic_01" });
            // Move indices run from firstMove upward: firstMove 8 gives moves 8 to 15.
            for (int i = 0; i < 8; i++) video.animOrderIndex.Add(firstMove + i);
            video.danceEffectData.AddRange(new[] { "20,Light_Effect_01", "60,Light_Effect_02" });
            video.cheerAudioList.Add(30);
            string json = JsonMapper.ToJson(video);
            // The total is raised before the JSON is added, keeping the count and the list in
            // step.
            Record.ShowVideoTotalNum++;
            Record.AddShowRecordData(json);
            // The same JSON becomes the player's rank video; after this, the player's own rank row
            // shows its video button.
            Record.PlayerRankVideo = json;
        }

        /// <summary>
        /// Parsed anew from the stored JSON, so isNew reflects what the game saved, not the object
        /// built in SaveShow.
        /// </summary>
        static RecordVideoData SavedVideo(int index) { return JsonMapper.ToObject<RecordVideoData>(Record.ShowRecordList[index]); }

        /// <summary>
        /// Index 99 is the video behind the top rank row, which the rank list test shows.
        /// </summary>
        static RecordVideoData RivalVideo(int index) { return JsonMapper.ToObject<RecordVideoData>(Record.RankVideoList[index]); }

        /// <summary>Opens "My dances" from the map and replays the video of the last cell made
        /// (the oldest video, as the newest comes first).</summary>
        static void ReplayOldestVideo()
        {
            Host.Tap("VideoButton");
            Host.Wait(1f);
            Host.Tap("Grid/ShowRecordVideoItemPrefab(Clone)");
            // Three seconds let the replay build its stage and characters.
            Host.Wait(3f);
        }

        /// <summary>Types a name into the open name popup and confirms it.</summary>
        static void EditName(string name)
        {
            Host.Type("NameInput", name);
            Host.Tap("HomeEditNameOk");
            // One second lets the popup close and the new name reach the panels.
            Host.Wait(1f);
        }

        [Fact]
        public void MyDancesListsTheSavedShowsNewestFirstAndReplaysOneOnItsOwnStage()
        {
            using (var run = new GameRun())
            {
                OpenMap(0);
                SaveShow("1_0", 0);
                SaveShow("1_1", 8);
                Host.Tap("VideoButton");
                Host.Wait(1f);

                Transform grid = Host.Find("VideoList/Grid").transform;
                // Two saved shows fill two cells, and two empty cells follow, so the grid holds
                // four cells.
                Assert.Equal(new[] { "ShowRecordVideoItemPrefab", "ShowRecordVideoItemPrefab", "ShowRecordVideoEmtyPrefab", "ShowRecordVideoEmtyPrefab" },
                    grid.GetChildren().Select(t => t.name.Replace("(Clone)", string.Empty)));
                // Four cells 300 wide and three gaps of 20 give 1200 + 60 = 1260.
                Assert.Equal(300f * 4 + 20f * 3, grid.GetComponent<RectTransform>().sizeDelta.x);
                Assert.True(Host.Find("Grid/ShowRecordVideoItemPrefab(Clone)/NewFlag").activeSelf);
                // Opening the list sets the map's popup state.
                Assert.Equal(PopupStatus.stickerPop, Data.curMapPopupStatus);

                // The second cell holds the older show: its stage is built 1000 to the right.
                Host.Tap("Grid/ShowRecordVideoItemPrefab(Clone)");
                Host.Wait(3f);
                Assert.True(Data.isPlayingRecord);
                // The replay builds its own stage 1000 to the right, away from the map's scene.
                Assert.Equal(new Vector3(1000f, 0f, 0f), Host.Find("environmentParent_New").transform.position);
                Assert.NotNull(Host.Find("environmentParent_New/ShowMusic_01(Clone)/Speaker"));
                Assert.NotNull(Host.Find("environmentParent_New/ShowRecordCamera(Clone)/CameraRig/Camera"));
                Assert.NotNull(Host.Find("pNewCharacter_main/skirt_01"));
                // The helmet saved with the show is expected to be absent from the replayed
                // character, while the skirt is put on.
                Assert.Null(Host.Find("pNewCharacter_main/helmet_01"));
                // The second crew member stands at x 999, one to the left of the replay stage's
                // origin.
                Assert.Equal(new Vector3(999f, 0f, -0.9f), Host.Find("pNewCharacter_1_Root").transform.position);
                Assert.NotNull(Host.Find("pNewCharacter_2/shoes_c012"));
                Assert.Equal(0f, Scale("VideoList"));
                Assert.Equal(1f, Scale("VideoPlay"));
                // The replayed, older show sits at index 0, so only its flag clears; the newer
                // show at index 1 stays new.
                Assert.False(SavedVideo(0).isNew);
                Assert.True(SavedVideo(1).isNew);

                // 25 seconds outlast the replay, so its end has run by the next checks.
                Host.Wait(25f);
                // The replayed show holds moves 0 to 7, so its last slot names move 7, and the
                // test expects this warning for it.
                Assert.Contains("Warning: index [7] target anim index is 7", run.Log);
                Assert.Contains("Analytics: MyDances_Videos_Watch_duration_unlocked {} (timed end", run.Log);
                // When the replay ends, its stage is removed and the list comes back.
                Assert.Null(Host.Find("environmentParent_New"));
                Assert.False(Data.isPlayingRecord);
                Assert.Equal(1f, Scale("VideoList"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheVotingPopupPlaysARandomVideoAndAVoteClosesItWhenTheVideoEnds()
        {
            using (var run = new GameRun())
            {
                OpenMap(0);
                Host.Tap("RankButton");
                Host.Wait(1f);
                // Listening starts only after the rank list is open, so no earlier dispatch is
                // counted.
                List<string> names = NameButtons();

                // The null argument is what leads the popup to pick a random video, stored in
                // curRandomVideoData.
                Data.showVideoPopupSignal.Dispatch(null); // as the show's voting button does
                Host.Wait(2f);
                RecordVideoData random = Data.curRandomVideoData;
                Assert.NotNull(random);
                Assert.Equal(8, random.animOrderIndex.Count);
                // The maker's name is taken from the label by cutting off its fixed prefix.
                string maker = Text("VotingVideo/Show/ClipBy").Substring("Clip by : ".Length);
                // The maker has to be one of the names the game gives players 1 to 97.
                Assert.Contains(maker, Enumerable.Range(1, 97).Select(Data.getPlayerName));
                Assert.True(Data.isPlayingRecord);
                Assert.Equal(1f, Scale("VotingVideo/Show"));
                Assert.Equal(0f, Scale("RankList"));
                Assert.NotNull(Host.Find("environmentParent_New/" + random.sceneModels[0] + "(Clone)"));
                // Opening the popup counts this first-time flag once.
                Assert.Equal(1, Record.GetInt("First_Time_Flow_VotingVideo_Store_Open"));

                Host.Tap("VotingStar1");
                // Stars are numbered from 0, so a tap on star 1 lights stars 0 and 1 and leaves
                // star 2 off.
                Assert.Equal(new[] { 1f, 1f, 0f }, new[] { 0, 1, 2 }.Select(i => Scale("VotingStar" + i + "/On")));
                Host.Wait(5f);
                Assert.True(Data.isPlayingRecord); // the vote waits for the video's end
                // Five seconds after the vote, the popup has not asked to close, because the video
                // still plays.
                Assert.DoesNotContain("VotingClosePopup", names);

                // After 20 seconds in all, the video has ended, so the popup closes, the random
                // video is cleared and its stage goes.
                Host.Wait(15f);
                Assert.Contains("VotingClosePopup", names);
                Assert.Null(Data.curRandomVideoData);
                Assert.False(Data.videoPopupIsShow);
                Assert.Null(Host.Find("environmentParent_New"));
                Assert.Equal(1f, Scale("RankList"));
                // This test checks only for exceptions in the log, not a clean run.
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void TheRankListSortsTheRivalsAndThePlayerByFansAndARivalsVideoLosesItsNewMark()
        {
            using (var run = new GameRun())
            {
                OpenMap(1000);
                Host.Tap("RankButton");
                Host.Wait(1f);

                Transform grid = Host.Find("RankList/Grid").transform;
                // 101 rows: the rivals plus the player's own row.
                Assert.Equal(101, grid.childCount);
                int[] fans = grid.GetChildren().Select(t => int.Parse(t.Find("Fans").GetComponent<Text>().text)).ToArray();
                // The fans read from the rows must already be in descending order.
                Assert.Equal(fans.OrderByDescending(f => f), fans);
                Assert.Equal(Data.curCharacterName, Text("RankItem_87/Name")); // 87 rivals have more than 1000 fans
                Assert.Equal("1000", Text("RankItem_87/Fans"));
                Assert.Equal("Zia", Text("RankItem_0/Name"));
                // The mini rank's trophy sprite for 1000 fans is the first one.
                Assert.Equal("trophy_1", SpriteName("MiniRank/Trophy"));

                Assert.True(NewFlag("RankItem_0"));
                // Tapping the top row's video plays it in the voting popup with its maker named.
                Host.Tap("RankItem_0/Image_Video");
                Host.Wait(1f);
                Assert.False(NewFlag("RankItem_0"));
                // The top row's video is the last entry of the stored rival list, so index 99
                // loses its new mark while index 98 keeps its own.
                Assert.False(RivalVideo(99).isNew);
                Assert.True(RivalVideo(98).isNew);
                Assert.Equal(1, Record.GetInt("RankVideoWatchedNum"));
                // The watch event carries the rival's character, the player's league and the count
                // of videos watched so far.
                Assert.Contains("Analytics: Rank_Watch_Video_Clicked {Character=Zia_1_1, Player_League=1, Videos_per_User_Count=1}", run.Log);
                Assert.Equal("Clip by : Zia", Text("VotingVideo/Show/ClipBy"));
                Assert.True(Data.videoPopupIsShow);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void WithTheSecondMostFansThePlayerLeadsTheMiniRankOnceTheTopRivalIsLeftOut()
        {
            using (var run = new GameRun())
            {
                OpenMap(50000); // between Zia's 50985 and Viv's 49980
                // These fans open the rank-up popup on the map; it is closed first so the rank
                // button can be tapped.
                Host.Tap("Bg/RankUpClose");
                Host.Wait(1f);
                Host.Tap("RankButton");
                Host.Wait(1f);
                // With the top rival left out of the mini rank, the player comes first, under the
                // "1_1" number sprite, and Viv second.
                Assert.Equal(Data.curCharacterName, Text("MiniRank/Item_0/name"));
                Assert.Equal("1_1", SpriteName("MiniRank/Item_0/rankNum"));
                Assert.Equal("Viv", Text("MiniRank/Item_1/name"));
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void RisingPastTheLeagueLastShownOpensTheRankUpPopupOnceWithTheItemsItUnlocked()
        {
            using (var run = new GameRun())
            {
                Record.RankPopShowLevel = 4; // league 4 shown before
                // These preset counts let the test check that closing the popup resets them.
                Record.EnterSceneCountWithRankPopClose = 3;
                int closed = 0;
                // Counts close dispatches, so the test can require exactly one.
                Host.Get<CloseRankAndVideoSignal>().AddListener(() => closed++);
                OpenMap(22000); // rank 35: league 2
                Assert.True(Data.popupIsShow);
                // The cup shows trophy_4 while the league badge shows league 2.
                Assert.Equal("trophy_4", SpriteName("Bg/Cup"));
                Assert.Equal("league_2", SpriteName("Bg/League"));
                Transform grid = Host.Find("Items/Scroll/Grid").transform;
                Assert.Equal(4, grid.childCount); // leagues 3 and 2 unlock two items each; the template went
                // The expected width is two 100-wide cells plus one 20 gap: 220.
                Assert.Equal(100f * 2 + 20f, grid.GetComponent<RectTransform>().sizeDelta.x);
                Image matIcon = grid.GetChild(0).Find("Image_icon").GetComponent<Image>();
                // The first item shows a material, not a sprite, at 0.8 scale.
                Assert.Null(matIcon.sprite);
                Assert.Equal("effect_pack_2(Clone)", matIcon.material.name);
                Assert.Equal(new Vector3(0.8f, 0.8f, 1f), matIcon.transform.localScale);
                // The top camera draws over the scene without clearing it.
                Assert.Equal(CameraClearFlags.Nothing, Host.Find("TopCamera").GetComponent<Camera>().clearFlags);

                Host.Tap("Bg/RankUpClose");
                Host.Wait(1f);
                Assert.Null(Host.Find("RankUpUnlockUIPrefab(Clone)"));
                Assert.Equal(1, closed);
                Assert.False(Data.popupIsShow);
                // Closing records league 2 as shown and resets the scene count, so the same league
                // does not open the popup again.
                Assert.Equal(2, Record.RankPopShowLevel);
                Assert.Equal(0, Record.EnterSceneCountWithRankPopClose);

                // Reopening the map with the same fans finds the league already shown, and no
                // popup opens.
                Host.Open("Map"); // the league already shown
                Host.Wait(2f);
                Assert.Null(Host.Find("RankUpUnlockUIPrefab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheProfileShowsThePlayerAndItsButtonsOpenTheLeaderboardTheAchievementsTheNameEditAndHome()
        {
            using (var run = new GameRun())
            {
                OpenMap(1000);
                var main = Host.Get<GameMainController>();
                // An age of 30 is stored under the key the main controller reads for the age gate.
                Record.SetData(main.AgeGateAgeKey, 30);
                Record.styleLevel = 3;
                Record.styleProgress = 0.5f;
                Host.Tap("PlayerIcon");
                Host.Wait(1f);

                Assert.Equal(Data.curCharacterName, Text("Panel/Name"));
                Assert.Equal("1000", Text("Panel/Fans"));
                Assert.Equal("Rookie League", Text("Panel/RankName")); // rank 86: the last league
                Assert.Equal("league_5", SpriteName("Panel/RankImage"));
                Assert.Equal("LV.3", Text("Style/Level"));
                // The style bar's fill matches the progress set above: 0.5.
                Assert.Equal(0.5f, Host.Find("Style/Fill").GetComponent<Image>().fillAmount);
                Assert.Equal("LV.1", Text("Dance/Level"));
                Assert.Equal(0f, Scale("Panel/GameCenter")); // Game Center is not on Android

                // The leaderboard and achievements buttons are checked only by the lines they
                // write to the log.
                Host.Tap("Leaderboard/ProfileGameCenter");
                Assert.Contains("Social: leaderboard UI", run.Log);
                Host.Tap("ProfileAchievements");
                Assert.Contains("Social: achievements UI", run.Log);
                Host.Tap("ProfileEditName");
                Host.Wait(1f);
                EditName("Zoey");
                Assert.Equal("Zoey", Text("Panel/Name"));
                Assert.Equal("Zoey", Data.curCharacterName);
                // The new name is stored under the character name key, as well as shown on the
                // panel and in GameData.
                Assert.Equal("Zoey", Record.GetString(Data.characterNameKey)); // the map keeps it

                // The avatar button leads home; seven seconds cover the scene load and the panel's
                // removal.
                Host.Tap("ProfileAvatarButton");
                Host.Wait(7f);
                Assert.Null(Host.Find("ProfileUIPrefab(Clone)"));
                Assert.Equal(GameSceneID.Home, Data.CurSceneID);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void TheDeveloperToolsRunAsWrittenTheTheatrePlaysItsSequenceAndTheHitRecorderKeepsItsFile()
        {
            using (var run = new GameRun())
            {
                Host.Open("Theatre");
                var dancer = Host.Find("TheatreDancer").GetComponent<Animation>();
                // Nothing plays before the key is pressed.
                Assert.False(dancer.isPlaying);

                // Key A plays the clips of the sequence, one after the other.
                Engine.PressKey(KeyCode.A);
                var played = new List<string>();
                // Polls every half second for six seconds, recording each clip the first time it
                // is seen playing, so the list keeps their order.
                for (int i = 0; i < 12; i++)
                {
                    if (dancer.isPlaying && !played.Contains(dancer.clip.name)) played.Add(dancer.clip.name);
                    Host.Wait(0.5f);
                }
                Assert.Equal(new[] { "dance_002", "dance_007", "dance_010", "dance_011", "dance_012" }, played);
                // The sequence's last clip plays at 1.1 times normal speed.
                Assert.Equal(1.1f, dancer["dance_012"].speed);

                string file = Path.Combine(Application.streamingAssetsPath, "SoundHitConfig.json");
                Directory.CreateDirectory(Application.streamingAssetsPath);
                // The file and its backup are deleted first, so the first save writes a file with
                // no backup before it.
                File.Delete(file);
                File.Delete(file + ".back");
                try
                {
                    // Key H while the (one-second) music plays is a hit; saved twice, the first
                    // file is kept as the backup, and loading reads the file back.
                    var tool = Host.Find("HitRecorder").GetComponent<TallenorAudioHitRecordTool>();
                    Engine.ClickGUI("StartMusic");
                    Host.Wait(0.25f);
                    Engine.PressKey(KeyCode.H);
                    // The first H comes at 0.25 seconds, inside the one-second music, and counts;
                    // the second, at 1.25 seconds, comes after it and does not.
                    Host.Wait(1f);
                    Engine.PressKey(KeyCode.H);
                    Assert.Single(tool.hitList);
                    Engine.ClickGUI("SaveRecord");
                    string first = File.ReadAllText(file);
                    Engine.ClickGUI("StartMusic");
                    // This run has no key presses, so the next save writes an empty list and moves
                    // the earlier file to the backup.
                    Host.Wait(1.5f);
                    Engine.ClickGUI("SaveRecord");
                    Assert.Contains("[]", File.ReadAllText(file));
                    Assert.Equal(first, File.ReadAllText(file + ".back"));

                    // Copying the backup back makes the load read the one-hit file; the test
                    // expects one hit and this error-level log line.
                    File.Copy(file + ".back", file, true);
                    Engine.ClickGUI("LoadRecord");
                    Assert.Single(tool.hitList);
                    Assert.Contains("Error: Load record 1", run.Log);
                }
                finally
                {
                    // The files are removed even when an assertion fails, so they do not carry
                    // over into other runs.
                    File.Delete(file);
                    File.Delete(file + ".back");
                }
            }
        }

        [Fact]
        public void APausedReplayStandsStillAndBackWhilePausedStopsItAndRestoresTimeAndSound()
        {
            using (var run = new GameRun())
            {
                OpenMap(0);
                SaveShow("1_0", 0);
                var sound = Host.Get<SoundManager>();
                ReplayOldestVideo();
                // The replay pauses the music layer as it starts.
                Assert.True(sound.IsLayerPaused(SoundLayer.Music));

                Host.Tap("VideoPause");
                // Pausing stops game time and the main sound layer.
                Assert.Equal(0f, Time.timeScale);
                Assert.True(sound.IsLayerPaused(SoundLayer.Main));
                // 30 seconds is longer than a replay runs, yet with time stopped the replay is
                // still on.
                Host.Wait(30f);
                Assert.True(Data.isPlayingRecord); // the show's waits stand still
                Assert.NotNull(Host.Find("environmentParent_New"));

                // Back, while paused, ends the replay, restores time scale 1 and unpauses both
                // sound layers.
                Host.Tap("VideoBack");
                Host.Wait(1f);
                Assert.Equal(1f, Time.timeScale);
                Assert.False(sound.IsLayerPaused(SoundLayer.Main));
                Assert.False(sound.IsLayerPaused(SoundLayer.Music));
                Assert.False(Data.isPlayingRecord);
                Assert.Null(Host.Find("environmentParent_New"));
                Assert.Equal(1f, Scale("VideoList"));
                Assert.Equal(0f, Scale("VideoPlay"));
                run.AssertClean();
            }
        }

        [Fact]
        public void OnlyThePlayersOwnRankRowShowsItsVideoEditsTheNameAndOpensHome()
        {
            using (var run = new GameRun())
            {
                OpenMap(1000);
                SaveShow("1_0", 0);
                int closed = 0;
                Host.Get<CloseRankAndVideoSignal>().AddListener(() => closed++);
                Host.Tap("RankButton");
                Host.Wait(1f);

                // The player's row has a saved video, so its video button shows, but without a new
                // flag.
                Assert.True(Host.Find("RankItem_87/Image_Video").activeSelf);
                Assert.False(NewFlag("RankItem_87"));
                // The player's row in the list and the second mini-rank entry show the same name.
                Assert.Equal(Data.curCharacterName, Text("MiniRank/Item_1/name"));
                Assert.Equal(Text("RankItem_87/Name"), Text("MiniRank/Item_1/name"));

                Host.Tap("RankItem_86/Image_Avatar_BG");
                Host.Tap("RankItem_86/Name");
                // Rows other than the player's ignore taps on the avatar and the name; the host
                // logs such taps.
                Assert.Contains("Host: RankItem_86/Image_Avatar_BG takes no touch", run.Log);
                Assert.Contains("Host: RankItem_86/Name takes no touch", run.Log);

                Assert.False(Host.Tap("RankItem_87/Name")); // below the list's view until it scrolls
                // Dragging the list 6800 scrolls the player's row into view.
                Host.Drag("RankList", 0f, 6800f);
                Host.Tap("RankItem_87/Name");
                Host.Wait(1f);
                EditName("Zoey");
                Assert.Equal("Zoey", Text("RankItem_87/Name"));
                // The new name reaches both the list row and the mini rank at once.
                Assert.Equal("Zoey", Text("MiniRank/Item_1/name"));

                // The player's own avatar closes the rank list, dispatching the close signal once,
                // and loads the home scene.
                Host.Tap("RankItem_87/Image_Avatar_BG");
                Host.Wait(7f);
                Assert.Null(Host.Find("RankBackground(Clone)"));
                Assert.Equal(1, closed);
                Assert.False(Data.popupIsShow);
                Assert.Equal(GameSceneID.Home, Data.CurSceneID);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }

        [Fact]
        public void TheFullVersionShowsTheRankUpTrophyAloneAndHidesTheVotingOffer()
        {
            using (var run = new GameRun())
            {
                // League 4 shown before, with 22000 fans, opens the popup at league 2, here in its
                // full-version layout.
                Record.RankPopShowLevel = 4;
                GameRun.Buy(GameProductID.FullVersion);
                OpenMap(22000);
                Assert.Equal("trophy_4", SpriteName("BgFull/Cup"));
                Assert.Equal("league_2", SpriteName("BgFull/League"));
                // In the full version the item panel and the plain background are scaled to 0, and
                // the grid keeps only its template.
                Assert.Equal(0f, Scale("TopCamera/Canvas/Items"));
                Assert.Equal(0f, Scale("RankUpUnlockUIPrefab(Clone)/Bg"));
                Assert.Equal(new[] { "Item" }, Host.Find("Items/Scroll/Grid").transform.GetChildren().Select(t => t.name));
                Host.Tap("RankButton"); // no rank list while the popup shows
                // The rank list does not open while the rank-up popup shows.
                Assert.Null(Host.Find("RankBackground(Clone)"));
                Host.Tap("BgFull/RankUpClose");
                Host.Wait(1f);

                Host.Tap("RankButton");
                Host.Wait(1f);
                Host.Tap("RankItem_0/Image_Video");
                Host.Wait(1f);
                // In the full version the voting popup's store offer is hidden, and its impression
                // event is never logged.
                Assert.Equal(0f, Scale("VotingVideo/Show/Store"));
                Assert.DoesNotContain("Voting_popup_impression_with_special_offer", run.Log);
                Assert.DoesNotContain("Exception: ", run.Log);
            }
        }
    }
}
