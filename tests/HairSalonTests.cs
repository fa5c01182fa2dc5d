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
    /// <summary>The hair salon: its steps done with their tools, the colour and style grids,
    /// the dye, and the hair the player leaves with; the locks of its items.</summary>
    public class HairSalonTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static float Score { get { return Data.GetSceneValue(GameSceneID.HairSalon); } }

        /// <summary>Enters the salon as a load button does, through the transition.</summary>
        internal static void EnterSalon()
        {
            Host.Tap("AgeGateOK");
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.HairSalon);
            Host.Wait(7f);
        }

        /// <summary>Works the tool over the hair (three strokes), then waits for the character's
        /// reaction and the next step.</summary>
        internal static void Rub(string tool, float wait = 7f)
        {
            for (int i = 0; i < 3; i++)
                Host.Drag(tool, -380f, 320f);
            Host.Wait(wait);
        }

        /// <summary>Goes on to the dye step by the step arrow.</summary>
        static void SkipToDye()
        {
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Host.Tap("StepNext"));
                Host.Wait(3f);
            }
        }

        /// <summary>Taps the grid's item at that index (the items share their prefab's name).</summary>
        static bool TapItem(string grid, int index)
        {
            return Host.Tap(grid + "/" + Host.Find(grid).transform.GetChild(0).name + "#" + (index + 1));
        }

        static string WornHair()
        {
            // The player's character, also where a scene hides it (the spa shows its own).
            return Host.Get<GamePlayerDressController>().mCharacterTrans.Cast<Transform>().Select(t => t.name).Single(n => n.StartsWith("hair_"));
        }

        [Fact]
        public void EachStepIsDoneByItsToolAndGivesItsCoinsOnce()
        {
            using (var run = new GameRun())
            {
                EnterSalon();
                Assert.Equal("hair_001_0", WornHair());
                Assert.Equal(4, Host.Find("ColorGrid").transform.childCount);
                Assert.Equal(4, Host.Find("HairTypeGrid").transform.childCount);

                // Back from the first step: nothing moves and the tools still take the touch.
                Assert.True(Host.Tap("StepPrevious"));
                Host.Wait(1f);
                Rub("Shampo");
                Assert.Equal(18f, Score); // five coins: 4, 4, 4, 4 and 2
                Assert.Null(Host.Find("Shampo"));
                Assert.NotNull(Host.Find("Shower"));
                Assert.NotNull(Host.Find("Plate_1"));

                // Back to the shampoo by the arrow: done again, it gives no more coins.
                Assert.True(Host.Tap("StepPrevious"));
                Host.Wait(3f);
                Rub("Shampo");
                Assert.Equal(18f, Score);
                Assert.NotNull(Host.Find("Shower"));

                foreach (string tool in new[] { "Shower", "Drier", "Bacteria_comb" })
                    Rub(tool);
                Assert.Equal(72f, Score);
                Assert.Equal(-227f, Host.Find("ItemGrid").transform.localPosition.x);

                // The dye tints the hair black, keeps its colour in the record and goes on.
                Rub("DyeTool_0", 9f);
                Material hair = Host.Find("MainCharacter/hair_001_0").GetComponent<SkinnedMeshRenderer>().material;
                Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), hair.GetColor("_Discolor"));
                Assert.Equal("0.1,0.1,0.1,1", Record.GirlHairColor);
                Assert.True(Record.GetBool("First_Use_Comb"));
                Assert.Equal(90f, Score);

                // The comb, the last step, ends the visit: the star popup, then Next to the spa.
                Rub("Comb", 3f);
                Assert.Equal(100f, Score);
                Host.Wait(15f);
                Assert.Contains("Modality: open UIPrefabs/FinishedStarPrefab", run.Log);
                Assert.True(Host.Tap("Next"));
                Host.Wait(7f);
                Assert.Equal("Spa", Engine.activeScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void OnAReturnVisitTheDyeStaysAtItsStepAndTheNextArrowLeadsToTheComb()
        {
            using (var run = new GameRun())
            {
                Record.SetData("First_Use_Comb", true);
                EnterSalon();
                SkipToDye();
                Rub("DyeTool_0");
                Assert.Equal(18f, Score);
                Assert.NotNull(Host.Find("DyeTool_0"));
                Assert.Null(Host.Find("Comb"));

                Assert.True(Host.Tap("StepNext"));
                Host.Wait(3f);
                Rub("Comb");
                Assert.Equal(54f, Score);
                run.AssertClean();
            }
        }

        [Fact]
        public void AColourAndAStylePickedChangeTheHairAndTheVisitEndsWithThem()
        {
            using (var run = new GameRun())
            {
                EnterSalon();
                SkipToDye();
                Assert.NotNull(Host.Find("DyeTool_0"));

                Assert.True(TapItem("ColorGrid", 1));
                Host.Wait(5f);
                Assert.Equal("1", Data.mCurColorSelectData.colorIndex);
                Assert.Equal("hair_001_1", WornHair());
                Assert.True(Host.Find("ColorGrid").transform.GetChild(1).Find("Select").gameObject.activeSelf);
                Assert.False(Host.Find("ColorGrid").transform.GetChild(0).Find("Select").gameObject.activeSelf);
                Assert.Equal(18f, Score); // the first pick finishes the dye step

                Assert.True(TapItem("HairTypeGrid", 1));
                Host.Wait(1f);
                Assert.Equal("hair_002_1", WornHair());
                Assert.Equal(new[] { "girl_hair_001", "girl_hair_002" }, Data.usedSalonItems);

                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Spa);
                Host.Wait(7f);
                Assert.Equal("Spa", Engine.activeScene);
                Assert.Equal("hair_002_1", WornHair());
                run.AssertClean();
            }
        }

        [Fact]
        public void TheSalonShowsStyle001InTheHairsColourAndTheEnteredHairComesBackAndStaysInTheRecord()
        {
            using (var run = new GameRun())
            {
                Host.Get<GamePlayerDressController>().mCharacterController.RequestNewClothByDesign("hair_003_2");
                Record.GetCharacterRecordDataList = new System.Collections.Generic.List<string> { "hair_003_2" };
                EnterSalon();
                Assert.Equal("hair_001_2", WornHair());
                Assert.Equal("2", Data.mCurColorSelectData.colorIndex);
                Assert.Equal(new[] { "hair_003_2" }, Record.GetCharacterRecordDataList);

                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Spa);
                Host.Wait(7f);
                Assert.Equal("hair_003_2", WornHair());
                Assert.False(Data.delayEndScene);
                run.AssertClean();
            }
        }

        [Fact]
        public void LockedItemsAndDyeOfferTheirStoresUntilBoughtAndAPickedItemStaysUsable()
        {
            using (var run = new GameRun())
            {
                EnterSalon();
                SkipToDye();
                // No rewarded ad is ready: the video-locked style shows its lock and sends to the
                // mini store; the league-locked colour to the rank store, for league 3.
                Assert.True(Host.Find("HairTypeGrid").transform.GetChild(2).Find("Lock").gameObject.activeSelf);
                TapItem("HairTypeGrid", 2);
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
                Assert.Equal("hair_001_0", WornHair());
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);
                TapItem("ColorGrid", 3);
                Assert.Contains("Modality: open UIPrefabs/RankStorePrefab", run.Log);
                Assert.Equal(3, Data.rankStoreLimitIndex);

                // The locked dye sends to the store too and leaves the hair as it is.
                Host.Drag("DyeTool_1", -380f, 170f);
                Assert.Equal(2, run.Log.Split('\n').Count(l => l.Contains("open UIPrefabs/MiniStorePrefab")));
                Material hair = Host.Find("MainCharacter/hair_001_0").GetComponent<SkinnedMeshRenderer>().material;
                Assert.Equal(Color.clear, hair.GetColor("_Discolor"));
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(1f);

                // All items bought: the store lock opens at the next refresh.
                GameRun.Buy(GameProductID.AllItems);
                Host.Get<RequestRefreshButtonRvSignal>().Dispatch();
                TapItem("HairTypeGrid", 3);
                Host.Wait(1f);
                Assert.Equal("hair_004_0", WornHair());
                run.AssertClean();
            }
        }
    }
}
