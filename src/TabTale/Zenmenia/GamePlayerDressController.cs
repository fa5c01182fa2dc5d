using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Makes and keeps the characters: the player's own, made once and kept across the scenes,
    /// and the extra characters (crew, stand-ins) that a scene makes and removes again.
    /// </summary>
    public class GamePlayerDressController
    {
        private const string MainCharacterName = "MainCharacter";

        private readonly List<GameCharacterController> m_Characters = new List<GameCharacterController>();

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
                mCharacterController = CreateCharacter(MainCharacterName);
                Object.DontDestroyOnLoad(mCharacterController.mCharacterRootTrans.gameObject);
                mCurCharacterController = mCharacterController;
            }
            if (pResetTrans)
            {
                mCharacterController.transform.localPosition = Vector3.zero;
                mCharacterController.transform.localEulerAngles = Vector3.zero;
                mCharacterController.transform.localScale = Vector3.one;
            }
            return mCharacterController;
        }

        /// <summary>A new character in the current scene, under the name given; its type and look
        /// index choose its body model (art, which is not loaded here).</summary>
        public GameCharacterController CreateNewCharaterTrans(string pName, DressPersonType pType, int pLookIndex)
        {
            return CreateCharacter(pName);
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

        private GameCharacterController CreateCharacter(string pName)
        {
            m_Characters.RemoveAll(c => c == null);
            var pRoot = new GameObject(pName + "_Root");
            var pCharacter = new GameObject(pName);
            pCharacter.transform.SetParent(pRoot.transform, false);
            pCharacter.AddComponent<Animator>();
            pCharacter.AddComponent<GamePlayerShadowController>();
            var pController = pCharacter.AddComponent<GameCharacterController>();
            pController.selfCharacterName = pName;
            m_Characters.Add(pController);
            return pController;
        }
    }
}
