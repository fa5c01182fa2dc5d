using strange.extensions.command.impl;
using TabTale.Publishing;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Shows a rewarded ad for the element asked and answers with RewardedAdResultSignal whether
    /// it was watched to the end.
    /// </summary>
    public class RequestRewardedAdsCommand : Command
    {
        [Inject]
        public GameElementData elementData { get; set; }

        [Inject]
        public IRewardedAds rewardedAds { get; set; }

        [Inject]
        public RewardedAdResultSignal resultSignal { get; set; }

        public override void Execute()
        {
            // Kept until the ad has closed, which may be later than this call.
            Retain();
            rewardedAds.ShowAd(OnAdClosed);
        }

        private void OnAdClosed(bool pWatched)
        {
            resultSignal.Dispatch(pWatched, elementData);
            Release();
        }
    }
}
