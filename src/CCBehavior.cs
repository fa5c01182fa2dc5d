using UnityEngine;

/// <summary>
/// The in-house kit's marker behaviour, put on an object to carry its information.
/// </summary>
public class CCBehavior : MonoBehaviour
{
}
