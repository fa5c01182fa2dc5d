using System.Collections.Generic;
using System.Linq;
using Play;
using TabTale;
using TabTale.Publishing;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The spa: its paint kit on the stand-in's face, the treatments' tools (cleanser
    /// and mask put on and rinsed off with the nozzle, the other tools let go over the face), the
    /// stars and score of a finished treatment; the lock over the scene.</summary>
    public class SpaTests
    {
        static GameData Data { get { return Host.Get<GameData>(); } }

        static GameMakeupController Makeup { get { return Host.Get<GameMakeupController>(); } }

        /// <summary>Enters the scene as a load button does (bought first when asked).</summary>
        internal static void Enter(GameSceneID scene, GameProductID product, bool buy)
        {
            Host.Tap("AgeGateOK");
            if (buy)
                GameRun.Buy(product);
            Host.Get<GameLoadLevelSignal>().Dispatch(scene);
            Host.Wait(7f);
        }

        /// <summary>Where the face's texture coordinate (u, v) is on the screen: the point of the
        /// front of its box (see Collider) that the spa's camera shows there.</summary>
        static Vector2 Face(float u, float v)
        {
            Transform face = Makeup.SpaTargetTrans;
            Vector3 size = face.localScale;
            return Camera.main.WorldToScreenPoint(face.position + new Vector3((u - 0.5f) * size.x, (v - 0.5f) * size.y, -size.z / 2f));
        }

        /// <summary>A finger drag (as FingerGestures reports it) from the screen point to the
        /// points given, a frame apart.</summary>
        static void Drag(Vector2 from, params Vector2[] points)
        {
            FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = from });
            Vector2 last = from;
            foreach (Vector2 p in points)
            {
                Engine.Step();
                FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = p, DeltaMove = p - last, TotalMove = p - from });
                last = p;
            }
            FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = last, TotalMove = last - from });
            Engine.Step();
        }

        /// <summary>Drags the tool (a scene object) from where it shows to the points.</summary>
        static void DragTool(string tool, params Vector2[] points)
        {
            Drag(Camera.main.WorldToScreenPoint(Host.Find(tool).transform.position), points);
        }

        static readonly Vector2[] Checkpoints = { new Vector2(0.4492f, 0.584f), new Vector2(0.7402f, 0.584f), new Vector2(0.5566f, 0.4375f),
            new Vector2(0.3809f, 0.3047f), new Vector2(0.7363f, 0.3145f), new Vector2(0.5488f, 0.1836f) };

        /// <summary>The face's six checkpoints, then its middle (one hit more), on the screen and
        /// moved by the offset (the nozzle sprays 120 px left of and 50 px above the finger).</summary>
        static Vector2[] Over(Vector2 offset)
        {
            return Checkpoints.Concat(new[] { new Vector2(0.5f, 0.5f) }).Select(c => Face(c.x, c.y) + offset).ToArray();
        }

        static Texture2D Canvas(string slot)
        {
            return (Texture2D)Makeup.SpaTargetTrans.GetComponent<Renderer>().material.GetTexture(slot);
        }

        /// <summary>How covered the canvas is at the face's texture coordinate.</summary>
        static float Alpha(string slot, Vector2 at)
        {
            Texture2D canvas = Canvas(slot);
            return canvas.GetPixel((int)(at.x * canvas.width), (int)(at.y * canvas.height)).a;
        }

        /// <summary>Fills the (blank) art with an opaque colour, or blank again.</summary>
        static void Fill(Color color, params Texture2D[] textures)
        {
            foreach (Texture2D t in textures)
                t.SetPixels(Enumerable.Repeat(color, t.width * t.height).ToArray());
        }

        static Texture2D Art(string path) { return Resources.Load<Texture2D>(path); }

        [Fact]
        public void TheSpaPaintsTheFaceAndTheCleanserGoesOnAndIsRinsedOffAndTheFinishedTreatmentGivesItsStars()
        {
            using (var run = new GameRun())
            {
                Enter(GameSceneID.Spa, GameProductID.Spa, true);
                Assert.Equal("head_001", Makeup.SpaTargetTrans.name);
                Assert.Equal(new[] { 512, 512 }, new[] { Canvas("_DetailTex3").width, Canvas("_DetailTex1").height });
                Assert.Equal(9, Host.Find("Gride_SpaCategory").transform.childCount);

                Host.Tap("Spa_Cleanser");
                Host.Wait(1f);
                Assert.Equal(6, Data.listSpaPaintPos.Count);
                DragTool("Spa_CleanserTool", Over(Vector2.zero));
                Assert.Empty(Data.listSpaPaintPos);
                Assert.Empty(Data.listSpaOverCategory);

                DragTool("Nozzle", Over(new Vector2(120f, -50f)));
                Assert.Equal(new[] { AssetCategoryType.Spa_Cleanser }, Data.listSpaOverCategory);
                Assert.Equal(300, Data.SPAScore);
                Assert.True(Host.Find("Spa_Pimple/Selected").activeSelf);
                Host.Wait(4f);
                Assert.Equal(13f, Data.GetSceneValue(GameSceneID.Spa));

                // The steam is let go over the face: its layer is cleaned off and the next follows.
                Host.Tap("Spa_Steam");
                Host.Wait(1f);
                DragTool("Spa_SteamTool", Face(0.5f, 0.5f));
                Assert.Equal(AssetCategoryType.Spa_Steam, Data.listSpaOverCategory.Last());
                Assert.Equal(600, Data.SPAScore);
                Assert.True(Host.Find("Spa_Cleanser/Selected").activeSelf);
                run.AssertClean();
            }
        }

        [Fact]
        public void ThePaintGoesThroughItsTexturesAndEachToolTakesOffOnlyWhatItCovers()
        {
            Texture2D[] art = { Art("brush/brush"), Art("Spa/pimple_001"), Art("Spa/pimple_002"), Art("Spa/cleanser_002") };
            try
            {
                using (var run = new GameRun())
                {
                    // The brush and the pimples are opaque: the setup paints the pimples only.
                    Fill(Color.red, art[0], art[1], art[2]);
                    Enter(GameSceneID.Spa, GameProductID.Spa, true);
                    Vector2 pimple = Data.mRandPimplePos[0];
                    Assert.Equal(1f, Alpha("_DetailTex3", pimple));
                    Assert.Equal(0f, Alpha("_DetailTex3", new Vector2(0.05f, 0.95f)));
                    Assert.Equal(0f, Alpha("_DetailTex1", pimple));

                    // The pimple tool takes off one layer of them, the swab the other.
                    Host.Tap("Spa_Pimple");
                    Host.Wait(1f);
                    DragTool("Spa_PimpleTool", Face(0.5f, 0.5f));
                    Assert.Equal(1f, Alpha("_DetailTex3", pimple));
                    Host.Tap("Spa_PimpleSwab");
                    Host.Wait(1f);
                    DragTool("Spa_PimpleSwabTool", Face(0.5f, 0.5f));
                    Assert.Equal(0f, Alpha("_DetailTex3", pimple));

                    // The cleanser covers where the tool passed, on the spa's own canvas; the
                    // nozzle rinses it off where it sprays.
                    Fill(Color.white, art[3]);
                    Host.Tap("Spa_Cleanser");
                    Host.Wait(1f);
                    DragTool("Spa_CleanserTool", Face(0.45f, 0.58f));
                    Assert.Equal(1f, Alpha("_DetailTex1", new Vector2(0.45f, 0.58f)));
                    Assert.Equal(0f, Alpha("_DetailTex1", new Vector2(0.75f, 0.2f)));
                    var nozzle = Host.Find("Nozzle").GetComponent<GameSpaNozzleItemView>();
                    Fill(Color.white, nozzle.eraseMask, nozzle.cleanserEraseCanvasMask);
                    DragTool("Nozzle", Face(0.45f, 0.58f) + new Vector2(120f, -50f));
                    Assert.Equal(0f, Alpha("_DetailTex1", new Vector2(0.45f, 0.58f)));
                    Assert.Equal(6, Data.listSpaNozzlePos.Count);
                    run.AssertClean();
                }
            }
            finally
            {
                Fill(Color.clear, art);
            }
        }

        [Fact]
        public void TheNozzleCountsOnlyOnAnAppliedCleanserAndATreatmentScoresOnceAndTheHairNever()
        {
            using (var run = new GameRun())
            {
                Enter(GameSceneID.Spa, GameProductID.Spa, true);
                Host.Tap("Spa_Cleanser");
                Host.Wait(1f);
                // Sprayed before the cleanser is on: every point is still to rinse.
                DragTool("Nozzle", Over(new Vector2(120f, -50f)));
                Assert.Equal(6, Data.listSpaNozzlePos.Count);
                Assert.Empty(Data.listSpaOverCategory);

                // A tool let go off the face does nothing; over it, the pimples count for both steps.
                Host.Tap("Spa_Pimple");
                Host.Wait(1f);
                DragTool("Spa_PimpleTool", new Vector2(900f, 700f));
                Assert.Empty(Data.listSpaOverCategory);
                DragTool("Spa_PimpleTool", Face(0.5f, 0.5f));
                Host.Wait(0.5f);
                Assert.Equal(new[] { AssetCategoryType.Spa_PimpleSwab, AssetCategoryType.Spa_Pimple }, Data.listSpaOverCategory);
                Assert.Equal(-176f, Host.Find("Gride_SpaCategory").transform.localPosition.y);
                DragTool("Spa_PimpleSwabTool", Face(0.5f, 0.5f));
                Host.Tap("Spa_Hair");
                Host.Wait(1f);
                DragTool("Spa_HairTool", Face(0.5f, 0.5f));
                Assert.Equal(2, Data.listSpaOverCategory.Count);
                Assert.Equal(300, Data.SPAScore);
                Host.Wait(4f);
                Assert.Equal(13f, Data.GetSceneValue(GameSceneID.Spa));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheSpaOpensBehindItsLockBoughtInItsStoreTurnsTheCharacterOnADragAndLeavingCleansUp()
        {
            using (var run = new GameRun())
            {
                Enter(GameSceneID.Spa, GameProductID.Spa, false);
                Assert.Contains("Analytics: Spa_entry_locked", run.Log);
                Assert.Contains("Modality: open UIPrefabs/SceneLockMaskPerfab", run.Log);
                // Under the mask and its store nothing of the scene is reached, and a finger on
                // the store is on the UI.
                Assert.False(Host.Tap("Spa_Steam"));
                var onUI = new List<bool>();
                Host.Get<DragGestureSignal>().AddListener(g => onUI.Add(GameMainController.Instance.IsUGUITouched));
                Host.Drag("MiniStorePrefab(Clone)/MiniStore", -100f, 0f);
                Assert.NotEmpty(onUI);
                Assert.DoesNotContain(false, onUI);

                // Paid (by the test's own call) while its mini store asks: the store and the mask go.
                Host.Tap("MiniStore/Spa");
                GameRun.Buy(GameProductID.Spa);
                Host.Wait(1f);
                Assert.False(Host.Get<IModalityManager>().IsModalPresent);

                // A drag on no tool turns the character half a degree a pixel, against the drag.
                Transform character = Host.Find("Stooge_0").transform;
                float turned = character.localEulerAngles.y;
                Drag(new Vector2(900f, 700f), new Vector2(850f, 700f), new Vector2(800f, 700f));
                Assert.Equal(turned + 50f, character.localEulerAngles.y, 3);

                Host.Tap("Spa_Steam");
                Host.Wait(1f);
                DragTool("Spa_SteamTool", Face(0.5f, 0.5f));
                Host.Wait(4f);
                Assert.Equal(13f, Data.GetSceneValue(GameSceneID.Spa));
                MapTests.SaveAvatar();
                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
                Host.Wait(7f);
                Assert.Equal(0f, Data.GetSceneValue(GameSceneID.Spa));
                Assert.Null(Makeup.SpaTargetTrans);
                Assert.Null(Host.Find("Stooge_0"));
                Assert.True(Host.Find("MainCharacter").activeInHierarchy);
                run.AssertClean();
            }
        }
    }
}
