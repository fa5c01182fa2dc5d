using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A crew member whose skin colour the player may pick: its group (GroundIndex), its side
    /// (directionIndex, 0 left, 1 right) and the colour shown, as its index on the colour bar
    /// (ColorIndex). The colour shown is kept as the member's own at init and at each
    /// RecordColors.
    /// </summary>
    public class CharacterColorControl : MonoBehaviour
    {
        public int GroundIndex;
        public int directionIndex;
        public int ColorIndex;

        private int m_RecordedColorIndex;

        public void init()
        {
            RecordColors();
        }

        public void RecordColors()
        {
            m_RecordedColorIndex = ColorIndex;
        }
    }
}
