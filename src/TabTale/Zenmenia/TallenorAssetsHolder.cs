namespace TabTale.Zenmenia
{
    /// <summary>
    /// One item of the asset catalogue (DB/AssetsCatalogue), as its category lists it: its id
    /// (unique), its place in the category, for a face-design choice what it changes, the scene
    /// that offers it (a GameSceneID name) and whether it is locked until bought.
    /// </summary>
    public class TallenorAssetsHolder
    {
        public string id = string.Empty;
        public int index;
        public AssetCategoryType categoryType;
        public DesignFaceStep designFaceStep;
        public string scene = string.Empty;
        public bool isLock;
    }
}
