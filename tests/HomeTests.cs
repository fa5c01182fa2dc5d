/*
 * Drives the Home scene through Host and checks what it leaves in GameData, in the
 * GameRecordStateModel record and in the scene. Every test wraps its steps in a GameRun and ends,
 * at least in part, with run.AssertClean, and every test reaches Home through OpenHome. The face
 * tests follow a choice from the category grid into GameData.DesignFaceDataDic and then into the
 * record's face list, which Home writes when Next is tapped. The name tests show that the popup
 * changes GameData.curCharacterName at once, while the record keeps the name only when Home is
 * left. A saved face list is read back when Home loads again, and a drag turns the character
 * unless it starts on a button.
 */
using System.Linq;
using Play;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>At Home: the face design built from the asset catalogue, and the
    /// player's name.</summary>
    public class HomeTests
    {
        /// <summary>
        /// This is a getter, so each access asks Host again; after run.Restart it reads whatever
        /// instance Host then returns.
        /// </summary>
        static GameRecordStateModel Record { get { return Host.Get<GameRecordStateModel>(); } }

        static GameData Data { get { return Host.Get<GameData>(); } }

        /// <summary>
        /// The age gate is tapped before Home opens, in the same order every test uses.
        /// </summary>
        static void OpenHome()
        {
            Host.Tap("AgeGateOK");
            Host.Open("Home");
        }

        /// <summary>
        /// Enumerating a Transform yields its direct children in hierarchy order, so asserts on
        /// this array also check the grid's order.
        /// </summary>
        static string[] GridItems()
        {
            return Host.Find("Gride_CategoryItems").transform.Cast<Transform>().Select(t => t.name).ToArray();
        }

        static void Type(string name)
        {
            Host.Type("NameInput", name);
        }

        [Fact]
        public void TheCataloguesCategoriesFillTheGridAndAChoiceShapesTheFaceIntoTheRecordOnNext()
        {
            using (var run = new GameRun())
            {
                OpenHome();
                Assert.Equal(new[] { "eye_1", "eye_2", "eye_3" }, GridItems()); // the second category opens
                Assert.NotNull(Host.Find("ColorUI/Makeup_Category_EyeColor1(Clone)/Selected"));

                // The wait lets the grid rebuild before its children are read.
                Host.Tap("HomeFaceCategory");
                Host.Wait(1f);
                // The face category lists four steps (face, nose, mouth and skin) in that order,
                // 13 items in all.
                Assert.Equal(new[] { "face_1", "face_2", "face_3", "nose_1", "nose_2", "nose_3", "mouth_1", "mouth_2", "mouth_3",
                    "skin_1", "skin_2", "skin_3", "skin_4" }, GridItems());
                // The path here has no "ColorUI/" prefix, unlike the check above, so it only shows
                // that no such selection mark is found by this name.
                Assert.Null(Host.Find("Makeup_Category_EyeColor1(Clone)/Selected"));

                Host.Tap("nose_2");
                Host.Tap("skin_3");
                // The index is the item's number minus one: "nose_2" is stored as 1, and "skin_3"
                // gives the colour index 2 checked on the head below.
                Assert.Equal(1, Data.DesignFaceDataDic[DesignFaceStep.Nose]);
                Assert.NotNull(Host.Find("nose_2/Selected"));
                Assert.Null(Host.Find("nose_1/Selected"));
                // Only the first material of the head's renderer is checked.
                Assert.Equal(Data.GetColorByIndex(2), Host.Find("MainCharacter/head").GetComponent<SkinnedMeshRenderer>().materials[0].color);
                // After the first choice the design tip is gone, and the record keeps a flag so
                // that it is not shown again.
                Assert.Null(Host.Find("DesignFaceTip"));
                Assert.True(Record.GetBool("HomeDesignFaceTip"));

                Host.Tap("NextButton");
                Host.Wait(5f);
                Assert.Equal("MainScene", Engine.activeScene);
                // Each step is saved as "Step,index", in the order the steps were chosen: Nose 1
                // and Skin 2, as traced above.
                Assert.Equal(new[] { "Nose,1", "Skin,2" }, Record.GetCharacterFaceRecordList);
                Assert.True(Record.GetBool("FirstFlowEnteredHome"));
                Assert.True(Record.GetBool("FansBar"));
                run.AssertClean();
            }
        }

        /// <summary>
        /// The width of the sprite's texture identifies the portrait; all three places in the next
        /// test must show a texture 80 wide.
        /// </summary>
        static int PortraitWidth(string image) { return Host.Find(image).GetComponent<Image>().sprite.texture.width; }

        [Fact]
        public void NextTakesThePortraitThatTheMapTheRankListsOwnRowAndTheProfileShow()
        {
            using (var run = new GameRun())
            {
                OpenHome();
                Host.Tap("NextButton");
                Host.Wait(5f);
                Host.Open("Map");
                Host.Wait(2f);
                // The portrait was taken when Next was tapped; the map, the profile and the rank
                // list are each opened only afterwards.
                Assert.Equal(80, PortraitWidth("PlayerIcon"));
                Host.Tap("PlayerIcon");
                Host.Wait(1f);
                Assert.Equal(80, PortraitWidth("ProfileAvatarButton"));
                Host.Tap("ProfileClose");
                Host.Wait(1f);
                Host.Tap("RankButton");
                Host.Wait(1f);
                Assert.Equal(80, PortraitWidth("RankItem_100/Image_Avatar_BG/Avatar"));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheEditNamePopupKeepsATypedNameOnOkAndLeavingHomeSavesIt()
        {
            using (var run = new GameRun())
            {
                OpenHome();
                Host.Tap("HomeEditNameButton");
                // Opening the popup also marks the edit-name tip as seen.
                Assert.True(Record.GetBool("HomeEditNameTip"));
                Type("Mia");
                Host.Tap("HomeEditNameOk");
                Host.Wait(1f);
                Assert.Null(Host.Find("HomeEditNameUIPrefab(Clone)"));
                // OK changes the current name and the label at once, before anything is written to
                // the record.
                Assert.Equal("Mia", Data.curCharacterName);
                Assert.Equal("Mia", Host.Find("CharacterName").GetComponent<Text>().text);
                Assert.True(Record.GetBool("FirstFlowEnteredHome"));

                // The name reaches the record under characterNameKey only once Home is left.
                Host.Open("MainScene");
                Assert.Equal("Mia", Record.GetString(Data.characterNameKey));
                run.AssertClean();
            }
        }

        [Fact]
        public void AnEmptyNameOrTheCloseButtonKeepsTheNameThatWas()
        {
            using (var run = new GameRun())
            {
                // The saved name is set before Home opens, so the popup's input starts with it.
                Record.SetData(Data.characterNameKey, "Ava");
                OpenHome();
                Host.Tap("HomeEditNameButton");
                Assert.Equal("Ava", Host.Find("NameInput").GetComponent<InputField>().text);
                Type("Mia");
                // The input ends empty after "Mia" was typed, and OK with an empty name leaves
                // "Ava" in place.
                Type(string.Empty);
                Host.Tap("HomeEditNameOk");
                Host.Wait(1f);
                Assert.Equal("Ava", Data.curCharacterName);

                Host.Tap("HomeEditNameButton");
                Type("Zoe");
                // Close drops the typed "Zoe"; the label and the record both keep "Ava".
                Host.Tap("HomeEditNameClose");
                Host.Wait(1f);
                Assert.Null(Host.Find("HomeEditNameUIPrefab(Clone)"));
                Assert.Equal("Ava", Host.Find("CharacterName").GetComponent<Text>().text);
                Assert.Equal("Ava", Record.GetString(Data.characterNameKey));
                run.AssertClean();
            }
        }

        [Fact]
        public void TheSavedFaceShowsAsChosenAndAChoiceAgainReplacesItsStepsOption()
        {
            using (var run = new GameRun())
            {
                // Two saved steps are set and the run is restarted, so Home loads them from the
                // record. "Eye,2" maps back to the item eye_3 (index plus one).
                Record.GetCharacterFaceRecordList = new System.Collections.Generic.List<string> { "Eye,2", "Mouth,0" };
                run.Restart();
                OpenHome();
                Assert.NotNull(Host.Find("eye_3/Selected"));
                // Her clothes on, the saved face is put on her: the third eye shape of the head.
                Host.Wait(1f);
                // The renderer's blend shape weights sit in a non-public field, so they are read
                // through reflection as a map from shape index to weight.
                var weights = (System.Collections.Generic.Dictionary<int, float>)typeof(SkinnedMeshRenderer)
                    .GetField("m_BlendShapeWeights", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Host.Find("MainCharacter/head").GetComponent<SkinnedMeshRenderer>());
                Assert.Equal(100f, weights[20]);
                Host.Tap("eye_1");
                Host.Open("MainScene");
                // Choosing eye_1 replaces only the Eye entry (2 becomes 0); the Mouth entry and
                // the list's order stay.
                Assert.Equal(new[] { "Eye,0", "Mouth,0" }, Record.GetCharacterFaceRecordList);
                run.AssertClean();
            }
        }

        [Fact]
        public void ADragOnTheSceneTurnsTheCharacterButOneThatStartsOnAButtonDoesNot()
        {
            using (var run = new GameRun())
            {
                OpenHome();
                Transform character = Host.Find("MainCharacter").transform;
                float yaw = character.rotation.eulerAngles.y;
                Host.Drag("MainCharacter/head", 100f, 0f); // her face, where the camera shows it
                // A drag of 100 to the right changes the yaw by 310 modulo 360: from 0 it ends at
                // 310, so the character turns 50 degrees the other way. The check holds to two
                // decimals.
                Assert.Equal((yaw + 310f) % 360f, character.rotation.eulerAngles.y, 2);

                yaw = character.rotation.eulerAngles.y;
                // A drag that starts on a grid button leaves the yaw as it was.
                Host.Drag("eye_1", 100f, 0f);
                Assert.Equal(yaw, character.rotation.eulerAngles.y, 2);
                run.AssertClean();
            }
        }
    }
}
