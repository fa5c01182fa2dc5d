using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the texture whose colour the character's skin takes.
    /// </summary>
    public class GameDesignSkinColorByTextureSignal : Signal<Texture2D> { }
}
