using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One step of make-up as a paint kit takes it: the step, the canvas layer it paints, the
    /// brush's shape (and the shape that would erase it), where on the face it may go, and the
    /// colours it lays, spread as the fill mode says.
    /// </summary>
    public class MakeupStepData
    {
        public MakeupStepType stepType { get; set; }

        public int layerId { get; set; }

        public Texture2D brushMask { get; set; }

        public Texture2D eraseMask { get; set; }

        public Texture2D canvasMask { get; set; }

        public Texture2D patternMask { get; set; }

        public TallenorMakeupPattern.FillMode patternFillMode { get; set; }
    }
}
