using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The make-up scene's tool tips (art), which the scene's manager holds.
    /// </summary>
    public class GameToolTipsController : MonoBehaviour
    {
    }
}
