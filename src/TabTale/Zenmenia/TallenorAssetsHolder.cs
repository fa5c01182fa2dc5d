using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One item of the asset catalogue (DB/AssetsCatalogue), as its category lists it: its id
    /// (unique), its place in the category, for a face-design choice what it changes, the scene
    /// that offers it (a GameSceneID name) and whether it is locked until bought (a make-up item
    /// may instead open for a watched rewarded video, or once the player's rank reaches
    /// rankLevel); its icons and materials by their Resources paths (an icon drawn through a
    /// material when it changes colour).
    /// </summary>
    public class TallenorAssetsHolder
    {
        public string id = string.Empty;
        public int index;
        public AssetCategoryType categoryType;
        public DesignFaceStep designFaceStep;
        public List<TallenorImageHolder> imageHolderList = new List<TallenorImageHolder>();
        public List<TallenorMaterialHolder> materialHolderList = new List<TallenorMaterialHolder>();
        public bool iconChangeColor;
        public string scene = string.Empty;
        public bool isLock;
        public bool useRvLock;
        public bool useRankLock;
        public int rankLevel;
    }
}
