/*
 * Decides whether a linked shop item should unlock, using either a stored one-time flag or a
 * counter in the player's running or best stats JSON. checkUnlock reads progress through
 * getProgress, then either unlocks the item and queues its unlock animation or only refreshes its
 * UI. shopItem must be set first, through SetShopItem or ShopItem.Init. The static key helpers
 * cache each key's flag, read from DataCache, in a dictionary shared by all assets.
 */
using System.Collections.Generic;
using UnityEngine;

using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Tools.Utils;

namespace PeldeLix.Module.ShopLocal {
	[System.Serializable]
	[CreateAssetMenu (menuName = "Achievement", order = 2)]
	public class Achievement : ScriptableObject {
		[Tooltip("If used for time, it is in seconds.")]
		public int amount;
		public bool isAmountInTime;
		public string Description;
		public string category;
		public AchievementType type;

		[Header("One Time Achievement Only")]
		public string oneTimeAchievementKey;
		static Dictionary<string, bool> achievementsDone = new Dictionary<string, bool>();

		[HideInInspector]
		public ShopItem shopItem;

		public int getProgress() {
			if (type == AchievementType.Once) {
				return DataCache.GetInt(oneTimeAchievementKey, 0) == 0 ? 0 : 1;
			} else {
				// Best reads the stats saved under the best suffix, and any other non-Once type
				// reads the running totals.
				var stats = type == AchievementType.Best ? getStats(true) : getStats(false);
				if (stats[category] != null) {
					return stats[category].AsInt;
				}
			}
			return 0;
		}

		/// <summary>
		/// The default of -1 means the live progress is used; for example, amount 10 with progress
		/// 4 gives 0.4, and progress 15 clamps to 1.
		/// </summary>
		public float getPercentageOfProgression(float progress=-1f) {
			float val = progress != -1f ? progress : getProgress();
			return Mathf.Clamp(val / amount, 0f, 1f);
		}

		public void checkUnlock() {
			if (shopItem.unlocked) {
				return;
			}
			int currProgress = getProgress();
			// Once unlocks on any nonzero flag, while the other types need the stat to reach
			// amount; for example, amount 300 with stat 300 unlocks.
			if ((type != AchievementType.Once && currProgress >= amount) || (type == AchievementType.Once && currProgress > 0)) {
				shopItem.Unlock();
				shopItem.MarkToPlayUnlock();
			} else {
				shopItem.UpdateUI();
			}
		}
		
		public void SetShopItem(ShopItem item) {
			shopItem = item;
		}

		void OnValidate() {
			if (amount < 1) {
				amount = 1;
			}
			if (type == AchievementType.Once) {
				category = string.Empty;
			}
		}

		public virtual JSONObject getStats(bool bestStats) { 
			return PlayerStats.getStats(bestStats); 
		}

		public static bool checkAchievementKey(string key) {
			if (achievementsDone.ContainsKey(key)) {
				return achievementsDone[key];
			}
			var val = DataCache.GetInt(key, 0) != 0;
			achievementsDone[key] = val;
			return val;
		}

		public static void markAchivementKey(string key) {
			if (achievementsDone.ContainsKey(key) && achievementsDone[key]) {
				return;
			}
			DataCache.CacheValue(1, key);
			achievementsDone[key] = true;
			ShopManager.Instance.updateAllAchievements();
		}
	}
}
