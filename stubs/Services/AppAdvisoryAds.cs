// Stand-in for AppAdvisory's ads manager (AppAdvisory.Ads): no network; a rewarded video is always ready and watched to the end.
using System;

namespace AppAdvisory.Ads
{
    public class AdsManager
    {
        static AdsManager _instance;
        public static AdsManager instance => _instance ??= new AdsManager();
        public static AdsManager Instance => instance;
        public bool IsReadyRewardedVideo() => true;
        public void ShowRewardedVideo(Action<bool> callback) => callback(true);
    }
}
