using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One member of a crew group: a girl or a boy, the clothes and make-up it wears (asset
    /// names) and its skin colour.
    /// </summary>
    public class CrewRoleData
    {
        public bool isGirl;
        public int colorIndex;
        public List<string> allCloths = new List<string>();
        public List<string> allMakeupTools = new List<string>();
    }
}
