using strange.extensions.context.impl;
using TabTale;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The root of the first scene: it makes the game's context, stays across scenes and opens
    /// the cover page.
    /// </summary>
    public class GameRoot : ContextView
    {
        void Awake()
        {
            context = new GameContext(this);
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            GameApplication.Instance.SceneManager.SwitchScene(GameSceneID.CoverPage.ToString());
        }
    }
}
