using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Marks a crew member whose skin colour the player may pick; the cover page only adds it.
    /// </summary>
    public class CharacterColorControl : MonoBehaviour
    {
    }
}
