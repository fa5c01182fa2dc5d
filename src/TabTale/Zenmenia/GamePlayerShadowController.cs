using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The shadow under a character: it lies at the character's feet, raised by offsetPos (a scene
    /// lifts it a little above its floor).
    /// </summary>
    public class GamePlayerShadowController : MonoBehaviour
    {
        public Vector3 offsetPos = Vector3.zero;
    }
}
