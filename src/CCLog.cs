using UnityEngine;

/// <summary>
/// The in-house messages to the player.
/// </summary>
public static class CCLog
{
    /// <summary>
    /// Shows a short message for the given seconds (the host draws nothing, so it is logged).
    /// </summary>
    public static void ShowPopMsg(string pMessage, float pSeconds)
    {
        Debug.Log(string.Format("PopMsg ({0} s): {1}", pSeconds, pMessage));
    }
}
