using RSG;
using UnityEngine.Advertisements;

namespace PeldeLix.Module.AdsCenter
{
	/// <summary>
	/// The framework's access to rewarded videos.
	/// </summary>
	public class AdsCenter
	{
		private const string rewardedPlacement = "rewardedVideo";

		public static string rewardedVideoFetchedNotification = "RewardedVideoFetchedNotification";
		public static AdsCenter Instance { get; private set; }
		public static bool IsInitialized { get; private set; }

		public bool IsRewardedReady { get { return Advertisement.IsReady(rewardedPlacement); } }

		public static void Init(float apkwatchCheckInterval = 0f, float displayNotYetAvailableDelay = 0f)
		{
			Instance = new AdsCenter();
			IsInitialized = true;
		}

		/// <summary>
		/// Resolves true when the video was watched to the end, false when it was skipped or failed.
		/// </summary>
		public IPromise<bool> DisplayRewarded()
		{
			var promise = new Promise<bool>();
			Advertisement.Show(rewardedPlacement, new ShowOptions { resultCallback = result => promise.Resolve(result == ShowResult.Finished) });
			return promise;
		}
	}
}
