using System.Collections.Generic;
using TabTale.Zenmenia;
using UnityEngine;

/// <summary>
/// An asset in use: a catalogue item as its button offers it, or a part that a character wears,
/// with the renderers that show it (the first one carries the part's blend shapes) and the
/// materials made for it.
/// </summary>
public class TallenorAssetData
{
    public TallenorAssetsHolder AssetsHolder;
    public string targetAssetId = string.Empty;
    public AssetCategoryType targetCategoryType;
    public int targetIndex;
    public AssetColorType targetColorType;
    /// <summary>Locked until bought (the catalogue item's isLock).</summary>
    public bool lockDefault;
    /// <summary>Where its images are: the catalogue item's icons (Resources paths), or the file of
    /// an image picked from the photo album.</summary>
    public string[] targetIconPaths = new string[0];
    public List<SkinnedMeshRenderer> targetSMRs = new List<SkinnedMeshRenderer>();
    public List<Material> targetMats = new List<Material>();

    /// <summary>
    /// Takes the catalogue item's id, category, place, lock and icons.
    /// </summary>
    public void InitAssetData(TallenorAssetsHolder pHolder)
    {
        AssetsHolder = pHolder;
        targetAssetId = pHolder.id;
        targetCategoryType = pHolder.categoryType;
        targetIndex = pHolder.index;
        lockDefault = pHolder.isLock;
        targetIconPaths = pHolder.imageHolderList.ConvertAll(item => item.imagePath).ToArray();
    }

    /// <summary>
    /// Lets go of the asset: the materials made for it are destroyed, and it shows on no renderer.
    /// </summary>
    public void CleanAll()
    {
        foreach (Material pMat in targetMats)
        {
            if (pMat != null)
            {
                Object.Destroy(pMat);
            }
        }
        targetMats.Clear();
        targetSMRs.Clear();
    }
}
