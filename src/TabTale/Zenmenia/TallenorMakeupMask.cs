using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Where on the canvas a paint kit may paint or erase: its texture's alpha over the whole
    /// canvas. Without a texture it holds nothing back.
    /// </summary>
    public class TallenorMakeupMask
    {
        private readonly Texture2D m_Mask;

        public TallenorMakeupMask(Texture2D pMask)
        {
            m_Mask = pMask;
        }

        /// <summary>How much of a stamp passes at the canvas point (0 to 1 across the
        /// canvas).</summary>
        internal float Pass(float pU, float pV)
        {
            return m_Mask == null ? 1f : m_Mask.GetPixel((int)(pU * m_Mask.width), (int)(pV * m_Mask.height)).a;
        }
    }
}
