/*
 * Drives the Dance scene through the test host and checks what each tap, drag and wait leaves
 * behind in GameData, the record model, the animators and the UI. Each test uses its own GameRun,
 * so it has its own save folder and log, and most tests end with AssertClean. The helpers build
 * host object names from indices ("DanceMove_n" for a move, "DanceListItem_n" for a slot) and wait
 * after each gesture so the scene can settle before the next read. The routine is read from
 * designDanceDataArray: eight slots, where -1 marks an empty one.
 */
using System.Linq;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Designing the routine, previewing and saving it, pausing, leaving and the music
    /// list in the Dance scene.</summary>
    public class DanceDesignTests
    {
        /// <summary>
        /// This is fetched from the host on every access rather than kept in a field, so each
        /// assertion reads whatever instance the current run holds.
        /// </summary>
        static GameData Data { get { return Host.Get<GameData>(); } }

        static Animator Dancer(string name) { return Host.Find(name).GetComponent<Animator>(); }

        /// <summary>Drags an object (a move, or a filled slot) onto a slot of the routine.</summary>
        static void DragOnto(string name, int slot)
        {
            // Host.Drag takes an offset, not a target. The offset is the world-space gap between
            // the object and the slot: from (1, 2) to (4, 0), the drag is (3, -2).
            Vector3 from = Host.Find(name).transform.position;
            Vector3 to = Host.Find("DanceListItem_" + slot).transform.position;
            Host.Drag(name, to.x - from.x, to.y - from.y);
            Host.Wait(0.5f);
        }

        /// <summary>
        /// The moves are tapped in the order given, with half a second after each. For example,
        /// TapMoves(4, 1, 7, 0) later reads back as 4, 1, 7, 0 in the first four slots.
        /// </summary>
        static void TapMoves(params int[] moves)
        {
            foreach (int move in moves)
            {
                Host.Tap("DanceMove_" + move);
                Host.Wait(0.5f);
            }
        }

        /// <summary>
        /// "On" here means the button's Image takes touches, which is what raycastTarget controls.
        /// It does not mean the button is visible.
        /// </summary>
        static bool ButtonOn(string name) { return Host.Find(name).GetComponent<Image>().raycastTarget; }

        [Fact]
        public void TheCrewDancesAlongAndMovesGoIntoTheSlotsByTapAndDragButLockedOnesStayLocked()
        {
            using (var run = new GameRun())
            {
                Host.Open("Dance");
                Assert.True(Dancer("MainCharacter").GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                Assert.Equal(new Vector3(-1f, 0f, -0.9f), Host.Find("TempRole_1_Root").transform.localPosition);
                Assert.Equal("ShowAnimController_girl", Dancer("TempRole_1").runtimeAnimatorController.name);
                Assert.Equal("ShowAnimController_boy", Dancer("TempRole_2").runtimeAnimatorController.name);
                Assert.True(Host.Find("SkillCell_0/Tip_Hand").activeSelf);

                // A tapped move goes into slot 0. The Blend parameter of both the lead and
                // TempRole_2 then equals the move's index (2), and the first teaching hint is
                // consumed.
                TapMoves(2);
                Assert.Equal(2, Data.designDanceDataArray[0]);
                Assert.Equal(2f, Dancer("MainCharacter").GetFloat("Blend"));
                Assert.Equal(2f, Dancer("TempRole_2").GetFloat("Blend"));
                Assert.Equal(1, Host.Get<GameRecordStateModel>().ShowTeachStep);
                Assert.Null(Host.Find("SkillCell_0/Tip_Hand"));

                // A dragged move lands in the slot it is dropped on, leaving slots 1 and 2 empty,
                // and the move's "Move" child snaps back to its origin.
                DragOnto("DanceMove_5", 3);
                Assert.Equal(new[] { 2, -1, -1, 5, -1, -1, -1, -1 }, Data.designDanceDataArray);
                Assert.Equal(Vector3.zero, Host.Find("DanceMove_5/Move").transform.localPosition);

                Host.Tap("DanceListItemRemove_0");
                Assert.Equal(-1, Data.designDanceDataArray[0]);
                Assert.Null(Host.Find("DanceListItemRemove_0"));

                // Move 9 carries a lock and cannot be tapped until the 300-unit drag at the next
                // line scrolls the list.
                Assert.True(Host.Find("DanceMove_9/Lock").activeSelf);
                Assert.False(Host.Tap("DanceMove_9")); // off the screen until the list scrolls
                Host.Drag("DanceMove_4", -300f, 0f);
                // Tapping locked move 9 opens the mini store for DanceMoves. Dragging move 10 onto
                // slot 1 then adds nothing, so only slot 3 still holds a move.
                TapMoves(9);
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);
                DragOnto("DanceMove_10", 1);
                Assert.Equal(new[] { -1, -1, -1, 5, -1, -1, -1, -1 }, Data.designDanceDataArray);
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
                Assert.Equal(GameProductID.DanceMoves, Data.LimitShowSceneProductId);
                run.AssertClean();
            }
        }

        [Fact]
        public void ThePreviewPlaysEachFilledSlotAndSavingKeepsTheRoutineAddsAStarAndGoesOn()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                Data.CurSceneID = GameSceneID.Dance;
                Host.Open("Dance");
                // Four filled slots enable both the preview and the complete button.
                TapMoves(4, 1, 7, 0);
                Assert.True(ButtonOn("PlayDancePreivew"));
                Assert.True(ButtonOn("DanceComplete"));
                Assert.Equal(Vector3.one, Host.Find("FeedTipHand_3").transform.localScale); // the hint on a button

                // The preview starts at slot 0, whose move is 4, in the Blend Tree state with
                // Blend set to 4.
                Host.Tap("PlayDancePreivew");
                Animator dancer = Dancer("MainCharacter");
                Assert.True(dancer.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"));
                Assert.Equal(4f, dancer.GetFloat("Blend"));
                Host.Wait(0.5f);
                Assert.True(Host.Find("Progress_0").GetComponent<Image>().fillAmount > 0.4f);
                // The stage's animator controller ends a move by going back to Idle.
                dancer.Play("Idle", 0, 0);
                Host.Wait(0.1f);
                // Once the first move ends, the preview goes on to slot 1, whose move is 1.
                Assert.Equal(1f, dancer.GetFloat("Blend"));

                // The 22 seconds of waiting cover the star popup appearing, the star popup
                // closing, the saved popup, and the move on to the next scene.
                Host.Tap("DanceComplete");
                Host.Wait(5f);
                Assert.NotNull(Host.Find("FinishedStarPrefab(Clone)"));
                // The popup's star view closes it when its animation ends.
                Host.Wait(5f);
                Assert.Null(Host.Find("FinishedStarPrefab(Clone)"));
                Assert.NotNull(Host.Find("SavedPopup"));
                Host.Wait(12f);

                // The designed routine is copied into the record, one star is added, Dance counts
                // as complete, the game moves to MakeUp, and the dance step is reset.
                Assert.Equal(new[] { 4, 1, 7, 0, -1, -1, -1, -1 }, record.designDanceStepDataList);
                Assert.Equal(1, record.currentStar);
                Assert.Contains(GameSceneID.Dance, Data.CompleteSceneData);
                Assert.Equal("MakeUp", Engine.activeScene);
                Assert.Equal(DanceStep.None, Data.curDanceStep);
                run.AssertClean();
            }
        }

        [Fact]
        public void PauseStopsTimeUntilResumedLeavingAsksFirstAndTheMusicListHidesItself()
        {
            using (var run = new GameRun())
            {
                // The home button is hidden while the first-time guide runs.
                Host.Get<GameRecordStateModel>().curGuideIndex = Data.GuideNum;
                Host.Open("Dance");
                var music = Host.Find("music_default").GetComponent<AudioSource>();
                Assert.True(music.isPlaying);
                // The music list starts open at x = 0 and has slid to x = 154 within 1.5 seconds.
                Assert.Equal(0f, Host.Find("MusicItemList").transform.localPosition.x);
                Host.Wait(1.5f);
                Assert.Equal(154f, Host.Find("MusicItemList").transform.localPosition.x);

                bool paused = false;
                Data.pauseGameSignal.AddListener(p => paused = p);
                // Pausing sets timeScale to 0, dispatches true on the pause signal and stops the
                // music. Closing the pause menu undoes all three.
                Host.Tap("DanceMusicPause");
                Assert.Equal(0f, Time.timeScale);
                Assert.True(paused);
                Assert.False(music.isPlaying);
                Host.Tap("DanceMusicClose");
                Host.Wait(0.5f);
                Assert.Equal(1f, Time.timeScale);
                Assert.True(music.isPlaying);
                Assert.Null(Host.Find("DanceMusicPauseUIPrefab(Clone)"));

                // The hide timer counts from the open. At 0.5 and 5.5 seconds after the tap the
                // list is still at 0; by 6.5 seconds it is at 154.
                Host.Tap("MusicListOpen");
                Host.Wait(0.5f);
                Assert.Equal(0f, Host.Find("MusicItemList").transform.localPosition.x);
                Host.Wait(5f);
                Assert.Equal(0f, Host.Find("MusicItemList").transform.localPosition.x);
                Host.Wait(1f);
                Assert.Equal(154f, Host.Find("MusicItemList").transform.localPosition.x);

                // The leave confirmation keeps time stopped until OK is tapped, and time is
                // running again in MainScene.
                Host.Tap("ShowBackToMap");
                Assert.Equal(0f, Time.timeScale);
                Host.Tap("ShowConfirmOk");
                Host.Wait(8f);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Equal(1f, Time.timeScale);
                run.AssertClean();
            }
        }

        [Fact]
        public void SlotsPastTheFourthOfferDanceTimeUntilBoughtAndAFullRoutineTakesATappedMoveInTheCurrentSlot()
        {
            using (var run = new GameRun())
            {
                Host.Open("Dance");
                // Slot 5 is past the fourth. Without DanceTime, a drop there leaves the slot empty
                // and opens the store for that product.
                DragOnto("DanceMove_1", 5);
                Assert.Equal(-1, Data.designDanceDataArray[5]);
                Assert.Equal(GameProductID.DanceTime, Data.LimitShowSceneProductId);
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);

                // With the four open slots filled, the routine is full, and a tapped move replaces
                // the one in the current slot: 3 becomes 6.
                TapMoves(0, 1, 2, 3);
                Assert.True(Data.designDanceIsFull);
                TapMoves(6);
                Assert.Equal(new[] { 0, 1, 2, 6, -1, -1, -1, -1 }, Data.designDanceDataArray);

                // After DanceTime is bought, emptying slot 3 clears the full flag and disables
                // complete. The next tap refills slot 3, and slot 6 now takes a drag.
                GameRun.Buy(GameProductID.DanceTime);
                Host.Tap("DanceListItemRemove_3");
                Assert.False(Data.designDanceIsFull);
                Assert.False(ButtonOn("DanceComplete"));
                TapMoves(7);
                Assert.Equal(7, Data.designDanceDataArray[3]);
                DragOnto("DanceMove_4", 6);
                Assert.Equal(4, Data.designDanceDataArray[6]);
                Assert.Equal(8, Data.listAvailableDanceItem.Count);
            }
        }

        [Fact]
        public void AFilledSlotDraggedOntoAnotherTradesMovesWithItAndAShortDragChangesNothing()
        {
            using (var run = new GameRun())
            {
                Host.Open("Dance");
                TapMoves(3, 5);
                // Slot 0 dropped on empty slot 2 moves its 3 there. Slot 0 is left empty and loses
                // its remove button, and slot 2 becomes current.
                DragOnto("DanceListItem_0", 2);
                Assert.Equal(new[] { -1, 5, 3, -1 }, Data.designDanceDataArray.Take(4));
                Assert.Null(Host.Find("DanceListItemRemove_0"));
                Assert.Equal(2, Data.curDanceListIndex);

                DragOnto("DanceListItem_1", 2);
                Assert.Equal(new[] { -1, 3, 5, -1 }, Data.designDanceDataArray.Take(4));
                // A 30-unit drag does nothing. A drop on slot 6, which is still locked, also does
                // nothing, and slot 2 goes back to its own place.
                Host.Drag("DanceListItem_1", 30f, 0f);
                DragOnto("DanceListItem_2", 6);
                Assert.Equal(new[] { -1, 3, 5, -1, -1, -1, -1, -1 }, Data.designDanceDataArray);
                Assert.Equal(new Vector3(-150f, 0f), Host.Find("DanceListItem_2").transform.localPosition);

                // The preview is off until four moves are in, and then plays them from the first.
                Assert.False(ButtonOn("PlayDancePreivew"));
                // The two taps fill the empty slots 0 and 3 in order, and the preview begins with
                // slot 0's move, 7.
                TapMoves(7, 0);
                Assert.Equal(new[] { 7, 3, 5, 0 }, Data.designDanceDataArray.Take(4));
                Host.Tap("PlayDancePreivew");
                Assert.Equal(7f, Dancer("MainCharacter").GetFloat("Blend"));
                run.AssertClean();
            }
        }

        [Fact]
        public void HomeFromThePauseMenuKeepsTheGamePausedWhileAskingAndTheMusicListClosesTheMenu()
        {
            using (var run = new GameRun())
            {
                Host.Open("Dance");
                // Home from the pause menu closes the menu but keeps timeScale at 0 while the
                // leave confirmation shows. Closing the confirmation resumes time.
                Host.Tap("DanceMusicPause");
                Host.Tap("DanceMusicHome");
                Host.Wait(0.5f);
                Assert.Equal(0f, Time.timeScale);
                Assert.Null(Host.Find("DanceMusicPauseUIPrefab(Clone)"));
                Host.Tap("ShowConfirmClose");
                Host.Wait(0.5f);
                Assert.Equal(1f, Time.timeScale);
                Assert.Null(Host.Find("ShowLeaveConfirmPopup(Clone)"));

                Host.Tap("DanceMusicPause");
                Host.Tap("MusicListOpen");
                Host.Wait(0.5f);
                Assert.Equal(1f, Time.timeScale);
                Assert.Null(Host.Find("DanceMusicPauseUIPrefab(Clone)"));
                Assert.Equal(0f, Host.Find("MusicItemList").transform.localPosition.x);
                Assert.Equal("Dance", Engine.activeScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void BackAfterCompletingFinishesAtOnceAtTheLastStarToTheHubAndAReturnStartsAfresh()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                // The record is set to the last crew group, where TempRole_1 is absent. It starts
                // at one star, so this completion adds the next one.
                record.currentStar = 1;
                record.curCrewGroupIndex = Data.crewGroupsList.Count - 1;
                Host.Open("Dance");
                Assert.Null(Host.Find("TempRole_1"));
                TapMoves(0, 1, 2, 3);
                Host.Tap("DanceComplete");
                var back = (IBackButtonListener)Host.Find("GameDanceSceneManager").GetComponent<GameDanceSceneManager>();
                // Both presses of back report that they were handled. The second one finishes the
                // visit and leaves for MainScene with the routine saved.
                Assert.True(back.HandleBackButtonPress());
                Assert.True(back.HandleBackButtonPress());
                Host.Wait(8f);
                Assert.Equal(2, record.currentStar);
                Assert.Equal("MainScene", Engine.activeScene);
                Assert.Equal(new[] { 0, 1, 2, 3, -1, -1, -1, -1 }, record.designDanceStepDataList);

                // On reopening, the previous routine is cleared, so the first tap goes into slot
                // 0, and opening the scene alone adds no star.
                Host.Open("Dance");
                Assert.Equal(-1, Data.designDanceDataArray.Max());
                Assert.Equal(Vector3.zero, Host.Find("MainCharacter_Root").transform.localPosition);
                TapMoves(5);
                Assert.Equal(5, Data.designDanceDataArray[0]);
                Assert.Equal(2, record.currentStar);
                run.AssertClean();
            }
        }
    }
}
