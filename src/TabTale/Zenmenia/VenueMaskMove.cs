using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A moving mask of a stage venue (its motion is the venue's art); a replayed show removes it
    /// from its copies of the venues.
    /// </summary>
    public class VenueMaskMove : MonoBehaviour
    {
    }
}
