using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A crew member's looks besides the clothes: the make-up items worn and the skin colour of
    /// the head and body it wears, by the colour's id (0 white, 1 red, 2 yellow, 3 blue, 4 black,
    /// 5 purple, 6 green, 7 orange).
    /// </summary>
    public class GameCrewRoleController : MonoBehaviour
    {
        static readonly Color[] SkinColors =
        {
            Color.white, Color.red, new Color(1f, 0.92f, 0.016f), new Color(0f, 0f, 1f),
            Color.black, new Color(0.5f, 0f, 0.5f), Color.green, new Color(1f, 0.5f, 0f)
        };

        public void SetMakeupData(string pMakeupName)
        {
            GetComponent<GameCharacterController>().RequestNewClothByClothAssetData(pMakeupName, false);
        }

        public void SetSkinColor(int pColorIndex)
        {
            GameCharacterController pCharacter = GetComponent<GameCharacterController>();
            foreach (AssetCategoryType pType in new[] { AssetCategoryType.Basic_Head, AssetCategoryType.Basic_Body })
            {
                TallenorAssetData pData = pCharacter.GetDressupStatusRef(pType);
                if (pData == null)
                {
                    continue;
                }
                // Reading .materials gives the renderer its own copies, as for the player's skin.
                foreach (SkinnedMeshRenderer pRenderer in pData.targetSMRs)
                {
                    foreach (Material pMat in pRenderer.materials)
                    {
                        pMat.color = SkinColors[pColorIndex];
                    }
                }
            }
        }
    }
}
