using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The items of one asset category in the catalogue, in the catalogue's order.
    /// </summary>
    public class TallenorDressCategoryConfigHolder
    {
        public List<TallenorAssetsHolder> assetsHolderList = new List<TallenorAssetsHolder>();
    }
}
