using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// A copy of the prefab as a child of the parent, keeping the prefab's name and its local
    /// placement.
    /// </summary>
    public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
    {
        GameObject child = Object.Instantiate(pPrefab);
        child.name = pPrefab.name;
        child.transform.SetParent(pParent.transform, false);
        child.layer = pParent.layer;
        return child;
    }

    /// <summary>
    /// The width and height of the world that the camera sees at that distance.
    /// </summary>
    public static Vector2 GetSceneSize(Camera pCamera, float pDistance)
    {
        Vector3 min = pCamera.ScreenToWorldPoint(new Vector3(0, 0, pDistance));
        Vector3 max = pCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, pDistance));
        return new Vector2(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
    }

    public static IEnumerable<Transform> GetChildren(this Transform pParent)
    {
        return pParent.Cast<Transform>();
    }

    public static void RemoveAllChildren(this Transform pParent)
    {
        foreach (Transform child in pParent.GetChildren().ToList())
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static float GetWidth(this RectTransform pRect)
    {
        return pRect.rect.width;
    }

    public static float GetHeight(this RectTransform pRect)
    {
        return pRect.rect.height;
    }

    public static void SetWidth(this RectTransform pRect, float pWidth)
    {
        pRect.sizeDelta = new Vector2(pWidth, pRect.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform pRect, float pHeight)
    {
        pRect.sizeDelta = new Vector2(pRect.sizeDelta.x, pHeight);
    }

    public static void SetSize(this RectTransform pRect, Vector2 pSize)
    {
        pRect.sizeDelta = pSize;
    }
}
