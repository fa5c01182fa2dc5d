using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The hub's pointing arrow (the select-role arrow); its bobbing is in its own animation, so
    /// showing or hiding the object is all that its users do.
    /// </summary>
    public class ArrowAnimControl : MonoBehaviour
    {
    }
}
