using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One button of the salon's grids (DB/SalonItemConfig): a hairstyle, worn as
    /// modelName + "_" + colour index, or a colour, whose index ends the hair's id. A plain colour
    /// tints through "_Discolor"; a special one has materials of its own, named after the
    /// material and the colour index.
    /// </summary>
    public class SalonItemData
    {
        public SalonItemType type;
        public string iconName;
        public string subIconName;
        public string prefabsName;
        public string modelName;
        public string colorIndex;
        public Color color;
        public bool ChangeColorSpecial;
        public bool Islock;
        public bool useRvLock;
        public bool useRankLock;
        public int rankLevel;
    }
}
