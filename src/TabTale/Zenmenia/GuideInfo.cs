/*
 * One guide step's data, read by ShowGuide: hand position, mirroring, mask and dialog.
 */
namespace TabTale.Zenmenia
{
    using UnityEngine;

    public class GuideInfo
    {
        public Vector3 GuidePositon;
        public bool needShowMask;
        public bool needShowDialog;
        public string diaologTextKey;
        public int guideDir;
    }
}
