using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Dresses a crew member beyond the clothes: the make-up it wears and the colour of its skin.
    /// </summary>
    public class GameCrewRoleController : MonoBehaviour
    {
        private readonly List<string> m_MakeupDatas = new List<string>();
        private int m_SkinColorIndex;

        /// <summary>Puts on one make-up item (by its asset name); an item already worn stays once.</summary>
        public void SetMakeupData(string pMakeupName)
        {
            if (!m_MakeupDatas.Contains(pMakeupName))
            {
                m_MakeupDatas.Add(pMakeupName);
            }
        }

        /// <summary>Gives the crew member the skin colour of that index.</summary>
        public void SetSkinColor(int pColorIndex)
        {
            m_SkinColorIndex = pColorIndex;
        }
    }
}
