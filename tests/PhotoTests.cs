/*
 * Exercises the photo studio through the Host harness. EnterPhoto brings the player in through the
 * load signal, can buy the studio first, and can tap one button at every step of the switch. The
 * tests then drive buttons, drags and raised FingerGestures events. Results are read from
 * GameData's background list and centre index, from scene objects, from files under
 * Application.persistentDataPath and from the run's log. Backgrounds, CameraPicture and PngSize
 * are read-back helpers; PngSize takes the size straight from the PNG header, so saved files are
 * checked without being loaded.
 */
using System.IO;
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
    /// <summary>The photo studio: backgrounds, gestures and the device camera; a picture
    /// picked from the album; a photo taken and saved; a magazine cover chosen; and the lock,
    /// button shield, gesture tips and clean-up that they rest on.</summary>
    public class PhotoTests
    {
        /// <summary>
        /// Looked up on every use, so each read gets the GameData that Host holds at that moment.
        /// </summary>
        static GameData Data { get { return Host.Get<GameData>(); } }

        /// <summary>Enters the photo studio as a load button does, bought or not.</summary>
        static void EnterPhoto(bool bought = true, string tapping = null)
        {
            MapTests.SaveAvatar();
            Host.Tap("AgeGateOK");
            // Buying before the load means the studio is not locked on arrival; the lock test
            // passes false to arrive behind the mask.
            if (bought)
                GameRun.Buy(GameProductID.Photo);
            Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.PhotoStudio);
            // Waits the same seven seconds as a normal scene switch, but in 0.03-second steps,
            // which is about 233 steps, so a tap can be tried at each one. With tapping null the
            // loop only waits.
            for (float end = Time.time + 7f; Time.time < end; Host.Wait(0.03f))
                if (tapping != null) Host.Tap(tapping);
        }

        /// <summary>The names of the textures on the three background images, left to right.</summary>
        static string[] Backgrounds()
        {
            // BgImage_1 is the middle image. With four catalogue images and centre index 0, the
            // row wraps around to photo_bg_004, photo_bg_001, photo_bg_002.
            return Enumerable.Range(0, 3).Select(i => Host.Find("BgImage_" + i).GetComponent<RawImage>().texture.name).ToArray();
        }

        /// <summary>
        /// The cast throws InvalidCastException if CameraBg holds another kind of texture, so this
        /// is read only after camera mode is on.
        /// </summary>
        static WebCamTexture CameraPicture { get { return (WebCamTexture)Host.Find("CameraBg").GetComponent<RawImage>().texture; } }

        /// <summary>A 4x2 red PNG.</summary>
        static byte[] RedPng()
        {
            // A 4x2 texture has exactly 8 pixels, matching the 8 reds below. The non-square size
            // lets the { 4, 2 } check catch a width and height that were swapped.
            var texture = new Texture2D(4, 2, TextureFormat.RGB24, false);
            texture.SetPixels(Enumerable.Repeat(Color.red, 8).ToArray());
            return texture.EncodeToPNG();
        }

        static int[] PngSize(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            // A PNG file begins with the byte 0x89 followed by the letters PNG; this check fails
            // early on any other file.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, b.Take(4));
            // After the 8-byte signature come the IHDR chunk's 4-byte length and 4-byte type. So
            // bytes 16 to 19 hold the width and bytes 20 to 23 the height, both big-endian; for
            // example 00 00 02 00 reads as 512.
            return new[] { b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] };
        }

        [Fact]
        public void TheCatalogueBackgroundsScrollBySwipeAndDragAndTheCameraShowsOnceItsPermissionIsGranted()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                Assert.Equal("PhotoStudio", Engine.activeScene);
                Assert.Equal(new[] { "photo_bg_001", "photo_bg_002", "photo_bg_003", "photo_bg_004" }, Data.listPhotoImageData.Select(d => d.targetAssetId));
                Assert.Equal(new[] { "photo_bg_004", "photo_bg_001", "photo_bg_002" }, Backgrounds());
                Assert.Null(Host.Find("SceneLockMaskPerfab(Clone)"));
                Host.Tap("Button_ParticleEffect");
                bool[] playing = Enumerable.Range(0, 3).Select(i => Host.Find("PhotoEffect_" + i).GetComponent<ParticleSystem>().isPlaying).ToArray();
                // The effect is drawn at random among three, and exactly one plays.
                Assert.Equal(1, playing.Count(p => p));
                Assert.False(playing[0]); // drawn again while it equals the last one, which starts at 0

                // A left swipe moves the centre from index 0 to 1, so the row becomes 001, 002,
                // 003.
                FingerGestures.Raise(new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left });
                Assert.Equal(new[] { "photo_bg_001", "photo_bg_002", "photo_bg_003" }, Backgrounds());
                Host.Drag("ImageStrip", 100f, 0f); // too short: it springs back
                Assert.Equal(1, Data.PhotoStudioCenterImageIndex);
                Assert.Equal(0f, Host.Find("ImageStrip").transform.localPosition.x);
                // Each of these drags is long enough to move the centre one place. Starting from
                // 1, two places in a ring of four land on index 3 whichever way they go, giving
                // the row 003, 004, 001.
                Host.Drag("ImageStrip", 400f, 0f);
                Host.Drag("ImageStrip", 400f, 0f);
                Assert.Equal(new[] { "photo_bg_003", "photo_bg_004", "photo_bg_001" }, Backgrounds());

                Host.Tap("Button_SwitchToCameraImageBg");
                Host.Wait(1f);
                // The camera permission is requested before the device camera starts. While the
                // camera shows, the image strip is hidden and the album button is removed.
                Assert.Contains("RequestPremission: [android.permission.CAMERA]", run.Log);
                Assert.False(Host.Find("PhotoBackground").transform.Find("ImageStrip").gameObject.activeSelf);
                Assert.True(CameraPicture.isPlaying);
                Assert.Equal("Camera 0", CameraPicture.deviceName);
                Assert.Null(Host.Find("Button_PickImageFromAlbum"));
                FingerGestures.Raise(new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left }); // no images to scroll
                // The index is still the 3 left by the drags.
                Assert.Equal(3, Data.PhotoStudioCenterImageIndex);

                Host.Tap("Button_ChangeFrontOrBackCamera");
                Host.Wait(1f);
                Assert.Equal("Camera 1", CameraPicture.deviceName);
                WebCamTexture front = CameraPicture;
                Host.Tap("Button_SwitchToImageBg");
                Host.Wait(1f);
                // Going back to images stops the front camera's texture, not just hides it, and
                // the background row comes back unchanged.
                Assert.False(front.isPlaying);
                Assert.Null(Host.Find("CameraBg"));
                Assert.NotNull(Host.Find("Button_PickImageFromAlbum"));
                Assert.Equal(new[] { "photo_bg_003", "photo_bg_004", "photo_bg_001" }, Backgrounds());
                run.AssertClean();
            }
        }

        [Fact]
        public void AnAlbumPictureIsSavedAsAlbumTextureAndComesToTheMiddleWhileAnEmptyAlbumAddsNothing()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                Host.Tap("Button_PickImageFromAlbum");
                Host.Wait(2f);
                Assert.Contains("RequestPremission: [android.permission.READ_EXTERNAL_STORAGE]", run.Log);
                // The chooser finds no pictures and cancels, so no list item is added and no
                // albumtexture file is written.
                Assert.Contains("EtceteraAndroid: album chooser for 'xxx.jpg' -> no pictures, cancelled", run.Log);
                Assert.Equal(4, Data.listPhotoImageData.Count);
                Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "albumtexture_*"));

                // A picture in the device's album: the chooser hands it back.
                string album = Path.Combine(Application.persistentDataPath, "DCIM");
                Directory.CreateDirectory(album);
                File.WriteAllBytes(Path.Combine(album, "holiday.png"), RedPng());
                Host.Tap("Button_PickImageFromAlbum");
                Host.Wait(2f);
                // Album textures are numbered from 0 in the order they are picked: the first pick
                // writes albumtexture_0.png and the next writes albumtexture_1.png.
                string saved = Path.Combine(Application.persistentDataPath, "albumtexture_0.png");
                Assert.Equal(new[] { 4, 2 }, PngSize(saved));
                Assert.Equal(5, Data.listPhotoImageData.Count);
                // The new item is placed at the centre index, so it is the one shown in BgImage_1.
                // It carries the album category and the saved file's path.
                TallenorAssetData picked = Data.listPhotoImageData[Data.PhotoStudioCenterImageIndex];
                Assert.Equal(AssetCategoryType.Photo_AlbumImage, picked.targetCategoryType);
                Assert.Equal(new[] { saved }, picked.targetIconPaths);
                Texture middle = Host.Find("BgImage_1").GetComponent<RawImage>().texture;
                Assert.Equal(4, middle.width);
                Assert.Equal(Color.red, ((Texture2D)middle).GetPixel(0, 0));
                // The cube's material takes the picked texture, which keeps the album file's name.
                Assert.Equal("holiday", Host.Find("Cube").GetComponent<Renderer>().material.mainTexture.name);

                Host.Tap("Button_PickImageFromAlbum");
                Host.Wait(2f);
                // holiday.png is still in the album, so picking again saves a second file.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "albumtexture_1.png")));
                Assert.Equal(6, Data.listPhotoImageData.Count);
                // A second pick reuses the single Cube rather than adding another.
                Assert.Equal(1, Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "Cube"));
                run.AssertClean();
            }
        }

        [Fact]
        public void APhotoShowsInItsPopupIsWrittenAsPngAndEachSaveAddsItToTheAlbum()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                Host.Tap("Button_ScreenShot");
                Host.Wait(1f);
                string path = Host.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png");
                // The screenshot file is 512x384, and the popup shows it at 512 pixels wide inside
                // an 800-wide frame.
                Assert.Equal(new[] { 512, 384 }, PngSize(path));
                Texture photo = Host.Find("PhotoFrame/Photo").GetComponent<RawImage>().texture;
                Assert.Equal(512, photo.width);
                Assert.Equal(800f, ((RectTransform)Host.Find("PhotoFrame").transform).sizeDelta.x, 2);

                string album = Path.Combine(Application.persistentDataPath, "DCIM");
                Host.Tap("SaveButton");
                Host.Wait(1f);
                // Saving to the album first asks for write permission, then writes PhotoStudio.png
                // at the screenshot's size.
                Assert.Contains("RequestPremission: [android.permission.WRITE_EXTERNAL_STORAGE]", run.Log);
                Assert.Equal(new[] { 512, 384 }, PngSize(Path.Combine(album, "PhotoStudio.png")));
                Host.Tap("SaveButton");
                Host.Wait(1f);
                // A second save adds a file instead of overwriting, so the album then holds two
                // files.
                Assert.Equal(2, Directory.GetFiles(album).Length);

                Host.Tap("CloseButton");
                Host.Wait(1f);
                Assert.Null(Host.Find("PhotoStudio_Photo_Prefab(Clone)"));
                // Closing the popup removes it and leaves no modal open.
                Assert.False(Host.Get<IModalityManager>().IsModalPresent);
                run.AssertClean();
            }
        }

        [Fact]
        public void ChoosingACoverMarksItsTileAndLogsTheSelectionButNotWhileThePopupPopsIn()
        {
            using (var run = new GameRun())
            {
                Host.Tap("AgeGateOK");
                GameMainController.Instance.ShowPopup("UIPrefabs/CoverShootCoverPopup");
                Host.Wait(0.25f);
                // A quarter of a second in, the popup is still popping in, so this tap leaves
                // Cover_01, the default, selected.
                Host.Tap("Cover_03"); // still popping in
                Assert.Equal(CoverIndex.Cover_01, Data.CurSelectCoverIndex);
                Assert.Equal("cover_frame_select", Host.Find("Cover_01").GetComponent<Image>().sprite.name);

                Host.Wait(1f);
                Host.Tap("Cover_03");
                Assert.Equal(CoverIndex.Cover_03, Data.CurSelectCoverIndex);
                // Only the chosen tile gets the select frame and a playing sparkle; the other
                // tiles are reset to the normal frame.
                Assert.Equal(new[] { "cover_frame_normal", "cover_frame_normal", "cover_frame_select" },
                    new[] { "Cover_01", "Cover_02", "Cover_03" }.Select(c => Host.Find(c).GetComponent<Image>().sprite.name));
                Assert.Equal(new[] { false, false, true }, new[] { "Cover_01", "Cover_02", "Cover_03" }.Select(c => Host.Find(c + "/Sparkle").GetComponent<ParticleSystem>().isPlaying));
                Assert.Contains("Analytics: Cover_Shoot_Selection {Selected=Cover_03}", run.Log);
                // Exactly one selection event is logged, because the tap made during the pop-in
                // logged nothing.
                Assert.Single(run.Log.Split('\n'), l => l.StartsWith("Analytics: Cover_Shoot_Selection"));
                run.AssertClean();
            }
        }

        [Fact]
        public void ATryBeginsBehindTheLockMaskAndBuyingThePhotoStudioLiftsTheLock()
        {
            using (var run = new GameRun())
            {
                // Taps in every frame of the switch reach nothing: the transition's overlay, then
                // the lock mask, take them.
                EnterPhoto(false, "Button_ScreenShot");
                // Host logs which object covered a blocked tap; the screenshot popup never opens
                // at any step.
                Assert.Contains("Host: Button_ScreenShot is under UI Scene Transition(Clone)", run.Log);
                Assert.DoesNotContain("PhotoStudio_Photo_Prefab", run.Log);
                Assert.Equal("PhotoStudio", Engine.activeScene);
                Assert.True(Host.Get<StoreData>().IsCurSceneLock);
                // The mask over the scene opens the mini store by itself.
                Assert.Contains("Modality: open UIPrefabs/SceneLockMaskPerfab", run.Log);
                Assert.NotNull(Host.Find("MiniStorePrefab(Clone)"));
                Assert.Contains("Analytics: Selfie_entry_locked", run.Log);

                // Buying while inside the studio lifts the lock without reloading the scene, and
                // the timed unlock event is logged.
                GameRun.Buy(GameProductID.Photo);
                Host.Wait(1f);
                Assert.False(Host.Get<StoreData>().IsCurSceneLock);
                Assert.Contains("Analytics: Selfie_duration_unlocked {} (timed start)", run.Log);
                Host.Tap("MiniStore/CloseButton");
                Host.Wait(2f);
                Assert.False(Host.Get<IModalityManager>().IsModalPresent);
                // With the store closed and no modal left, the screenshot button now works.
                Host.Tap("Button_ScreenShot");
                Host.Wait(1f);
                Assert.NotNull(Host.Find("PhotoStudio_Photo_Prefab(Clone)"));
                run.AssertClean();
            }
        }

        [Fact]
        public void AButtonTappedWithinTheShieldsThirdOfASecondIsIgnored()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                Host.Tap("Button_PickImageFromAlbum");
                // Two taps with no wait between them fall inside the shield's third of a second
                // started by the first tap, so the camera tap is dropped and no camera permission
                // is requested.
                Host.Tap("Button_SwitchToCameraImageBg");
                Host.Wait(1f);
                Assert.DoesNotContain("android.permission.CAMERA", run.Log);
                Assert.False(Host.Find("PhotoBackground").transform.Find("CameraBg").gameObject.activeSelf);
                // After a second has passed the shield is down, and the same tap switches the
                // camera on.
                Host.Tap("Button_SwitchToCameraImageBg");
                Host.Wait(1f);
                Assert.True(Host.Find("CameraBg").activeSelf);
                run.AssertClean();
            }
        }

        [Fact]
        public void AGestureTipGoesOnceItsGestureIsUsedTheOthersCloseUpAndItStaysGoneOnTheNextVisit()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                // A single short drag counts as the gesture for both the background tip and the
                // one-finger tip, so both disappear at once.
                Host.Drag("ImageStrip", 100f, 0f);
                Assert.Null(Host.Find("BgTip"));
                Assert.Null(Host.Find("OneFingerDragTip"));
                Host.Wait(1f);
                // A second later the remaining two tips have closed up to x 180 and x 280.
                Assert.Equal(180f, Host.Find("TwoFingerDragTip").transform.localPosition.x, 2);
                Assert.Equal(280f, Host.Find("PinchTip").transform.localPosition.x, 2);

                // A pinch moves the camera, never nearer than 9 nor farther than 75.
                Transform camera = Host.Find("Main Camera").transform;
                // These deltas are far past both limits: +100000 ends at the nearest z, 9, and
                // -100000 at the farthest, 75.
                foreach (float delta in new[] { 100000f, -100000f })
                {
                    FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Started });
                    FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = delta });
                    FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Ended });
                    Assert.Equal(delta > 0 ? 9f : 75f, camera.localPosition.z, 2);
                }
                Assert.Null(Host.Find("PinchTip"));
                // Each finished tip is appended after a ';' in the order it was finished, and the
                // list is kept in the record.
                Assert.Equal(";BgTip;OneFingerDragTip;PinchTip", Host.Get<GameRecordStateModel>().GetFinishedPhotoGestureTips());

                Host.Tap("Next");
                Host.Wait(7f);
                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.PhotoStudio);
                Host.Wait(7f);
                // On the next visit only the tip that was never used, TwoFingerDragTip, is active,
                // because the finished tips persist between visits.
                Assert.Equal(new[] { "TwoFingerDragTip" }, Host.Find("GestureTips").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
                run.AssertClean();
            }
        }

        [Fact]
        public void LeavingTheStudioPutsTheCharacterBackAndEmptiesTheBackgroundList()
        {
            using (var run = new GameRun())
            {
                EnterPhoto();
                Transform character = Host.Find("MainCharacter").transform;
                // Inside the studio the character is shown at ten times its size; leaving resets
                // its scale to one and its position to zero.
                Assert.Equal(Vector3.one * 10f, character.localScale);
                Host.Tap("Next");
                Host.Wait(7f);
                Assert.Equal("Map", Engine.activeScene);
                Assert.Equal(Vector3.one, character.localScale);
                Assert.Equal(Vector3.zero, character.localPosition);
                // Leaving empties the background list and leaves multi-touch on.
                Assert.Empty(Data.listPhotoImageData);
                Assert.True(Input.multiTouchEnabled);
                run.AssertClean();
            }
        }
    }
}
