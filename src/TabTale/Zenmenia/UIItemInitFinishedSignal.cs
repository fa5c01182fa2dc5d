using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// An item button of a category is done with (its grid is rebuilt or the scene goes). Carries
    /// the item's category.
    /// </summary>
    public class UIItemInitFinishedSignal : Signal<AssetCategoryType> { }
}
