using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Keeps a character's shadow on the ground under it: under the body as it moves, at the
    /// height of the character's root, moved by offsetPos.
    /// </summary>
    public class GamePlayerShadowController : MonoBehaviour
    {
        public Transform shadow;

        public Vector3 offsetPos { get; set; }

        void LateUpdate()
        {
            Vector3 feet = transform.position;
            float ground = transform.parent == null ? feet.y : transform.parent.position.y;
            shadow.position = new Vector3(feet.x, ground, feet.z) + offsetPos;
        }
    }
}
