using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// On a character's body: whether the character is one of the player's crew (the scenes that
    /// make a stand-in character set it false).
    /// </summary>
    public class GameAnimtorController : MonoBehaviour
    {
        public bool isCrew;
    }
}
