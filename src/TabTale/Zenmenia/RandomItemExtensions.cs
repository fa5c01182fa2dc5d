using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Picking at random from a collection.
    /// </summary>
    public static class RandomItemExtensions
    {
        /// <summary>
        /// One item of the array, each as likely; the default value for an empty array.
        /// </summary>
        public static T GetRandomItem<T>(this T[] pItems)
        {
            if (pItems == null || pItems.Length == 0)
            {
                return default(T);
            }
            return pItems[Random.Range(0, pItems.Length)];
        }
    }
}
