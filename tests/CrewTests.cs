/*
 * Exercises the crew selection scene. OpenSelectCrew answers the age gate and opens SelectCrew.
 * Page taps an arrow and waits one second per page. LockPart finds a part of a group's lock item
 * by child index, and Skin reads the colour of a crew member's mesh material. Tests set record
 * fields such as the guide index or the saved crew before opening the scene. They then check what
 * Select, the lock, the video button or a purchase leave in the record, and which scene loads.
 */
using System.Collections.Generic;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Choosing the crew and its skin colours, and unlocking a crew.</summary>
    public class CrewTests
    {
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static void OpenSelectCrew()
        {
            // Confirming without AgeUp taps answers the gate with age 0.
            Host.Tap("AgeGateOK");
            Host.Open("SelectCrew");
        }

        // The lock items are made in the order of the groups.
        static GameObject LockPart(int group, string part)
        {
            // The child index equals the group index, so LockPart(5, "Lock") is the lock of the
            // sixth group.
            return Host.Find("CrewLockPanel").transform.GetChild(group).Find(part).gameObject;
        }

        static Color Skin(string part) { return Host.Find(part).GetComponent<SkinnedMeshRenderer>().material.color; }

        static void Page(string arrow, int times)
        {
            for (int i = 0; i < times; i++)
            {
                Host.Tap(arrow);
                // One second per tap lets each paging move finish before the next.
                Host.Wait(1f);
            }
        }

        [Fact]
        public void ADragAcrossTheScreenPagesToTheNextCrew()
        {
            using (var run = new GameRun())
            {
                var pages = new List<int>();
                Host.Get<SelectCrewSignal>().AddListener(pages.Add);
                OpenSelectCrew();
                // The crews stand a third of the view apart, as the main camera sees them.
                Host.Drag("Crew0_TempRole_1", -600f, 0f);
                Host.Wait(1f);
                Assert.Equal(1, pages[pages.Count - 1]);
                // The camera ends centred on crew 1, and the page marker moves to the second page.
                Assert.Equal(Host.Find("Crew1_TempRole_1").transform.position.x, Camera.main.transform.position.x, 3);
                Assert.Equal(Host.Find("Pages/page1").transform.position, Host.Find("PageSelect").transform.position);
                run.AssertClean();
            }
        }

        [Fact]
        public void ACrewIsChosenWithItsSkinColoursAfterPaging()
        {
            using (var run = new GameRun())
            {
                var pages = new List<int>();
                Host.Get<SelectCrewSignal>().AddListener(pages.Add);
                OpenSelectCrew();
                // One lock item per crew group.
                Assert.Equal(Host.Get<GameData>().crewGroupsList.Count, Host.Find("CrewLockPanel").transform.childCount);
                Assert.Null(Host.Find("LeftBtn")); // the first crew shows

                Page("RightBtn", 1);
                // Page 0 is reported when the scene opens, then page 1 after the tap.
                Assert.Equal(new[] { 0, 1 }, pages);
                Assert.Equal(Host.Find("Pages/page1").transform.position, Host.Find("PageSelect").transform.position);
                Assert.Equal(new Color(0.5f, 0f, 0.5f), Skin("Crew1_TempRole_1/head")); // the crew's own purple
                Assert.NotNull(Host.Find("Crew1_TempRole_1/lipstick_c021")); // and its make-up
                Host.Tap("color2_R");
                // color2_R turns the second member's body yellow.
                Assert.Equal(new Color(1f, 0.92f, 0.016f), Skin("Crew1_TempRole_2/Body"));
                Host.Tap("color3_L");
                Host.Tap("Select");
                Host.Wait(5f);
                Assert.Equal(1, Record.curCrewGroupIndex);
                // The saved indices, one per member, hold the colours chosen before Select.
                Assert.Equal(new[] { 5, 2 }, Record.curCrewSkinColorIndex); // white, yellow, purple: 0, 2, 5
                Assert.Equal("MainScene", Engine.activeScene); // the tutorial goes on in the hub
                Assert.Contains("Analytics: First_Time_Flow_6_Select_Crew_Scene_Start", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void ALockedCrewCannotBeChosenAndItsLockOffersTheMiniStore()
        {
            using (var run = new GameRun())
            {
                OpenSelectCrew();
                Page("RightBtn", 5);
                // The guide is not finished here: the lock shows, GetFree stays hidden, and Select
                // leaves the saved crew at 0.
                Assert.True(LockPart(5, "Lock").activeSelf);
                Assert.False(LockPart(5, "GetFree").activeSelf);
                Host.Tap("Select");
                Host.Wait(2f);
                Assert.Equal(0, Record.curCrewGroupIndex);
                Assert.Equal("SelectCrew", Engine.activeScene);

                // Tapping the lock opens the mini store instead.
                Host.Tap("Lock");
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void AWatchedVideoUnlocksTheCrewAndChoosesItForTheShow()
        {
            using (var run = new GameRun())
            {
                // Finishes the guide and makes the next test ad complete, so GetFree can be used.
                Record.curGuideIndex = Host.Get<GameData>().GuideNum;
                ((RewardedAds)Host.Get<IRewardedAds>()).CompleteNextTestAd();
                OpenSelectCrew();
                Page("RightBtn", 5);
                Host.Tap("GetFree");
                Host.Wait(5f);
                // The saved button data for Crew5 marks the crew unlocked. It is also chosen, and
                // the show loads.
                Assert.True(Host.Get<GameData>().GetExistRvButtonData("Crew5"));
                Assert.Equal(5, Record.curCrewGroupIndex);
                Assert.Equal("Show", Engine.activeScene);
                Assert.Contains("Video_Clicked", run.Log);
                run.AssertClean();
            }
        }

        [Fact]
        public void TheSavedCrewAndAllCrewsBoughtAreUnlocked()
        {
            using (var run = new GameRun())
            {
                Record.curCrewGroupIndex = 3;
                OpenSelectCrew();
                // Only the saved group 3 is unlocked among groups 2 to 5.
                Assert.False(LockPart(3, "Lock").activeSelf); // groups 2 to 5 are locked, but 3 is the saved one
                Assert.True(LockPart(2, "Lock").activeSelf);

                // Buying all items unlocks every crew; the scene is opened again to pick this up.
                GameRun.Buy(GameProductID.AllItems);
                Host.Open("SelectCrew");
                Assert.False(LockPart(2, "Lock").activeSelf);
                Assert.False(LockPart(5, "Lock").activeSelf);
                // The scene opens on the saved crew 3, so one left page reaches group 2.
                Page("LeftBtn", 1);
                Host.Tap("Select");
                Host.Wait(5f);
                Assert.Equal(2, Record.curCrewGroupIndex);
                run.AssertClean();
            }
        }
    }
}
