using System;
using RSG;

namespace PeldeLix.Module.AdsCenter
{
	/// <summary>
	/// The framework's access to rewarded videos.
	/// </summary>
	public class AdsCenter
	{
		public static string rewardedVideoFetchedNotification = "RewardedVideoFetchedNotification";
		public static AdsCenter Instance { get; private set; }
		public static bool IsInitialized { get; private set; }

		public bool IsRewardedReady { get { throw new NotImplementedException(); } }

		public static void Init(float apkwatchCheckInterval = 0f, float displayNotYetAvailableDelay = 0f)
		{
			throw new NotImplementedException();
		}

		public IPromise<bool> DisplayRewarded()
		{
			throw new NotImplementedException();
		}
	}
}
