namespace TabTale.Zenmenia
{
    /// <summary>
    /// A material of a catalogue item (what a make-up tool paints with), by its Resources path.
    /// </summary>
    public class TallenorMaterialHolder
    {
        public string materialPath = string.Empty;
    }
}
