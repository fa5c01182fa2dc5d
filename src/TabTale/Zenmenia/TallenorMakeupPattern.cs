using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The colours that a paint kit lays: its texture spread over the whole canvas (CanvasArea) or
    /// over each stamp of the brush (BrushArea). Without a texture it lays nothing.
    /// </summary>
    public class TallenorMakeupPattern
    {
        public enum FillMode
        {
            CanvasArea,
            BrushArea
        }

        private readonly Texture2D m_Pattern;
        private readonly FillMode m_FillMode;

        public TallenorMakeupPattern(Texture2D pPattern, FillMode pFillMode)
        {
            m_Pattern = pPattern;
            m_FillMode = pFillMode;
        }

        /// <summary>The colour laid at a canvas point (pCanvasU, pCanvasV) that a stamp covers at
        /// its own point (pBrushU, pBrushV); all run 0 to 1 across.</summary>
        internal Color ColorAt(float pCanvasU, float pCanvasV, float pBrushU, float pBrushV)
        {
            if (m_Pattern == null)
            {
                return Color.clear;
            }
            float pU = m_FillMode == FillMode.CanvasArea ? pCanvasU : pBrushU;
            float pV = m_FillMode == FillMode.CanvasArea ? pCanvasV : pBrushV;
            return m_Pattern.GetPixel((int)(pU * m_Pattern.width), (int)(pV * m_Pattern.height));
        }
    }
}
