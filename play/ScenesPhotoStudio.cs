using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The photo studio: the main camera (the one a photo captures); the background
        /// with its strip of three images (the strip takes the drags that scroll it) and the camera
        /// picture; the UI camera with its canvas: the background buttons (camera, switch camera,
        /// back to images, album), the photo and effect buttons, the gesture tips, the Next button
        /// (to the map) and the button shield; the photo effects; and the scene's manager.</summary>
        static void PhotoStudio()
        {
            Make("Main Camera", null).AddComponent<Camera>();

            GameObject background = Make("PhotoBackground", null);
            var bgView = background.AddComponent<PhotoStudioBgImageView>();
            GameObject strip = Make("ImageStrip", background.transform);
            bgView.imageStrip = (RectTransform)strip.transform;
            bgView.bgImages = new RawImage[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject image = Make("BgImage_" + i, strip.transform);
                image.transform.localPosition = new Vector3((i - 1) * Screen.width, 0f);
                bgView.bgImages[i] = image.AddComponent<RawImage>();
                bgView.bgImages[i].raycastTarget = false;
            }
            GameObject cameraBg = Make("CameraBg", background.transform);
            bgView.cameraImage = cameraBg.AddComponent<RawImage>();
            bgView.cameraImage.raycastTarget = false;
            cameraBg.SetActive(false);

            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            IdButton("Button_SwitchToCameraImageBg", canvas.transform, GameButtonID.Photo_SwitchToCamera, new Vector3(440f, 300f));
            IdButton("Button_ChangeFrontOrBackCamera", canvas.transform, GameButtonID.Photo_ChangeCamera, new Vector3(440f, 300f));
            IdButton("Button_SwitchToImageBg", canvas.transform, GameButtonID.Photo_SwitchToImageBg, new Vector3(440f, 180f));
            IdButton("Button_PickImageFromAlbum", canvas.transform, GameButtonID.Photo_PickImageByAlbum, new Vector3(440f, 180f));
            IdButton("Button_ScreenShot", canvas.transform, GameButtonID.Photo_ScreenShot, new Vector3(440f, 0f));
            IdButton("Button_ParticleEffect", canvas.transform, GameButtonID.Photo_ParticleEffect, new Vector3(440f, -120f));

            GameObject tips = Make("GestureTips", canvas.transform);
            tips.transform.localPosition = new Vector3(-500f, 300f);
            var tipObjects = new GameObject[4];
            string[] tipNames = { "OneFingerDragTip", "TwoFingerDragTip", "PinchTip", "BgTip" };
            for (int i = 0; i < tipNames.Length; i++)
            {
                tipObjects[i] = Make(tipNames[i], tips.transform);
                tipObjects[i].transform.localPosition = new Vector3(180f + 100f * i, 0f);
                tipObjects[i].AddComponent<Image>().raycastTarget = false;
            }

            GameObject next = Make("Next", canvas.transform);
            next.transform.localPosition = new Vector3(440f, -300f);
            next.AddComponent<Image>();
            var nextView = next.AddComponent<GameLoadLevelButtonView>();
            nextView.targetSceneId = GameSceneID.Map;
            GameObject shield = Make("ButtonShield", canvas.transform);
            shield.AddComponent<Image>();

            var manager = Make("GamePhotoSceneManager", null).AddComponent<GamePhotoSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("PhotoStudio/PhotoAnimController");
            manager.photoParticleEffects = new ParticleSystem[3];
            for (int i = 0; i < 3; i++)
            {
                manager.photoParticleEffects[i] = Make("PhotoEffect_" + i, null).AddComponent<ParticleSystem>();
                manager.photoParticleEffects[i].playOnAwake = false;
            }
            manager.oneFingerDragTip = tipObjects[0];
            manager.TwoFingerDragTip = tipObjects[1];
            manager.pinchTip = tipObjects[2];
            manager.bgTip = tipObjects[3];
            manager.gameLoadButton = nextView;
            manager.buttonShield = shield;
            next.AddComponent<Button>().onClick.AddListener(manager.ChangeNextSceneId);
        }

        /// <summary>A button that reports its id on GameCommonIdButtonSignal.</summary>
        static void IdButton(string name, Transform parent, GameButtonID id, Vector3 position)
        {
            GameObject button = Make(name, parent);
            button.transform.localPosition = position;
            button.AddComponent<Image>();
            button.AddComponent<TallenorIdButtonView>().buttonId = id;
        }
    }
}
