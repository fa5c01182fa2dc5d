/*
 * Drives the Dress scene through the host: it enters the scene by the load signal, picks
 * categories and items, and reads the score, the record, the objects worn under MainCharacter, and
 * the targets of Next and the bubble. The first item worn in a category adds 20. A later,
 * different item in a category that has already changed adds 10, so 20 then 30. Five categories
 * therefore reach 100, which finishes the scene. ReturningPlayer seeds the record and restarts on
 * the same save folder before EnterDress. Each GameRun ends with AssertClean.
 */
using System.IO;
using System.Linq;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Dress up: the categories and clothes of the catalogue, clothes put on and taken
    /// off the player's character, the coins they give, the finish, and the outfit kept in the
    /// record.</summary>
    public class DressTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        /// <summary>
        /// This is the progress value GameData keeps for the Dress scene. The tests read 0, 20, 30,
        /// 80 and 100 from it.
        /// </summary>
        static float Score { get { return Data.GetSceneValue(GameSceneID.Dress); } }

        /// <summary>Enters the dress scene as a load button does, through the transition.</summary>
        static void EnterDress()
        {
            // The result of the age-gate tap is not checked. The seven-second wait covers the
            // transition into the scene.
            Host.Tap("AgeGateOK");
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Dress);
            Host.Wait(7f);
        }

        static string[] Children(string name)
        {
            // Only direct children are listed, in hierarchy order, so the assertions check the
            // order as well as the names.
            return Host.Find(name).transform.Cast<Transform>().Select(t => t.name).ToArray();
        }

        /// <summary>Chooses the category and taps its item, then waits for the coins.</summary>
        static void Wear(string category, string item)
        {
            // The tap is asserted, so a missing item fails the test at this point. The one-second
            // wait lets the grid refill; the four-second wait is for the coins.
            Host.Tap(category);
            Host.Wait(1f);
            Assert.True(Host.Tap("Gride_CategoryItems/" + item));
            Host.Wait(4f);
        }

        /// <summary>Dresses five categories (100 points), then waits for the star popup to close.</summary>
        static void Finish()
        {
            // The first item of each of five categories gives 5 × 20 = 100.
            foreach (string category in new[] { "Top", "Bottom", "Tights", "Shoes", "Earrings" })
                Wear("Dressup_" + category, category.ToLower() + "_001");
            Assert.Equal(100f, Score);
            // This polls for up to 20 seconds, one second at a time. The assertion after the loop
            // fails if the popup is still open.
            for (int i = 0; i < 20 && Host.Find("FinishedStarPrefab(Clone)") != null; i++)
                Host.Wait(1f);
            Assert.Null(Host.Find("FinishedStarPrefab(Clone)"));
        }

        /// <summary>A player past the tutorial (with her avatar) who has been here before, with
        /// that outfit.</summary>
        static void ReturningPlayer(GameRun run, int currentStar, int maxStar, params string[] outfit)
        {
            // The avatar is saved first, the tutorial is marked over, and Dress is marked as
            // already entered. Then the stars and outfit are set and the game restarts on the same
            // save folder.
            MapTests.SaveAvatar();
            Record.curGuideIndex = Data.GuideNum;
            Record.SetFirstEnteredScene(GameSceneID.Dress, false);
            Record.currentStar = currentStar;
            Record.maxStar = maxStar;
            Record.GetCharacterRecordDataList = outfit.ToList();
            run.Restart();
        }

        /// <summary>Whether the item's button shows that mark ("Selected" or "Lock").</summary>
        static bool Marked(string item, string mark)
        {
            // Transform.Find also returns inactive children, so activeSelf tells whether the mark
            // is actually shown.
            return Host.Find("Gride_CategoryItems/" + item).transform.Find(mark).gameObject.activeSelf;
        }

        /// <summary>Where the next button and the thought bubble (shown or not) lead.</summary>
        static GameSceneID[] Targets()
        {
            // The result is Next's target followed by the bubble's target. The bubble background
            // is reached by Transform.Find so that it is found even when hidden.
            return new[] { Host.Find("Next"), Host.Find("BubbleHolder").transform.Find("BubbleBg").gameObject }
                .Select(b => b.GetComponent<GameLoadLevelButtonView>().targetSceneId).ToArray();
        }

        [Fact]
        public void ClothesPickedCategoryByCategoryFillTheBarFinishTheSceneAndStayOnTheCharacter()
        {
            using (var run = new GameRun())
            {
                EnterDress();
                // Leotards is the first category, and its three items fill the grid on entry.
                Assert.Equal(new[] { "Dressup_Leotards", "Dressup_Top", "Dressup_Bottom", "Dressup_Tights", "Dressup_Shoes",
                    "Dressup_Earrings", "Dressup_Hairdeco" }, Children("Gride - BigCategory"));
                Assert.Equal(new[] { "leotard_001", "leotard_002", "leotard_003" }, Children("Gride_CategoryItems"));
                // The first visit gives the scene's star and starts the tutorial's dress step.
                Assert.Equal(1, Record.currentStar);
                Assert.Equal(1, Record.curGuideIndex);
                Assert.Contains(GameSceneID.Dress, Data.CompleteSceneData);
                Assert.False(Record.firstEnterScene(GameSceneID.Dress));
                Assert.Equal("Pick an outfit for your first show!", Host.Find("TipLeft/TextParent/Text").GetComponent<UnityEngine.UI.Text>().text);

                // The item appears as a child of MainCharacter and shows as selected, and the
                // first item of Top adds 20.
                Wear("Dressup_Top", "top_002");
                Assert.Equal(new[] { "top_001", "top_002", "top_003" }, Children("Gride_CategoryItems"));
                Assert.NotNull(Host.Find("MainCharacter/top_002"));
                Assert.True(Marked("top_002", "Selected"));
                Assert.Equal(20f, Score);

                foreach (string[] pick in new[] { new[] { "Dressup_Bottom", "bottom_001" }, new[] { "Dressup_Tights", "tights_002" },
                    new[] { "Dressup_Shoes", "shoes_001" } })
                    Wear(pick[0], pick[1]);
                // Shoes make her show off her legs (a lower-body blend).
                Assert.Contains(Host.Find("MainCharacter").GetComponent<Animator>().GetFloat("Blend"), new[] { 2f, 3f, 4f });
                Assert.Equal(80f, Score);
                // After four categories the score is 80, and the completion count is still 0. The
                // fifth category brings the score to 100 and the count to 1.
                Assert.Equal(0, Record.dressSceneTimes);

                Wear("Dressup_Earrings", "earrings_001");
                Assert.Equal(100f, Score);
                Assert.Equal(1, Record.dressSceneTimes);
                Assert.NotNull(Host.Find("FinishedStarPrefab(Clone)"));
                Host.Wait(8f);
                Assert.Null(Host.Find("FinishedStarPrefab(Clone)"));
                Assert.True(Host.Find("Next").activeSelf);

                // Next leads to MainScene. The record keeps the outfit in the order it was picked,
                // and a fresh portrait file is written.
                Host.Tap("Next");
                Host.Wait(7f);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Contains("Analytics: First_Time_Flow_2_Return_To_Selection_After_DU {Clicked=V}", run.Log);
                Assert.Equal(new[] { "top_002", "bottom_001", "tights_002", "shoes_001", "earrings_001" }, Record.GetCharacterRecordDataList);
                Assert.NotNull(Host.Find("MainCharacter/earrings_001"));
                Assert.Null(Host.Find("MirrorModel")); // the scene's mirror does not go with her
                var plugins = Host.Get<GamePluginManager>();
                Assert.True(File.Exists(plugins.GetTexturePersistentDataPath(plugins.characterAvatarImagePath))); // her new portrait
                run.AssertClean();
            }
        }

        [Fact]
        public void AnItemOfTheSameCategoryReplacesTheWornOneATapTakesItOffAndEachItemGivesCoinsOnce()
        {
            using (var run = new GameRun())
            {
                EnterDress();
                Wear("Dressup_Top", "top_001");
                Assert.Equal(20f, Score); // the first item of a category

                // The new top replaces the worn one, so only one top_ child remains, and the
                // selection mark moves with it.
                Assert.True(Host.Tap("Gride_CategoryItems/top_002"));
                Host.Wait(4f);
                Assert.Equal(new[] { "top_002" }, Children("MainCharacter").Where(n => n.StartsWith("top_")));
                Assert.False(Marked("top_001", "Selected"));
                Assert.True(Marked("top_002", "Selected"));
                Assert.Equal(30f, Score); // another item of a category already changed

                // Tapping the worn item takes it off. Wearing top_002 and then top_001 again
                // leaves the score at 30, since each item pays only once.
                Host.Tap("Gride_CategoryItems/top_002");
                Host.Wait(1f);
                Assert.DoesNotContain(Children("MainCharacter"), n => n.StartsWith("top_"));
                Assert.False(Marked("top_002", "Selected"));
                Host.Tap("Gride_CategoryItems/top_002");
                Host.Tap("Gride_CategoryItems/top_001");
                Host.Wait(4f);
                Assert.Equal(new[] { "top_001" }, Children("MainCharacter").Where(n => n.StartsWith("top_")));
                Assert.Equal(30f, Score);
                run.AssertClean();
            }
        }

        [Fact]
        public void ALockedItemOpensTheMiniStoreUntilAllItemsAreBought()
        {
            using (var run = new GameRun())
            {
                EnterDress();
                // leotard_003 is locked. Tapping it opens the mini store, and nothing is worn or
                // scored until AllItems is bought.
                Assert.True(Marked("leotard_003", "Lock"));
                Assert.False(Marked("leotard_002", "Lock"));
                Host.Tap("Gride_CategoryItems/leotard_003");
                Host.Wait(4f);
                Assert.NotNull(Host.Find("MiniStorePrefab(Clone)"));
                Assert.Null(Host.Find("MainCharacter/leotard_003"));
                Assert.Equal(0f, Score);

                Host.Tap("CloseButton");
                Host.Wait(1f);
                GameRun.Buy(GameProductID.AllItems);
                Assert.False(Marked("leotard_003", "Lock"));
                Host.Tap("Gride_CategoryItems/leotard_003");
                Host.Wait(4f);
                Assert.NotNull(Host.Find("MainCharacter/leotard_003"));
                Assert.Equal(20f, Score);
                run.AssertClean();
            }
        }

        [Fact]
        public void AReturningPlayersOutfitShowsAsWornAndAnItemOfItsCategoryReplacesItInTheRecord()
        {
            using (var run = new GameRun())
            {
                // The outfit from the last visit is seeded: top_001 and shoes_002, with zero
                // current stars and a maximum of two.
                ReturningPlayer(run, 0, 2, "top_001", "shoes_002");
                EnterDress();
                Assert.Equal(0, Record.currentStar); // no second star for a second visit
                Assert.Equal(Data.GuideNum, Record.curGuideIndex);
                Assert.True(Host.Find("BackMapButton").activeSelf);
                Host.Tap("Dressup_Top");
                Host.Wait(1f);
                Assert.True(Marked("top_001", "Selected"));

                // The record drops top_001 and appends top_003 after the entries it keeps, giving
                // shoes_002 then top_003.
                Host.Tap("Gride_CategoryItems/top_003");
                Host.Wait(1f);
                Assert.Null(Host.Find("MainCharacter/top_001"));
                Host.Tap("BackMapButton");
                Host.Wait(7f);
                Assert.Equal("Map", Engine.activeScene);
                Assert.Equal(new[] { "shoes_002", "top_003" }, Record.GetCharacterRecordDataList);
                run.AssertClean();
            }
        }

        [Fact]
        public void AfterTheTutorialNextLeadsToTheDanceUntilTheStarsAreFullAndTheBubbleToTheShowForTheLastStar()
        {
            using (var run = new GameRun())
            {
                // Going from 0 to 1 star out of 3 sends both Next and the bubble to Dance. Going
                // from 1 to 2 out of 2 sends Next to MainScene and the bubble to Show.
                ReturningPlayer(run, 0, 3);
                EnterDress();
                Finish();
                Assert.Equal(1, Record.currentStar);
                Assert.Equal(new[] { GameSceneID.Dance, GameSceneID.Dance }, Targets());
                run.AssertClean();
            }
            using (var run = new GameRun())
            {
                ReturningPlayer(run, 1, 2);
                EnterDress();
                Finish();
                Assert.Equal(2, Record.currentStar);
                Assert.Equal(new[] { GameSceneID.MainScene, GameSceneID.Show }, Targets());
                run.AssertClean();
            }
        }

        [Fact]
        public void OnceFinishedAZoomedCameraGoesBackOutAfterTenSecondsWithoutATapAndATapStartsTheCountAgain()
        {
            using (var run = new GameRun())
            {
                ReturningPlayer(run, 0, 3);
                EnterDress();
                Finish();
                Transform camera = Host.Find("Main Camera").transform;
                // Choosing Bottom zooms the camera to z = 20. Tapping the same category restarts
                // the count without changing the view. The camera is still at 20 six seconds later
                // and back at 28.01 eleven seconds later.
                Host.Tap("Dressup_Bottom");
                Host.Wait(6f);
                Assert.Equal(20f, camera.localPosition.z, 2);
                Host.Tap("Dressup_Bottom"); // the chosen category: only the tap counts
                Host.Wait(6f);
                Assert.Equal(20f, camera.localPosition.z, 2);
                Host.Wait(5f);
                Assert.Equal(28.01f, camera.localPosition.z, 2);
                run.AssertClean();
            }
        }
    }
}
