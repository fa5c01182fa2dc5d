using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A spa category was chosen: the plate shows that category's tools and hides the others.
    /// Carries whether the plate shows, and the category.
    /// </summary>
    public class ShowOrHideSpaPlateSignal : Signal<bool, AssetCategoryType> { }
}
