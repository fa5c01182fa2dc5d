/// <summary>
/// The ids of the in-house buttons (CCButton.ButtonID), by which a popup tells its buttons apart,
/// and of the buttons that GameCommonIdButtonSignal reports (the photo studio's); None is a button
/// that a popup does not handle by id.
/// </summary>
public enum GameButtonID
{
    None,
    Popup_Close,
    Scene_Back,
    Store_Ministore,
    Store_Gostore,
    Store_Restore,
    Store_God,
    Store_Reset,
    Photo_SwitchToCamera,
    Photo_ChangeCamera,
    Photo_SwitchToImageBg,
    Photo_PickImageByAlbum,
    Photo_ScreenShot,
    Photo_ParticleEffect,
    Photo_SavePhoto
}
