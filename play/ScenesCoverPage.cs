/*
 * Builds the cover page scene in code when the engine loads it: the cameras, one canvas of cover
 * buttons, the intro's dialogs, and the manager whose fields point at those objects. The helpers
 * below add each button's components, and ClickEvent adds the analytics view to two of them. The
 * manager is made last and finds two buttons by name as direct children of the canvas, so those
 * buttons must exist first.
 */
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The cover page: its manager, the main and intro cameras, the cover's buttons
        /// (start, intro, Game Center, music, terms, for parents, more apps in the bottom right
        /// corner; the last two log their clicks) and the intro's UI (skip button, the mentor's and
        /// the player's dialogs with their tip hands).</summary>
        static void CoverPage()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            GameObject introCamera = Make("IntroCamera", null);
            // The intro camera starts switched off; the manager is given it below.
            introCamera.AddComponent<Camera>().enabled = false;

            GameObject canvas = Make("Canvas", null);
            // With the canvas on the screen's centre, a child at local zero sits at the screen's
            // centre, which is on screen for Host's touch checks.
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            // Host's Find and the manager's canvas.transform.Find use these names, so renaming one
            // breaks both.
            foreach (string name in new[] { "CoverPageStart", "GameCenterButton", "GameIntroButton" })
                NameButton(name, canvas.transform);

            GameObject music = Make("MusicButton", canvas.transform);
            music.AddComponent<Image>();
            music.AddComponent<Button>().onClick.AddListener(music.AddComponent<GameMusicSettingButtonView>().OnClick);
            Make("TermsOfUseButton", canvas.transform).AddComponent<GameTermsOfUseButtonView>();
            GameObject forParent = Make("ForParentButton", canvas.transform);
            forParent.AddComponent<GameForParentButtonView>();
            ClickEvent(forParent, "For_Parents");
            GameObject corner = Make("BottomRight", canvas.transform);
            // The canvas is at the screen's centre, so this puts the corner at the screen's bottom
            // right: on a 1024x768 screen, (512, 384) plus (512, -384) gives (1024, 0). That is
            // still inside Host's on-screen bounds.
            corner.transform.localPosition = new Vector3(Screen.width / 2f, -Screen.height / 2f);
            GameObject moreApps = MoreAppsButton("MoreAppsButton", corner.transform);
            ClickEvent(moreApps, "More_Apps");

            GameObject intro = Make("IntroStep", canvas.transform);
            GameObject mentorDialog = Make("MentorDialog", intro.transform);
            Make("Text", Make("TextParent", mentorDialog.transform).transform).AddComponent<Text>();
            // Inactive tip hands cannot be found or tapped through Host until something activates
            // them.
            Make("TipHand", Make("TipHandParent", mentorDialog.transform).transform).SetActive(false);
            GameObject playerDialog = Make("PlayerDialog", intro.transform);
            Make("Text", playerDialog.transform).AddComponent<Text>();
            Make("TipHand", Make("TipHandParent", playerDialog.transform).transform).SetActive(false);

            var manager = Make("CoverPageManager", null).AddComponent<GameCoverPageManager>();
            manager.gameCenterButton = canvas.transform.Find("GameCenterButton").gameObject;
            manager.introButton = canvas.transform.Find("GameIntroButton").gameObject;
            manager.introStepParent = intro;
            manager.introCamera = introCamera.GetComponent<Camera>();
            manager.menterUIParent = mentorDialog;
            manager.dancerUIParent = playerDialog;
            manager.bgButton = Make("IntroBackground", intro.transform).AddComponent<Button>();
            // While disabled, Host.Send skips this Button, so a tap on IntroBackground makes no
            // click.
            manager.bgButton.enabled = false;
            manager.loadingUI = Make("IntroLoading", intro.transform);
            manager.skipButton = NameButton("SkipIntro", intro.transform);
        }

        /// <summary>The button's analytics view: a cover page click with the button's value.</summary>
        static void ClickEvent(GameObject button, string value)
        {
            var flurry = button.AddComponent<GameButtonFlurryView>();
            flurry.eventName = "Cover_Page";
            // Each call sends under "Cover_Page" with the single "Clicks" parameter.
            flurry.parameterNams = new[] { "Clicks" };
            flurry.parameterValues = new[] { value };
        }

        /// <summary>The button that slides in once the app shelf is ready and asks for it.</summary>
        static GameObject MoreAppsButton(string name, Transform parent)
        {
            GameObject button = Make(name, parent);
            var view = button.AddComponent<GameMoreAppsControllerView>();
            // The view moves the button it sits on.
            view.mTargetTransform = button.transform;
            button.AddComponent<Button>().onClick.AddListener(view.OnClick);
            return button;
        }

        static GameObject NameButton(string name, Transform parent)
        {
            GameObject button = Make(name, parent);
            // The Image is a raycast target, so Host counts the button as a hittable UI object.
            button.AddComponent<Image>();
            button.AddComponent<TallenorNameButtonView>();
            return button;
        }
    }
}
