using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One dressed character on its root object (which scenes move): the clothes it is asked to
    /// wear load over the next frame, and it turns to face a camera.
    /// </summary>
    public class GameCharacterController : MonoBehaviour
    {
        private readonly List<string> m_RequestedCloths = new List<string>();
        private readonly List<string> m_WornCloths = new List<string>();

        /// <summary>The name the dress controller knows the character by.</summary>
        public string selfCharacterName { get; internal set; }

        /// <summary>The object that places the character in the scene.</summary>
        public Transform mCharacterRootTrans
        {
            get { return transform.parent; }
        }

        /// <summary>True once every cloth asked for has loaded.</summary>
        public bool IsAllClothReady
        {
            get { return m_RequestedCloths.Count == 0; }
        }

        /// <summary>Asks for a cloth (by its asset name) to be worn; the player's outfit is saved
        /// (pSaveRecord) by the dress controller, a crew member's is not.</summary>
        public void RequestNewClothByDesign(string pClothName, bool pSaveRecord)
        {
            if (!m_WornCloths.Contains(pClothName) && !m_RequestedCloths.Contains(pClothName))
            {
                m_RequestedCloths.Add(pClothName);
            }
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
            // The clothes asked for in a frame are loaded by the next one.
            m_WornCloths.AddRange(m_RequestedCloths);
            m_RequestedCloths.Clear();
        }
    }
}
