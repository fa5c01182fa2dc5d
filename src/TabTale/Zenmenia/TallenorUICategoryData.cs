using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A big category of a scene's UI (DB/AssetsCatalogue, "uiCategories"): the scene that shows
    /// it, the asset categories whose items fill its grid, the item button prefab, and the grid's
    /// cell size, spacing and x position; for a scene that makes its category buttons, the
    /// button's name and prefab, and where the camera and the character go while it is chosen (and
    /// the camera's field of view, for a scene that changes it).
    /// </summary>
    public class TallenorUICategoryData
    {
        public GameSceneID targetSceneId;
        public AssetCategoryType[] assetCategoryTypes = new AssetCategoryType[0];
        public string itemPrefabName = string.Empty;
        public Vector2 itemGrideCellVec;
        public Vector2 itemGrideSpace;
        public float itemGrideX;
        public string categoryName = string.Empty;
        public string categoryPrefabName = string.Empty;
        public Vector3 cameraPos;
        public float cameraView;
        public Vector3 characterPos;
    }
}
