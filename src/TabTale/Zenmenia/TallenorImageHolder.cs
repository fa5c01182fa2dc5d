namespace TabTale.Zenmenia
{
    /// <summary>
    /// An icon of a catalogue item, by its Resources path (a texture, or a material for an icon
    /// that changes colour).
    /// </summary>
    public class TallenorImageHolder
    {
        public string imagePath = string.Empty;
    }
}
