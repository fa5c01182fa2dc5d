using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A crew member's looks besides the clothes: the make-up on the face and the skin colour
    /// (kept as chosen; the art is not drawn here).
    /// </summary>
    public class GameCrewRoleController : MonoBehaviour
    {
        readonly List<string> m_Makeups = new List<string>();
        int m_SkinColorIndex;

        public void SetMakeupData(string pMakeupName)
        {
            if (!m_Makeups.Contains(pMakeupName))
            {
                m_Makeups.Add(pMakeupName);
            }
        }

        public void SetSkinColor(int pColorIndex)
        {
            m_SkinColorIndex = pColorIndex;
        }
    }
}
