using System.Collections;
using RSG;
using UnityEngine;
using UnityEngine.Advertisements;
using PeldeLix.Module.Notification;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Module.AdsCenter
{
	/// <summary>
	/// The framework's access to rewarded videos.
	/// </summary>
	public class AdsCenter
	{
		private const string gameId = "YOUR_UNITY_ADS_GAME_ID";
		private const string rewardedPlacement = "rewardedVideo";

		public static string rewardedVideoFetchedNotification = "RewardedVideoFetchedNotification";
		public static AdsCenter Instance { get; private set; }
		public static bool IsInitialized { get; private set; }

		public bool IsRewardedReady { get { return Advertisement.IsReady(rewardedPlacement); } }

		/// <summary>
		/// Initialises the ads service, then checks every apkwatchCheckInterval seconds (real time;
		/// 0: every frame) whether a rewarded video is ready, and tells each change with
		/// rewardedVideoFetchedNotification. displayNotYetAvailableDelay is kept for callers: this
		/// module shows no message of its own.
		/// </summary>
		public static void Init(float apkwatchCheckInterval = 1f, float displayNotYetAvailableDelay = 0f)
		{
			Instance = new AdsCenter();
			IsInitialized = true;
			Advertisement.Initialize(gameId);
			MainThreadExecutor.executeCoroutine(Instance.watchRewarded(apkwatchCheckInterval));
		}

		IEnumerator watchRewarded(float checkInterval)
		{
			bool ready = false;
			float nextCheck = 0f;
			while (true)
			{
				if (Time.unscaledTime >= nextCheck)
				{
					nextCheck = Time.unscaledTime + checkInterval;
					if (IsRewardedReady != ready)
					{
						ready = !ready;
						NotificationCenter.Default.SetValueAndForceNotify(rewardedVideoFetchedNotification, ready);
					}
				}
				yield return null;
			}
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
