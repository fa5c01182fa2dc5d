using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A move on its way into a slot of the routine: it flies from the move button to the slot,
    /// which then takes the move's index, picture and advanced flag.
    /// </summary>
    public class DesignDanceEffectData
    {
        public Transform fromTrans;
        public Transform toTrans;
        public int targetIndex;
        public Texture2D targetImage;
        public int targetAnimIndex;
        public bool isAdvanced;
    }
}
