using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Makes and keeps the characters. The player's own is made once, wearing the clothes saved in
    /// her record (a catalogue item in its category), and kept across the scenes; the extra
    /// characters (crew, mentor, stand-ins) that a scene makes go with it or are removed again.
    /// Each character is a body ("Characters/Girl" or "Characters/Boy") named after it, under a
    /// root object "name_Root" that scenes place.
    /// </summary>
    public class GamePlayerDressController
    {
        private const string MainCharacterName = "MainCharacter";
        private const string GirlModelPath = "Characters/Girl";
        private const string BoyModelPath = "Characters/Boy";

        private readonly List<GameCharacterController> m_Characters = new List<GameCharacterController>();

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public TallenorAssetsManager assetsManager { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        /// <summary>The categories changed on this dress-up visit.</summary>
        public List<string> changedCategory { get; set; }

        /// <summary>The items (by id) put on during this visit.</summary>
        public List<string> changedDress { get; set; }

        /// <summary>The category of the item that the dress scene put on last.</summary>
        public string currentCategory { get; set; }

        /// <summary>The player's character.</summary>
        public GameCharacterController mCharacterController { get; private set; }

        /// <summary>The character that the scene dresses now.</summary>
        public GameCharacterController mCurCharacterController { get; set; }

        public Transform mCharacterRootTrans
        {
            get { return mCharacterController != null ? mCharacterController.mCharacterRootTrans : null; }
        }

        public Transform mCharacterTrans
        {
            get { return mCharacterController != null ? mCharacterController.transform : null; }
        }

        /// <summary>The player's character, made on the first call; pResetTrans puts it back at
        /// its root's origin, unturned and unscaled.</summary>
        public GameCharacterController CreateMainCharacter(bool pResetTrans)
        {
            if (mCharacterController == null)
            {
                mCharacterController = CreateCharacter(MainCharacterName, DressPersonType.playerGirl);
                Object.DontDestroyOnLoad(mCharacterController.mCharacterRootTrans.gameObject);
                foreach (string cloth in recordStateModel.GetCharacterRecordDataList)
                {
                    TallenorAssetsHolder pHolder = assetsManager.GetTallenorAssetsHolderById(cloth);
                    if (pHolder != null)
                    {
                        var pData = new TallenorAssetData();
                        pData.InitAssetData(pHolder);
                        mCharacterController.RequestNewClothByClothAssetData(pData, false);
                    }
                    else
                    {
                        mCharacterController.RequestNewClothByDesign(cloth);
                    }
                }
                mCurCharacterController = mCharacterController;
                mCharacterController.StartCoroutine(PutOnSavedFace());
            }
            if (pResetTrans)
            {
                mCharacterController.transform.localPosition = Vector3.zero;
                mCharacterController.transform.localEulerAngles = Vector3.zero;
                mCharacterController.transform.localScale = Vector3.one;
            }
            return mCharacterController;
        }

        /// <summary>Once her saved clothes are on, her saved face design is put on her, as the spa
        /// and the clinic do for theirs.</summary>
        private IEnumerator PutOnSavedFace()
        {
            while (!mCharacterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            gameData.setTargetMorphValueSignal.Dispatch(mCharacterController.transform);
        }

        /// <summary>A new character in the current scene, under the name given, with the body of
        /// its type.</summary>
        public GameCharacterController CreateNewCharaterTrans(string pName, DressPersonType pType)
        {
            return CreateCharacter(pName, pType);
        }

        /// <summary>A new character in the current scene, under the name given, with the body of
        /// its type (the look index only picks art).</summary>
        public GameCharacterController CreateNewCharaterTrans(string pName, DressPersonType pType, int pLookIndex)
        {
            return CreateCharacter(pName, pType);
        }

        /// <summary>Removes the characters whose names start with the given name (the player's
        /// character stays).</summary>
        public void RemoveCharacterController(string pName)
        {
            foreach (GameCharacterController pController in m_Characters.ToArray())
            {
                if (pController == mCharacterController || !pController.selfCharacterName.StartsWith(pName))
                {
                    continue;
                }
                m_Characters.Remove(pController);
                if (mCurCharacterController == pController)
                {
                    mCurCharacterController = mCharacterController;
                }
                if (pController != null)
                {
                    Object.Destroy(pController.mCharacterRootTrans.gameObject);
                }
            }
        }

        /// <summary>Saves the clothes that the player's character wears into her record.</summary>
        public void SaveMainCharacterClothRecord()
        {
            if (mCharacterController != null)
            {
                recordStateModel.GetCharacterRecordDataList = new List<string>(mCharacterController.WornCloths);
            }
        }

        /// <summary>The character known by that name, or null.</summary>
        public GameCharacterController GetCharacterControllerByName(string pName)
        {
            m_Characters.RemoveAll(c => c == null);
            return m_Characters.Find(c => c.selfCharacterName == pName);
        }

        private LitJson.JsonData m_DyeColors;

        /// <summary>The hair colour that a dye tool of that colour gives (DB/SalonItemConfig,
        /// "dyeColors").</summary>
        public Color GetTargetColorByColorType(AssetColorType pColorType)
        {
            if (m_DyeColors == null)
            {
                m_DyeColors = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/SalonItemConfig").text)["dyeColors"];
            }
            string[] pRGB = ((string)m_DyeColors[pColorType.ToString()]).Split(',');
            return new Color(float.Parse(pRGB[0], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(pRGB[1], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(pRGB[2], System.Globalization.CultureInfo.InvariantCulture));
        }

        private GameCharacterController CreateCharacter(string pName, DressPersonType pType)
        {
            m_Characters.RemoveAll(c => c == null);
            bool pIsGirl = pType == DressPersonType.tallenor || pType == DressPersonType.Girl || pType == DressPersonType.playerGirl;
            var pRoot = new GameObject(pName + "_Root");
            GameObject pBody = CCTool.AddChild(pRoot, Resources.Load<GameObject>(pIsGirl ? GirlModelPath : BoyModelPath));
            pBody.name = pName;
            var pController = pBody.GetComponent<GameCharacterController>();
            pController.selfCharacterName = pName;
            pController.AssetsManager = assetsManager;
            m_Characters.Add(pController);
            return pController;
        }
    }
}
