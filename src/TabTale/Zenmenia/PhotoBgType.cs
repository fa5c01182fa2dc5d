namespace TabTale.Zenmenia
{
    /// <summary>
    /// What the photo studio shows behind the character: one of its background images, or the
    /// picture of the device's back or front camera.
    /// </summary>
    public enum PhotoBgType
    {
        ImageBg,
        RealBg_BackCamera,
        RealBg_FrontCamera
    }
}
