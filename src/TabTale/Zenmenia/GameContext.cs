using strange.extensions.context.impl;
using TabTale;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's context: the models, services and signals that views and commands inject, and
    /// the command that each signal runs.
    /// </summary>
    public class GameContext : Context
    {
        public GameContext(MonoBehaviour view) : base(view)
        {
            injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
            injectionBinder.Bind<SoundManager>().ToSingleton();
        }
    }
}
