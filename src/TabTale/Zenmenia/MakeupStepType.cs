namespace TabTale.Zenmenia
{
    /// <summary>
    /// The step of make-up (or of the spa's treatments, which reuse them) that a paint kit works
    /// at; a kit paints only while it has one (None: between steps).
    /// </summary>
    public enum MakeupStepType
    {
        None,
        LipStick,
        LipGloss,
        Cheek,
        EyeLine,
        EyeShadow,
        FacePainting,
        PimpleSwab,
        EyeBrow,
        Eyelash,
        painting
    }
}
