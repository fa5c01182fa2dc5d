using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// What each scene contains (there are no scene files): its manager and the views and objects
    /// that its jobs need. The engine builds a scene when it is loaded.
    /// </summary>
    public static partial class Scenes
    {
        public const string First = "Root";

        public static void Register()
        {
            Engine.Scenes[First] = Root;
            Engine.Scenes["Empty"] = () => { };
            Engine.Scenes["CoverPage"] = CoverPage;
            Engine.Scenes["Map"] = Map;
            Engine.Scenes["MainScene"] = MainScene;
            foreach (string scene in new[] { "Home", "SelectCrew", "Dress", "MakeUp",
                "HairSalon", "Spa", "Clinic", "PhotoStudio", "TrainingRoom", "Dance", "Show" })
                Engine.Scenes[scene] = () => { };
            Engine.Scenes["Dance"] = Dance;
            Engine.Scenes["Home"] = Home;
            Engine.Scenes["SelectCrew"] = SelectCrew;
            Engine.Scenes["HairSalon"] = HairSalon;
            Engine.Scenes["Theatre"] = Theatre;
            Engine.Scenes["Dress"] = Dress;
            Engine.Scenes["PhotoStudio"] = PhotoStudio;
            Engine.Scenes["TrainingRoom"] = TrainingRoom;
            Engine.Scenes["Spa"] = Spa;
            Engine.Scenes["Clinic"] = Clinic;
            Engine.Scenes["MakeUp"] = MakeUp;
            Engine.Scenes["Show"] = Show;
        }

        /// <summary>The first scene: the game's root, which makes the context and stays, with the
        /// controllers that outlive the scenes, and the event system.</summary>
        static void Root()
        {
            GameObject root = Make("GameRoot", null);
            root.AddComponent<GameRoot>();
            root.AddComponent<GameMainController>();
            root.AddComponent<GamePluginManager>();
            root.AddComponent<StoreData>();
            root.AddComponent<GameGestureView>();
            Make("EventSystem", root.transform).AddComponent<EventSystem>();
        }

        /// <summary>An activity scene's score bar: its star ("statesIcon") is the coins' target and
        /// the star popup's start.</summary>
        static GameObject ScoreBar(GameObject canvas, GameSceneID sceneId)
        {
            GameObject bar = Make("ProgressBar", canvas.transform);
            bar.transform.localPosition = new Vector3(0f, 300f);
            var addValue = bar.AddComponent<GameAddValueView>();
            addValue.sceneId = sceneId;
            addValue.BarImage = Make("Bar", bar.transform).AddComponent<Image>();
            addValue.BarImage.fillAmount = 0f;
            addValue.scoreText = Make("Score", bar.transform).AddComponent<Text>();
            GameObject star = Make("statesIcon", bar.transform);
            star.AddComponent<Image>();
            addValue.starAnima = star.AddComponent<Animation>();
            addValue.Effect = Make("FullEffect", bar.transform);
            addValue.Effect.SetActive(false);
            return bar;
        }

        /// <summary>The coins' maker and the anchor they drop from.</summary>
        static GameGenerateStarView StarGenerator(GameObject canvas)
        {
            Make("AnchorBottom", canvas.transform).transform.localPosition = new Vector3(0f, -300f);
            return Make("StarGenerator", canvas.transform).AddComponent<GameGenerateStarView>();
        }

        /// <summary>The view that pops the next button and the thought bubble in at the end, with
        /// the tip that stands for the bubble until the show has been entered.</summary>
        static void ThoughtBubble(GameObject canvas, Transform tipParent, GameObject next, GameObject bubble)
        {
            GameObject showTip = Make("BubbleShowTip", tipParent);
            showTip.transform.localPosition = bubble.transform.localPosition;
            showTip.AddComponent<Image>();
            Make("gray", showTip.transform).AddComponent<Image>().enabled = false;
            showTip.SetActive(false);
            var bubbleView = Make("Bubble", canvas.transform).AddComponent<GameBubbleView>();
            bubbleView.next = next;
            bubbleView.bubbleTip = bubble;
            bubbleView.bubbleShowTip = showTip;
        }

        /// <summary>A UI camera as the editor sets one: orthographic, one unit a screen pixel, at
        /// the screen's centre (so is the centre of a canvas under it).</summary>
        static Camera UICamera(string name)
        {
            GameObject go = Make(name, null);
            go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            var camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = Screen.height / 2f;
            return camera;
        }

        static GameObject Make(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
    }
}
