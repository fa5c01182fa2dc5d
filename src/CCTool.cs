using LitJson;
using UnityEngine;

/// <summary>
/// Helpers of the in-house kit, with the extension methods on engine types.
/// </summary>
public static class CCTool
{
    /// <summary>
    /// The first descendant of that name, active or not, depth first; with pRecursive false,
    /// only the direct children are searched.
    /// </summary>
    public static Transform FindNode(this Transform pParent, string pName, bool pRecursive)
    {
        foreach (Transform child in pParent)
        {
            if (child.name == pName)
            {
                return child;
            }
            Transform found = pRecursive ? child.FindNode(pName, true) : null;
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// True when the JSON object holds the key; false for anything that is not an object.
    /// </summary>
    public static bool JSContainsKey(JsonData data, string key)
    {
        return data != null && data.IsObject && ((System.Collections.IDictionary)data).Contains(key);
    }
}
