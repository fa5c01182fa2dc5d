using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One character's body, under its root object (which scenes place and turn): it puts on the
    /// clothes asked for by their design names. Each cloth loads from "Cloths/" + name and is worn
    /// from the next frame on; a cloth worn again is replaced, not doubled, and a hair ("hair_...")
    /// replaces the hair worn.
    /// </summary>
    public class GameCharacterController : MonoBehaviour
    {
        private const string ClothPath = "Cloths/";
        private const string HairPrefix = "hair_";

        private readonly List<string> m_RequestedCloths = new List<string>();

        /// <summary>The name the dress controller knows the character by.</summary>
        public string selfCharacterName { get; internal set; }

        /// <summary>The object that places the character in the scene.</summary>
        public Transform mCharacterRootTrans
        {
            get { return transform.parent; }
        }

        /// <summary>True once every cloth asked for is worn.</summary>
        public bool IsAllClothReady
        {
            get { return m_RequestedCloths.Count == 0; }
        }

        public void RequestNewClothByDesign(string pClothName)
        {
            RequestNewClothByDesign(pClothName, false);
        }

        /// <summary>Asks for a cloth (by its asset name) to be worn; the player's outfit is saved
        /// (pSaveRecord) by the dress controller, a crew member's is not.</summary>
        public void RequestNewClothByDesign(string pClothName, bool pSaveRecord)
        {
            if (!string.IsNullOrEmpty(pClothName) && !m_RequestedCloths.Contains(pClothName))
            {
                m_RequestedCloths.Add(pClothName);
            }
        }

        /// <summary>The salon shows a hair of its own (pTempHairId, empty for none) in place of the
        /// player's (pHairId): her record keeps her hair, or the one shown when she had none.</summary>
        public void SaveHairRecord(string pTempHairId, string pHairId)
        {
            string pKeptHairId = string.IsNullOrEmpty(pHairId) ? pTempHairId : pHairId;
            GameRecordStateModel pRecord = GameMainController.Instance.recordStateModel;
            List<string> pCloths = new List<string>(pRecord.GetCharacterRecordDataList);
            pCloths.RemoveAll(c => c.StartsWith(HairPrefix));
            if (!string.IsNullOrEmpty(pKeptHairId))
            {
                pCloths.Add(pKeptHairId);
            }
            pRecord.GetCharacterRecordDataList = pCloths;
        }

        /// <summary>Turns the character about its vertical axis to look at the camera.</summary>
        public void MakeCharacterFaceToCamera(Transform pCameraTrans)
        {
            Vector3 pDir = pCameraTrans.position - transform.position;
            pDir.y = 0;
            if (pDir.sqrMagnitude > 0)
            {
                transform.rotation = Quaternion.LookRotation(pDir);
            }
        }

        void Update()
        {
            foreach (string cloth in m_RequestedCloths)
            {
                Transform worn = transform.Find(cloth);
                if (worn != null)
                {
                    Destroy(worn.gameObject);
                }
                // A hair of the salon takes the place of the hair worn.
                if (cloth.StartsWith(HairPrefix))
                {
                    foreach (Transform child in transform)
                    {
                        if (child.name.StartsWith(HairPrefix))
                        {
                            Destroy(child.gameObject);
                        }
                    }
                }
                CCTool.AddChild(gameObject, Resources.Load<GameObject>(ClothPath + cloth));
            }
            m_RequestedCloths.Clear();
        }
    }
}
