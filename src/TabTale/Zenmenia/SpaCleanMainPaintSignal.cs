/*
 * A signal carrying a spa category and a flag, whose two values match the types
 * SpaCleanMainPaintCommand injects.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class SpaCleanMainPaintSignal : Signal<AssetCategoryType, bool>
    {

    }
}
