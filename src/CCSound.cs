using System.Collections.Generic;
using strange.extensions.context.impl;
using TabTale;

/// <summary>
/// The in-house sound call: plays a named sound once on the main layer of the game's sound
/// manager.
/// </summary>
public static class CCSound
{
    public static void Play(string pSoundName)
    {
        SoundManager soundManager = Context.firstContext.injectionBinder.GetInstance<SoundManager>();
        soundManager.PlaySound(new List<string>() { pSoundName }, SoundLayer.Main, false);
    }
}
