using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;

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

        static GameObject Make(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
    }
}
