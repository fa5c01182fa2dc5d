using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One character's body, under its root object (which scenes place and turn): it puts on the
    /// clothes asked for by their design names. Each cloth loads from "Cloths/" + name and is worn
    /// from the next frame on; a cloth worn again is replaced, not doubled, and a hair ("hair_...")
    /// replaces the hair worn. What it wears in each asset category (its dressup status) starts
    /// with the body's own parts; a catalogue item put on takes the place of the one worn in its
    /// category.
    /// </summary>
    public class GameCharacterController : MonoBehaviour
    {
        private const string ClothPath = "Cloths/";
        private const float FaceTurnTime = 0.2f;
        private const string HairPrefix = "hair_";

        /// <summary>The body's own parts (head, body, eyes...) and, in the same order, the asset
        /// category of each: what the character wears in those categories.</summary>
        public AssetCategoryType[] basicPartTypes = new AssetCategoryType[0];
        public GameObject[] basicParts = new GameObject[0];

        private readonly List<string> m_RequestedCloths = new List<string>();
        private readonly List<string> m_WornCloths = new List<string>();
        private Dictionary<AssetCategoryType, TallenorAssetData> m_DressupStatus;
        private Transform m_FaceTurnTrans;
        private Quaternion m_FaceTurnFrom;
        private Quaternion m_FaceTurnTo;
        private float m_FaceTurnTime = -1f;
        private bool m_HairForDeco = true;

        /// <summary>The clothes worn, by their design names, in the order first put on.</summary>
        internal List<string> WornCloths
        {
            get { return m_WornCloths; }
        }

        /// <summary>The asset catalogue, which the dress controller gives the character.</summary>
        internal TallenorAssetsManager AssetsManager { get; set; }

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

        /// <summary>Puts the catalogue item on in place of what the character wears in its
        /// category; the player's outfit is saved (pSaveRecord) when her scene saves it.</summary>
        public void RequestNewClothByClothAssetData(TallenorAssetData pAssetData, bool pSaveRecord)
        {
            TallenorAssetData pWorn = GetDressupStatusRef(pAssetData.targetCategoryType);
            if (pWorn != null && pWorn.targetAssetId != pAssetData.targetAssetId)
            {
                TakeOffCloth(pWorn.targetAssetId);
            }
            var pData = new TallenorAssetData();
            pData.InitAssetData(pAssetData.AssetsHolder);
            DressupStatus[pAssetData.targetCategoryType] = pData;
            RequestNewClothByDesign(pAssetData.targetAssetId, pSaveRecord);
        }

        /// <summary>Puts the catalogue item of that id on, as above (a cloth of that name when the
        /// catalogue has no such item).</summary>
        public void RequestNewClothByClothAssetData(string pAssetId, bool pSaveRecord)
        {
            TallenorAssetsHolder pHolder = AssetsManager != null ? AssetsManager.GetTallenorAssetsHolderById(pAssetId) : null;
            if (pHolder == null)
            {
                RequestNewClothByDesign(pAssetId, pSaveRecord);
                return;
            }
            var pData = new TallenorAssetData();
            pData.InitAssetData(pHolder);
            RequestNewClothByClothAssetData(pData, pSaveRecord);
        }

        /// <summary>True while clothes asked for are still to be put on.</summary>
        public bool IsProcessCloth
        {
            get { return !IsAllClothReady; }
        }

        /// <summary>The paint of the eyelash was taken off (its make-up kit was reset): the make-up
        /// eyelash that the character wears is put on again.</summary>
        public void ForceInitEyelashPaint()
        {
            TallenorAssetData pEyelash = GetDressupStatusRef(AssetCategoryType.Makeup_Eyelash);
            if (pEyelash != null)
            {
                RequestNewClothByDesign(pEyelash.targetAssetId);
            }
        }

        /// <summary>Takes the catalogue item off if the character wears it.</summary>
        public void RemoveClothByClothAssetData(TallenorAssetData pAssetData, bool pSaveRecord)
        {
            TallenorAssetData pWorn = GetDressupStatusRef(pAssetData.targetCategoryType);
            if (pWorn != null && pWorn.targetAssetId == pAssetData.targetAssetId)
            {
                TakeOffCloth(pWorn.targetAssetId);
                DressupStatus.Remove(pAssetData.targetCategoryType);
            }
        }

        /// <summary>Saves the clothes that the character wears as the player's outfit in her
        /// record.</summary>
        public void SaveClothRecord()
        {
            GameMainController.Instance.recordStateModel.GetCharacterRecordDataList = new List<string>(m_WornCloths);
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

        /// <summary>Turns the character to look at the main camera, over a short moment.</summary>
        public void MakeCharacterFaceToCamera()
        {
            MakeCharacterFaceToCamera(null, null);
        }

        /// <summary>Turns the character about its vertical axis to look at the camera, over a
        /// short moment.</summary>
        public void MakeCharacterFaceToCamera(Transform pCameraTrans)
        {
            MakeCharacterFaceToCamera(pCameraTrans, null);
        }

        /// <summary>Turns the character (or the transform given) about its vertical axis to look at
        /// the camera (the main one when none is given), over a short moment; IsFacingCamera holds
        /// meanwhile.</summary>
        public void MakeCharacterFaceToCamera(Transform pCameraTrans, Transform pTargetTrans)
        {
            if (pCameraTrans == null)
            {
                pCameraTrans = Camera.main.transform;
            }
            m_FaceTurnTrans = pTargetTrans != null ? pTargetTrans : transform;
            Vector3 pDir = pCameraTrans.position - m_FaceTurnTrans.position;
            pDir.y = 0;
            if (pDir.sqrMagnitude > 0)
            {
                m_FaceTurnFrom = m_FaceTurnTrans.rotation;
                m_FaceTurnTo = Quaternion.LookRotation(pDir);
                m_FaceTurnTime = 0f;
            }
        }

        /// <summary>True while the character turns to face the camera.</summary>
        public bool IsFacingCamera
        {
            get { return m_FaceTurnTime >= 0f; }
        }

        /// <summary>The body (the object that the root places).</summary>
        public Transform mCharacterTrans
        {
            get { return transform; }
        }

        /// <summary>What the character wears in the category, with the renderers that show it; null
        /// for none.</summary>
        public TallenorAssetData GetDressupStatusRef(AssetCategoryType pType)
        {
            TallenorAssetData pData;
            return DressupStatus.TryGetValue(pType, out pData) ? pData : null;
        }

        /// <summary>The catalogue items that the character wears, by their category (the body's
        /// own parts and a salon hair are not catalogue items).</summary>
        public Dictionary<AssetCategoryType, TallenorAssetData> GetDressupStatusDic
        {
            get
            {
                var pWorn = new Dictionary<AssetCategoryType, TallenorAssetData>();
                foreach (KeyValuePair<AssetCategoryType, TallenorAssetData> pEntry in DressupStatus)
                {
                    if (pEntry.Value.AssetsHolder != null)
                    {
                        pWorn[pEntry.Key] = pEntry.Value;
                    }
                }
                return pWorn;
            }
        }

        /// <summary>Forgets what the character wears (before it is removed).</summary>
        public void ClearDressupStatusRef()
        {
            DressupStatus.Clear();
        }

        /// <summary>Puts the hair in its form for a hair decoration (true) or in its form without
        /// one (false); the hair is art, so only the form is kept.</summary>
        public void ChangeHair(bool pForDeco)
        {
            m_HairForDeco = pForDeco;
        }

        // Takes a cloth off, worn or still asked for.
        private void TakeOffCloth(string pClothName)
        {
            m_RequestedCloths.Remove(pClothName);
            Transform pWorn = transform.Find(pClothName);
            if (m_WornCloths.Remove(pClothName) && pWorn != null)
            {
                Destroy(pWorn.gameObject);
            }
        }

        private Dictionary<AssetCategoryType, TallenorAssetData> DressupStatus
        {
            get
            {
                if (m_DressupStatus == null)
                {
                    m_DressupStatus = new Dictionary<AssetCategoryType, TallenorAssetData>();
                    for (int i = 0; i < basicParts.Length; i++)
                    {
                        var pData = new TallenorAssetData();
                        pData.targetAssetId = basicParts[i].name;
                        pData.targetCategoryType = basicPartTypes[i];
                        pData.targetSMRs.AddRange(basicParts[i].GetComponentsInChildren<SkinnedMeshRenderer>(true));
                        m_DressupStatus[basicPartTypes[i]] = pData;
                    }
                }
                return m_DressupStatus;
            }
        }

        void Update()
        {
            if (m_FaceTurnTime >= 0f)
            {
                m_FaceTurnTime += Time.deltaTime;
                float pDone = Mathf.Clamp01(m_FaceTurnTime / FaceTurnTime);
                m_FaceTurnTrans.rotation = Quaternion.Slerp(m_FaceTurnFrom, m_FaceTurnTo, pDone);
                if (pDone >= 1f)
                {
                    m_FaceTurnTime = -1f;
                }
            }
            foreach (string cloth in m_RequestedCloths)
            {
                Transform worn = transform.Find(cloth);
                if (worn != null)
                {
                    Destroy(worn.gameObject);
                }
                if (cloth.StartsWith(HairPrefix))
                {
                    foreach (Transform child in transform)
                    {
                        if (child.name.StartsWith(HairPrefix))
                        {
                            Destroy(child.gameObject);
                        }
                    }
                    m_WornCloths.RemoveAll(c => c.StartsWith(HairPrefix));
                }
                GameObject pCloth = CCTool.AddChild(gameObject, Resources.Load<GameObject>(ClothPath + cloth));
                if (cloth.StartsWith(HairPrefix))
                {
                    var pHair = new TallenorAssetData();
                    pHair.targetAssetId = cloth;
                    pHair.targetCategoryType = AssetCategoryType.HairSalon_Hair;
                    pHair.targetSMRs.AddRange(pCloth.GetComponentsInChildren<SkinnedMeshRenderer>(true));
                    pHair.targetSMRs.ForEach(r => pHair.targetMats.Add(r.material));
                    DressupStatus[AssetCategoryType.HairSalon_Hair] = pHair;
                }
                foreach (TallenorAssetData pStatus in DressupStatus.Values)
                {
                    if (pStatus.targetAssetId == cloth && pStatus.AssetsHolder != null)
                    {
                        pStatus.targetSMRs.Clear();
                        pStatus.targetSMRs.AddRange(pCloth.GetComponentsInChildren<SkinnedMeshRenderer>(true));
                    }
                }
                if (!m_WornCloths.Contains(cloth))
                {
                    m_WornCloths.Add(cloth);
                }
            }
            m_RequestedCloths.Clear();
        }
    }
}
