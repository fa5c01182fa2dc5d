using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Asks for a rewarded ad for the element; the answer comes as RewardedAdResultSignal.
    /// </summary>
    public class RequestRewardedAdsSignal : Signal<GameElementData> { }

    /// <summary>
    /// Whether the rewarded ad asked for the element was watched to the end.
    /// </summary>
    public class RewardedAdResultSignal : Signal<bool, GameElementData> { }
}
