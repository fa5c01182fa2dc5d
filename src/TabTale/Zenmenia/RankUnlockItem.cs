using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// An item that a league unlocks, as the rank-up popup shows it: an asset of the catalogue (its
    /// id), or an icon at a Resources path (a material or a texture), placed with its scale and
    /// turn.
    /// </summary>
    public class RankUnlockItem
    {
        public string iconPath = string.Empty;
        public bool isTallenorAssets;
        public bool isMatIcon;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulr = Vector3.zero;
    }
}
