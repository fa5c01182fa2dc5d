// Compile-only stand-ins for the asset catalogue's types that A06 writes (TallenorAssetData,
// AssetCategoryType, AssetColorType and the character's dressup status and hair members), with
// only what the hair salon calls. The lead replaces this file with A06's types.
using System.Collections.Generic;
using UnityEngine;
using TabTale.Zenmenia;

/// <summary>An asset that a character wears: its id, colour, renderers and materials.</summary>
public class TallenorAssetData
{
    public string targetAssetId;
    public AssetColorType targetColorType;
    public List<SkinnedMeshRenderer> targetSMRs = new List<SkinnedMeshRenderer>();
    public List<Material> targetMats = new List<Material>();
}

namespace TabTale.Zenmenia
{
    /// <summary>The catalogue's categories (only the salon's hair here).</summary>
    public enum AssetCategoryType
    {
        None,
        HairSalon_Hair
    }

    /// <summary>The hair colours of the dye tools.</summary>
    public enum AssetColorType
    {
        Color_LightBrown,
        Color_Black,
        Color_Blonde,
        Color_Red,
        Color_Pink
    }

    /// <summary>The character's dressup status and hair, until A06's members replace these.</summary>
    public static class A07PendingCharacterExtensions
    {
        /// <summary>The salon's hair that the character wears (a child named "hair_..."), or null.</summary>
        public static TallenorAssetData GetDressupStatusRef(this GameCharacterController pController, AssetCategoryType pType)
        {
            if (pType != AssetCategoryType.HairSalon_Hair)
            {
                return null;
            }
            foreach (Transform pChild in pController.transform)
            {
                if (pChild.name.StartsWith("hair_"))
                {
                    var pData = new TallenorAssetData { targetAssetId = pChild.name };
                    foreach (SkinnedMeshRenderer pSMR in pChild.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        pData.targetSMRs.Add(pSMR);
                        pData.targetMats.Add(pSMR.material);
                    }
                    return pData;
                }
            }
            return null;
        }

        /// <summary>Swaps the hair for the one worn with a headdress and back (A06).</summary>
        public static void ChangeHair(this GameCharacterController pController, bool pShow)
        {
        }
    }
}
