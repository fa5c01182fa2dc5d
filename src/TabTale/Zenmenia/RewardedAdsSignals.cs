using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Asks for a rewarded video that unlocks the element.
    /// </summary>
    public class RequestRewardedAdsSignal : Signal<GameElementData> { }

    /// <summary>
    /// Whether the rewarded video was watched to its end, for the element that it was asked for.
    /// </summary>
    public class RewardedAdResultSignal : Signal<bool, GameElementData> { }
}
