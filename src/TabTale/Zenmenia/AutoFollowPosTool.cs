using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Keeps its object where another object is (the show's selection effect under the chosen
    /// dancer); with none to follow it stays where it is.
    /// </summary>
    public class AutoFollowPosTool : MonoBehaviour
    {
        private Transform m_FollowTrans;

        public void SetFollowTrans(Transform pTrans)
        {
            m_FollowTrans = pTrans;
            LateUpdate();
        }

        void LateUpdate()
        {
            if (m_FollowTrans != null)
            {
                transform.position = m_FollowTrans.position;
            }
        }
    }
}
