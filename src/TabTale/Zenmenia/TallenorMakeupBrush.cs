using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The shape that a paint kit stamps: its texture's alpha is the strength of each stamp, scaled
    /// to Size (the stamp's width in canvas pixels).
    /// </summary>
    public class TallenorMakeupBrush
    {
        private readonly Texture2D m_Shape;

        public TallenorMakeupBrush(Texture2D pShape)
        {
            m_Shape = pShape;
            Size = pShape != null ? pShape.width : 0f;
        }

        /// <summary>The stamp's width (and height) in canvas pixels.</summary>
        public float Size { get; set; }

        /// <summary>The stamp's strength at a point of it (0 to 1 across); none without a
        /// shape.</summary>
        internal float Strength(float pU, float pV)
        {
            return m_Shape == null ? 0f : m_Shape.GetPixel((int)(pU * m_Shape.width), (int)(pV * m_Shape.height)).a;
        }
    }
}
