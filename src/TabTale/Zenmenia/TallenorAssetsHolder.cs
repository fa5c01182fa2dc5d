namespace TabTale.Zenmenia
{
    /// <summary>
    /// One item of the asset catalogue (DB/AssetsCatalogue), as its category lists it: its id
    /// (unique), its place in the category and, for a face-design choice, what it changes.
    /// </summary>
    public class TallenorAssetsHolder
    {
        public string id = string.Empty;
        public int index;
        public AssetCategoryType categoryType;
        public DesignFaceStep designFaceStep;
    }
}
