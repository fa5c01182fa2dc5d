namespace TabTale.Zenmenia
{
    /// <summary>
    /// The clinic's eight tools, each with its treatment of the patient.
    /// </summary>
    public enum GameClinicItemId
    {
        Corron,
        IceBag,
        Injector,
        Pill,
        Spray,
        Stethoscope,
        Termomete,
        Perspective
    }
}
