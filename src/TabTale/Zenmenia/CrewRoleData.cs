using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One member of a dance crew, as DB/CrewConfig lists it: a girl or a boy, the clothes and
    /// make-up the member wears and the skin colour; a crew whose first member is locked must be
    /// unlocked before it is chosen.
    /// </summary>
    public class CrewRoleData
    {
        public bool isGirl;
        public List<string> allCloths = new List<string>();
        public List<string> allMakeupTools = new List<string>();
        public int colorIndex;
        public bool isLock;
    }
}
