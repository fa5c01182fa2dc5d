using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Makes the characters that a scene shows: each one a body from "Characters/Girl" or
    /// "Characters/Boy" under a root object of the character's name, in the current scene (they
    /// go with it). mCurCharacterController is the character that the scene dresses.
    /// </summary>
    public class GamePlayerDressController
    {
        const string MainCharacterName = "MainCharacter";
        const string GirlModelPath = "Characters/Girl";
        const string BoyModelPath = "Characters/Boy";

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        public GameCharacterController mCurCharacterController { get; set; }

        /// <summary>
        /// The player's character for this scene; with pWearRecord she puts on the clothes saved
        /// in her record.
        /// </summary>
        public GameCharacterController CreateMainCharacter(bool pWearRecord)
        {
            GameCharacterController character = CreateNewCharaterTrans(MainCharacterName, DressPersonType.tallenor, 0);
            if (pWearRecord)
            {
                foreach (string cloth in recordStateModel.GetCharacterRecordDataList)
                {
                    character.RequestNewClothByDesign(cloth);
                }
            }
            return character;
        }

        /// <summary>
        /// A new character: the girl's body for tallenor, else the boy's, on the given layer.
        /// </summary>
        public GameCharacterController CreateNewCharaterTrans(string pName, DressPersonType pType, int pLayer)
        {
            var root = new GameObject(pName);
            root.layer = pLayer;
            string model = pType == DressPersonType.tallenor ? GirlModelPath : BoyModelPath;
            GameObject body = CCTool.AddChild(root, Resources.Load<GameObject>(model));
            return body.GetComponent<GameCharacterController>();
        }
    }
}
