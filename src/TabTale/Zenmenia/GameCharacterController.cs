using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A character's body, under its root object: it puts on the clothes asked for by their
    /// design names. Each cloth loads from "Cloths/" + name and is worn from the next frame on;
    /// a cloth worn again is replaced, not doubled.
    /// </summary>
    public class GameCharacterController : MonoBehaviour
    {
        const string ClothPath = "Cloths/";

        readonly List<string> m_PendingCloths = new List<string>();

        /// <summary>The object the character stands under, that scenes place and turn.</summary>
        public Transform mCharacterRootTrans
        {
            get { return transform.parent; }
        }

        /// <summary>True once every cloth asked for is worn.</summary>
        public bool IsAllClothReady
        {
            get { return m_PendingCloths.Count == 0; }
        }

        public void RequestNewClothByDesign(string pDesignName)
        {
            if (!string.IsNullOrEmpty(pDesignName) && !m_PendingCloths.Contains(pDesignName))
            {
                m_PendingCloths.Add(pDesignName);
            }
        }

        void Update()
        {
            foreach (string cloth in m_PendingCloths)
            {
                Transform worn = transform.Find(cloth);
                if (worn != null)
                {
                    Destroy(worn.gameObject);
                }
                CCTool.AddChild(gameObject, Resources.Load<GameObject>(ClothPath + cloth));
            }
            m_PendingCloths.Clear();
        }
    }
}
