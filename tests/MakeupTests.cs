using System.Linq;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Make-up: the scene's categories, items and tools, the finished categories
    /// and the next buttons; the tools dragged over the face paint their layers through their
    /// masks, the wear items go on the character, the items used are recorded; the clear tool takes
    /// a category's layers off again; the locks, the coins and the clean-up they rest on.</summary>
    public class MakeupTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static GameMakeupController Makeup { get { return Host.Get<GameMakeupController>(); } }

        static float Score { get { return Data.GetSceneValue(GameSceneID.MakeUp); } }

        /// <summary>The art that the tools paint with is blank (it paints nothing): the brush, the
        /// masks (which of them are given) and the colours of the items given are made opaque in
        /// that colour, and blank again afterwards.</summary>
        sealed class Art : System.IDisposable
        {
            readonly Texture2D[] m_Textures;

            public Art(Color color, string[] masks, params string[] items)
            {
                m_Textures = new[] { "brush/brush" }.Concat(masks.Select(m => "Makeup/" + m + "_mask")).Select(Resources.Load<Texture2D>)
                    .Concat(items.Select(i => (Texture2D)Resources.Load<Material>("Makeup/" + i).mainTexture)).ToArray();
                Fill(color);
            }

            void Fill(Color color)
            {
                foreach (Texture2D t in m_Textures)
                    t.SetPixels(Enumerable.Repeat(color, t.width * t.height).ToArray());
            }

            public void Dispose() { Fill(Color.clear); }
        }

        static readonly string[] AllMasks = { "lipstick", "cheek", "eyeline", "eyeshadow", "eyelash", "painting" };

        /// <summary>Enters the scene as a load button does, through the transition.</summary>
        static void Enter()
        {
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.MakeUp);
            Host.Wait(7f);
        }

        static void Choose(string category)
        {
            Host.Tap(category);
            Host.Wait(1.5f);
        }

        static string[] Children(string name)
        {
            return Host.Find(name).transform.Cast<Transform>().Select(t => t.name).ToArray();
        }

        static Vector3 OnScreen(string facePoint)
        {
            return Camera.main.WorldToScreenPoint(Host.Find(facePoint).transform.position);
        }

        /// <summary>How far up and left of the finger each kind of tool paints (its tip, turned
        /// with the tool: the lip gloss the other way round).</summary>
        static Vector3 Tip(string item)
        {
            if (item.StartsWith("lipgloss")) return new Vector3(-131.1f, 91.8f);
            float reach = item.StartsWith("eyeline") ? 200f : item.StartsWith("eyelash") ? 180f : item.StartsWith("cheek") || item.StartsWith("painting") ? 140f : 160f;
            return new Vector3(-0.5736f, 0.8192f) * reach;
        }

        /// <summary>Drags the item's tool from its cell so that it paints at that point of the
        /// face, then waits for its coins.</summary>
        static void Apply(string item, string facePoint)
        {
            Vector3 from = Host.Find(item + "/Button").transform.position;
            Vector3 to = OnScreen(facePoint) - Tip(item);
            Host.Drag(item + "/Button", to.x - from.x, to.y - from.y);
            Host.Wait(3f);
        }

        /// <summary>Drags the clear tool from its cell to that point of the face (its ray starts
        /// under the finger). A press on it moves the camera: a tap first, so that the drag goes to
        /// where the point then shows.</summary>
        static void Clear(string facePoint)
        {
            const string tool = "Makeup_Clear_Item_Prefab(Clone)/changeImage";
            Host.Tap(tool);
            Host.Wait(0.5f);
            Vector3 from = Host.Find(tool).transform.position;
            Vector3 to = OnScreen(facePoint);
            Host.Drag(tool, to.x - from.x, to.y - from.y);
        }

        /// <summary>The colour that the canvas in the mesh's texture slot shows where the face
        /// point is.</summary>
        static Color Canvas(string mesh, string slot, string facePoint)
        {
            Transform face = Host.Find("MainCharacter/" + mesh).transform;
            var canvas = (Texture2D)face.GetComponent<Renderer>().material.GetTexture(slot);
            Vector3 at = Host.Find(facePoint).transform.position - face.position;
            return canvas.GetPixel((int)((at.x / face.localScale.x + 0.5f) * canvas.width), (int)((at.y / face.localScale.y + 0.5f) * canvas.height));
        }

        [Fact]
        public void TheSceneMakesItsCategoriesItemsAndToolsListsFinishedCategoriesAndLeadsOnAsTheStarsSay()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Enter();
                Assert.Equal(new[] { "Makeup_Eyelash", "Makeup_EyeShadow", "Makeup_Eyeline", "Makeup_Eyebrow", "Makeup_Eyecolor",
                    "Makeup_Cheek", "Makeup_Lipstick", "Makeup_Lipgloss", "Makeup_Painting" }, Children("Gride_BigCategory"));
                Assert.Equal(new[] { "eyelash_001_1", "eyelash_002_1", "eyelash_003_1", "Makeup_Clear_Item_Prefab(Clone)" }, Children("Gride_CategoryItems"));
                Assert.NotNull(Host.Find("eyelash_002_1/changeImage/ItemDragToolButton(Clone)"));
                Assert.NotNull(Host.Find("MainCharacter/eyelash_001_1")); // the scene's eyelash
                // A first visit leads on to the show.
                Assert.NotNull(Host.Find("Button_Next_TShow"));
                Assert.Null(Host.Find("Button_Next_Spa"));

                // Four categories made up (the tools reach the face; the blank art shows nothing) fill
                // the bar; the first category finished is not listed.
                Apply("eyelash_002_1", "EyeLeft");
                Choose("Makeup_Lipstick");
                Assert.Equal(new[] { "lipstick_001_1", "lipstick_002_1", "Makeup_Clear_Item_Prefab(Clone)" }, Children("Gride_CategoryItems"));
                Assert.Null(Host.Find("lipstick_001_1/changeImage/ItemDragToolButton(Clone)"));
                foreach (string[] pick in new[] { new[] { "EyeShadow", "eyeshadow_002_1", "EyeLeft" },
                    new[] { "Eyeline", "eyeline_001_1", "EyeRight" }, new[] { "Lipstick", "lipstick_001_1", "Chun" } })
                {
                    Choose("Makeup_" + pick[0]);
                    Apply(pick[1], pick[2]);
                }
                Assert.Equal(100f, Score);
                Assert.Equal(new[] { AssetCategoryType.Makeup_EyeShadow, AssetCategoryType.Makeup_Eyeline, AssetCategoryType.Makeup_Lipstick },
                    Data.listMakeupOverCategory);
                Assert.Equal(new[] { "eyeshadow_002_1", "eyeline_001_1", "lipstick_001_1" }, Data.listMakupUsedItems);
                Assert.Equal(1, Record.makeupSceneTimes);
                Assert.Contains(GameSceneID.MakeUp, Data.CompleteSceneData);

                // Once the star popup has gone, next and the bubble lead to the salon (stars to earn).
                Host.Wait(8f);
                Assert.Null(Host.Find("FinishedStarPrefab(Clone)"));
                Assert.Equal(GameSceneID.HairSalon, Host.Find("Next").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                Assert.Equal(GameSceneID.HairSalon, Host.Find("BubbleHolder").transform.Find("BubbleBg").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                run.AssertClean();
            }
        }

        [Fact]
        public void EachToolPaintsItsLayerThroughItsMaskTheWearItemsGoOnAndTheItemsUsedAreRecorded()
        {
            string[] items = { "eyelash_002_1", "eyeshadow_002_1", "eyeline_001_1", "painting_002_1", "cheek_001_1", "lipstick_001_1", "lipgloss_002_1" };
            using (var art = new Art(Color.red, AllMasks.Where(m => m != "cheek").ToArray(), items))
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Enter();
                Apply("eyelash_002_1", "EyeLeft");
                Assert.Equal(Color.red, Canvas("eyelash", "_DetailTex3", "EyeLeft"));
                Choose("Makeup_EyeShadow");
                Apply("eyeshadow_002_1", "EyeLeft");
                Assert.Equal(Color.red, Canvas("eyeshadow", "_DetailTex3", "EyeLeft"));
                Assert.True(Makeup.mMakeupEyeShadowKit.HavePaint);
                Choose("Makeup_Eyeline");
                Apply("eyeline_001_1", "EyeRight");
                Assert.Equal(Color.red, Canvas("eyeshadow", "_DetailTex3", "EyeRight"));
                Choose("Makeup_Painting");
                Apply("painting_002_1", "TipForehead");
                Assert.Equal(Color.red, Canvas("head", "_DetailTex2", "TipForehead"));
                Assert.Equal(Color.clear, Canvas("head", "_DetailTex3", "TipForehead"));

                // The cheek's mask is blank: the blush goes nowhere, though the item counts as used.
                Choose("Makeup_Cheek");
                Apply("cheek_001_1", "TipCheekLeft");
                Assert.False(Makeup.MakeupKit.HavePaint);
                Choose("Makeup_Lipstick");
                Apply("lipstick_001_1", "Chun");
                Assert.Equal(Color.red, Canvas("head", "_DetailTex3", "Chun"));
                Choose("Makeup_Lipgloss");
                Apply("lipgloss_002_1", "Chun");
                Assert.True(Makeup.MakeupKit.HavePaint);
                Assert.Equal(items, Data.MakeupToolsRecordNameList);
                Assert.Equal(items, Record.makeupAchievementsList);

                // An eye colour goes on the character; shown again, its button marks it worn and a
                // tap takes it off.
                Choose("Makeup_Eyecolor");
                Host.Tap("eyecolor_002_1/Button");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("MainCharacter/eyecolor_002_1"));
                Choose("Makeup_Eyebrow");
                Choose("Makeup_Eyecolor");
                Assert.NotNull(Host.Find("eyecolor_002_1/Button/Selected"));
                Host.Tap("eyecolor_002_1/Button");
                Host.Wait(1f);
                Assert.Null(Host.Find("MainCharacter/eyecolor_002_1"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheClearToolTakesOffTheChosenCategorysLayerAndItsRecordAndLeavesTheRest()
        {
            using (var eyes = new Art(Color.green, AllMasks, "eyeshadow_002_1", "lipstick_001_1", "lipgloss_002_1"))
            using (var lines = new Art(Color.red, new string[0], "eyeline_001_1"))
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Enter();
                foreach (string[] pick in new[] { new[] { "EyeShadow", "eyeshadow_002_1", "EyeLeft" }, new[] { "Eyeline", "eyeline_001_1", "EyeLeft" },
                    new[] { "Lipstick", "lipstick_001_1", "Chun" }, new[] { "Lipgloss", "lipgloss_002_1", "Chun" } })
                {
                    Choose("Makeup_" + pick[0]);
                    Apply(pick[1], pick[2]);
                }
                Assert.Equal(Color.red, Canvas("eyeshadow", "_DetailTex3", "EyeLeft"));

                // The eyeline goes, the eye shadow under it stays.
                Choose("Makeup_Eyeline");
                Clear("EyeLeft");
                Assert.Equal(Color.green, Canvas("eyeshadow", "_DetailTex3", "EyeLeft"));
                Assert.True(Host.Find("ClearParticle_0").GetComponent<ParticleSystem>().isPlaying);

                // Lipstick and lip gloss share their layer: clearing one takes both off the lips
                // and out of the record.
                Choose("Makeup_Lipgloss");
                Clear("Chun");
                Assert.Equal(Color.clear, Canvas("head", "_DetailTex3", "Chun"));
                Assert.Equal(new[] { AssetCategoryType.Makeup_EyeShadow }, Data.MakeupToolsRecordList);
                Assert.Equal(new[] { "eyeshadow_002_1" }, Data.MakeupToolsRecordNameList);
                run.AssertClean();
            }
        }

        [Fact]
        public void LockedItemsOpenTheirStoresUntilBoughtAndAnItemGivesItsCoinsOnce()
        {
            using (var art = new Art(Color.red, AllMasks, "eyeshadow_001_1"))
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Enter();
                // No video is ready: the video-locked eyelash shows its lock and opens the mini store.
                Assert.NotNull(Host.Find("eyelash_003_1/Button/Lock"));
                Host.Tap("eyelash_003_1/Button");
                Host.Wait(1f);
                Assert.Contains("Modality: open UIPrefabs/MiniStorePrefab", run.Log);
                Host.Tap("CloseButton");
                Host.Wait(1f);
                // A sideways drag on it opens the store once: switching the event system off and
                // on ends the drag.
                Host.Drag("eyelash_003_1/Button", -200f, 20f);
                Assert.Equal(2, run.Log.Split("Modality: open UIPrefabs/MiniStorePrefab").Length - 1);
                Host.Tap("CloseButton");
                Host.Wait(1f);

                // The eye shadow of the fourth league waits for that rank (or all items bought).
                Choose("Makeup_EyeShadow");
                Assert.NotNull(Host.Find("eyeshadow_001_1/Button/RankLock"));
                Host.Tap("eyeshadow_001_1/Button");
                Host.Wait(1f);
                Assert.Contains("Modality: open UIPrefabs/RankStorePrefab", run.Log);
                Assert.Equal(4, Data.rankStoreLimitIndex);
                Assert.Empty(Data.MakeupToolsRecordNameList);
                Host.Tap("CloseButton");
                Host.Wait(1f);

                GameRun.Buy(GameProductID.AllItems);
                Assert.Null(Host.Find("eyeshadow_001_1/Button/RankLock"));
                // A steep drag scrolls the list; a sideways one paints, a locked item's more coins.
                Host.Drag("eyeshadow_001_1/Button", 20f, -200f);
                Host.Wait(3f);
                Assert.Empty(Data.MakeupToolsRecordNameList);
                Apply("eyeshadow_001_1", "EyeLeft");
                Assert.Equal(35f, Score);
                Apply("eyeshadow_001_1", "EyeRight");
                Assert.Equal(35f, Score);
                Assert.Equal(new[] { "eyeshadow_001_1" }, Data.MakeupToolsRecordNameList);
                run.AssertClean();
            }
        }

        [Fact]
        public void LeavingTakesTheMakeupAndItsRaysOffTheCharacterAndASecondVisitLeadsToTheSpa()
        {
            using (var art = new Art(Color.red, AllMasks, "eyelash_002_1"))
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                Enter();
                Apply("eyelash_002_1", "EyeLeft");
                // Clearing the eyelashes puts the scene's eyelash on again.
                GameObject eyelash = Host.Find("MainCharacter/eyelash_001_1");
                Assert.True(Makeup.mMakeupEyeLashKit.HavePaint);
                Clear("EyeLeft");
                Host.Wait(1f);
                Assert.False(Makeup.mMakeupEyeLashKit.HavePaint);
                Assert.True(eyelash == null);
                Assert.NotNull(Host.Find("MainCharacter/eyelash_001_1"));

                Transform character = Host.Get<GamePlayerDressController>().mCharacterTrans;
                Assert.NotNull(character.Find("eyelash").GetComponent<MeshCollider>());
                MapTests.SaveAvatar();
                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
                Host.Wait(7f);
                Assert.Null(Makeup.mMakeupEyeLashKit);
                Assert.Null(character.Find("eyelash").GetComponent<MeshCollider>());
                Assert.False(Record.firstEnterScene(GameSceneID.MakeUp));

                Enter();
                Assert.NotNull(Host.Find("Button_Next_Spa"));
                Assert.Null(Host.Find("Button_Next_TShow"));
                Assert.Empty(Data.MakeupToolsRecordNameList);
                run.AssertClean();
            }
        }
    }
}
