using LitJson;

/// <summary>
/// Helpers of the in-house kit.
/// </summary>
public static class CCTool
{
    /// <summary>
    /// True when the JSON object holds the key; false for anything that is not an object.
    /// </summary>
    public static bool JSContainsKey(JsonData data, string key)
    {
        return data != null && data.IsObject && ((System.Collections.IDictionary)data).Contains(key);
    }
}
