// Stand-in for the publisher's SDK application object: its scene manager switches scenes through
// the engine stand-in (the host builds the named scene) and raises SceneLoaded when it is up.
using System;
using UnityEngine;

namespace TabTale
{
    public class GameApplication
    {
        static GameApplication s_Instance;

        public static GameApplication Instance { get { return s_Instance ?? (s_Instance = new GameApplication()); } }

        public AppSceneManager SceneManager { get; } = new AppSceneManager();
    }

    public class AppSceneManager
    {
        public event Action<string> SceneLoaded;

        public void SwitchScene(string sceneName)
        {
            Engine.sceneLoaded -= Loaded;
            Engine.sceneLoaded += Loaded;
            Engine.LoadScene(sceneName);
        }

        void Loaded(string sceneName) { SceneLoaded?.Invoke(sceneName); }
    }
}
