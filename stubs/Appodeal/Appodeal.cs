// Stand-in for the Appodeal ads SDK for Unity: there is no ad network here, so an initialized ad type is always loaded and a
// rewarded video "plays" at once, rewarding its listener (1, "reward"). A plain stand-in: it keeps the initialized types and the
// listener; it shows nothing, fetches nothing and has no cooldowns or frequency caps.
namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoFinished(double amount, string name);
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        private static int initialized;
        private static IRewardedVideoAdListener rewardedListener;

        public static void initialize(string appKey, int adTypes)
        {
            initialized |= adTypes;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedListener = listener;
        }

        public static bool isLoaded(int adTypes)
        {
            return adTypes != 0 && (initialized & adTypes) == adTypes;
        }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes))
            {
                return false;
            }
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                // The reward is given inside show, before it returns, not later as the real SDK
                // does.
                rewardedListener?.onRewardedVideoFinished(1, "reward");
            }
            return true;
        }

        public static void Reset()
        {
            initialized = 0;
            rewardedListener = null;
        }
    }
}
