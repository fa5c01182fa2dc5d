using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A big category of a scene's UI (DB/AssetsCatalogue, "uiCategories"): the scene that shows
    /// it, the asset categories whose items fill its grid, the item button prefab, and the grid's
    /// cell size, spacing and x position.
    /// </summary>
    public class TallenorUICategoryData
    {
        public GameSceneID targetSceneId;
        public AssetCategoryType[] assetCategoryTypes = new AssetCategoryType[0];
        public string itemPrefabName = string.Empty;
        public Vector2 itemGrideCellVec;
        public Vector2 itemGrideSpace;
        public float itemGrideX;
    }
}
