using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Calls into the Android side of the device.
    /// </summary>
    public static class TallenorCommonAndroid
    {
        /// <summary>The device's locale, such as "en_US" or "zh_CN".</summary>
        public static string GetCurrentLanguage()
        {
            using (var locale = new AndroidJavaClass("java.util.Locale"))
            {
                AndroidJavaObject current = locale.CallStatic<AndroidJavaObject>("getDefault");
                return current.Call<string>("toString");
            }
        }
    }
}
