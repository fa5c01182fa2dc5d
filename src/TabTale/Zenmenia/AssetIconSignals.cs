using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Asks for an asset's icon.
    /// </summary>
    public class RequestAssetIconSignal : Signal<TallenorAssetData> { }

    /// <summary>
    /// Answers the asset whose icon was asked for.
    /// </summary>
    public class ResultAssetIconSignal : Signal<TallenorAssetData> { }
}
