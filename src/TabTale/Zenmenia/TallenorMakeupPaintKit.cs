using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Paints on a character's mesh: a canvas in layers (numbered; higher ones lie over lower ones)
    /// that the target's material shows in one of its textures (by default "_DetailTex3"), over what
    /// that texture showed before. Paint lays the current pattern with the current brush through the
    /// current mask into the current layer, at a point given as the mesh's texture coordinate; the
    /// points of one stroke (until PaintEnd) are joined. In erase mode it takes paint off the layer
    /// instead. It paints only during a make-up step (CurrentStepType other than None).
    /// </summary>
    public class TallenorMakeupPaintKit
    {
        private const string DefaultCanvasProperty = "_DetailTex3";
        private const int DefaultCanvasSize = 512;
        // Stamps along a stroke lie a quarter of the brush apart.
        private const float StrokeSpacing = 0.25f;

        private readonly int m_Width;
        private readonly int m_Height;
        private readonly Texture2D m_Base;
        private readonly Texture2D m_Canvas;
        private readonly SortedDictionary<int, Color[]> m_Layers = new SortedDictionary<int, Color[]>();
        private int m_CurrentLayer;
        private bool m_InStroke;
        private Vector2 m_LastPoint;

        /// <summary>A kit on the target's renderer, showing its canvas in the material's texture of
        /// that name (null: "_DetailTex3"); the canvas has the size of the texture that it covers
        /// (512 square over an empty slot). Without a target the kit keeps its paint but shows it
        /// nowhere.</summary>
        public TallenorMakeupPaintKit(GameObject pTarget, string pCanvasProperty)
        {
            string pProperty = string.IsNullOrEmpty(pCanvasProperty) ? DefaultCanvasProperty : pCanvasProperty;
            Renderer pRenderer = pTarget != null ? pTarget.GetComponent<Renderer>() : null;
            Material pMaterial = pRenderer != null ? pRenderer.material : null;
            Texture pCovered = pMaterial != null ? pMaterial.GetTexture(pProperty) : null;
            m_Base = pCovered as Texture2D;
            m_Width = pCovered != null ? pCovered.width : DefaultCanvasSize;
            m_Height = pCovered != null ? pCovered.height : DefaultCanvasSize;
            m_Canvas = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
            m_Canvas.name = pProperty;
            Compose();
            if (pMaterial != null)
            {
                pMaterial.SetTexture(pProperty, m_Canvas);
            }
        }

        public TallenorMakeupBrush CurrentBrush { get; set; }

        public TallenorMakeupMask CurrentPaintMask { get; set; }

        public TallenorMakeupPattern CurrentPattern { get; set; }

        public MakeupStepType CurrentStepType { get; set; }

        public bool IsEraseMode { get; set; }

        /// <summary>Paints (or erases) on that layer from now on; a stroke ends here.</summary>
        public void SetCurrentCanvasLayer(int pLayer)
        {
            m_CurrentLayer = pLayer;
            PaintEnd();
        }

        /// <summary>Stamps the brush at the point (the mesh's texture coordinate), joined to the
        /// stroke's last point, and shows the result.</summary>
        public void Paint(Vector2 pPoint)
        {
            if (CurrentStepType == MakeupStepType.None || CurrentBrush == null || CurrentBrush.Size <= 0f)
            {
                return;
            }
            Color[] pLayer;
            if (!m_Layers.TryGetValue(m_CurrentLayer, out pLayer))
            {
                pLayer = new Color[m_Width * m_Height];
                m_Layers[m_CurrentLayer] = pLayer;
            }
            if (m_InStroke)
            {
                float pDx = (pPoint.x - m_LastPoint.x) * m_Width;
                float pDy = (pPoint.y - m_LastPoint.y) * m_Height;
                float pSpacing = System.Math.Max(1f, CurrentBrush.Size * StrokeSpacing);
                int pSteps = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Sqrt(pDx * pDx + pDy * pDy) / pSpacing));
                for (int i = 1; i <= pSteps; i++)
                {
                    float pT = (float)i / pSteps;
                    Stamp(pLayer, m_LastPoint + (pPoint - m_LastPoint) * pT);
                }
            }
            else
            {
                Stamp(pLayer, pPoint);
            }
            m_InStroke = true;
            m_LastPoint = pPoint;
            Compose();
        }

        /// <summary>Ends the stroke: the next point starts a new one.</summary>
        public void PaintEnd()
        {
            m_InStroke = false;
        }

        /// <summary>True when the current layer holds paint.</summary>
        public bool HavePaint
        {
            get
            {
                Color[] pLayer;
                if (!m_Layers.TryGetValue(m_CurrentLayer, out pLayer))
                {
                    return false;
                }
                foreach (Color pColor in pLayer)
                {
                    if (pColor.a > 0f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>Takes the paint off the current layer (the others keep theirs).</summary>
        public void ResetCurrentLayer()
        {
            m_Layers.Remove(m_CurrentLayer);
            PaintEnd();
            Compose();
        }

        /// <summary>Takes all paint off: the texture shows what it showed before the kit.</summary>
        public void Reset()
        {
            m_Layers.Clear();
            PaintEnd();
            Compose();
        }

        private void Stamp(Color[] pLayer, Vector2 pPoint)
        {
            float pSize = CurrentBrush.Size;
            float pLeft = pPoint.x * m_Width - pSize / 2f;
            float pBottom = pPoint.y * m_Height - pSize / 2f;
            int pX0 = Mathf.Max(0, Mathf.FloorToInt(pLeft));
            int pX1 = Mathf.Min(m_Width - 1, Mathf.CeilToInt(pLeft + pSize));
            int pY0 = Mathf.Max(0, Mathf.FloorToInt(pBottom));
            int pY1 = Mathf.Min(m_Height - 1, Mathf.CeilToInt(pBottom + pSize));
            for (int y = pY0; y <= pY1; y++)
            {
                float pBrushV = (y + 0.5f - pBottom) / pSize;
                if (pBrushV < 0f || pBrushV >= 1f)
                {
                    continue;
                }
                for (int x = pX0; x <= pX1; x++)
                {
                    float pBrushU = (x + 0.5f - pLeft) / pSize;
                    if (pBrushU < 0f || pBrushU >= 1f)
                    {
                        continue;
                    }
                    float pCanvasU = (x + 0.5f) / m_Width;
                    float pCanvasV = (y + 0.5f) / m_Height;
                    float pStrength = CurrentBrush.Strength(pBrushU, pBrushV);
                    if (CurrentPaintMask != null)
                    {
                        pStrength *= CurrentPaintMask.Pass(pCanvasU, pCanvasV);
                    }
                    if (pStrength <= 0f)
                    {
                        continue;
                    }
                    int i = y * m_Width + x;
                    if (IsEraseMode)
                    {
                        pLayer[i].a *= 1f - pStrength;
                    }
                    else if (CurrentPattern != null)
                    {
                        Color pColor = CurrentPattern.ColorAt(pCanvasU, pCanvasV, pBrushU, pBrushV);
                        pColor.a *= pStrength;
                        pLayer[i] = Over(pColor, pLayer[i]);
                    }
                }
            }
        }

        // The texture covered, then the layers from the lowest up.
        private void Compose()
        {
            var pPixels = new Color[m_Width * m_Height];
            if (m_Base != null)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        pPixels[y * m_Width + x] = m_Base.GetPixel(x * m_Base.width / m_Width, y * m_Base.height / m_Height);
                    }
                }
            }
            foreach (Color[] pLayer in m_Layers.Values)
            {
                for (int i = 0; i < pPixels.Length; i++)
                {
                    pPixels[i] = Over(pLayer[i], pPixels[i]);
                }
            }
            m_Canvas.SetPixels(pPixels);
            m_Canvas.Apply();
        }

        private static Color Over(Color pTop, Color pUnder)
        {
            float pAlpha = pTop.a + pUnder.a * (1f - pTop.a);
            if (pAlpha <= 0f)
            {
                return Color.clear;
            }
            float pUnderWeight = pUnder.a * (1f - pTop.a);
            return new Color((pTop.r * pTop.a + pUnder.r * pUnderWeight) / pAlpha,
                (pTop.g * pTop.a + pUnder.g * pUnderWeight) / pAlpha,
                (pTop.b * pTop.a + pUnder.b * pUnderWeight) / pAlpha,
                pAlpha);
        }
    }
}
