/*
 * Loads, saves and updates a JSON object of integer stats in DataCache, with running values under
 * one key and best values under that key plus a suffix. Each setter reads the whole object,
 * changes one entry and writes the whole object back.
 */
using UnityEngine;

using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.ShopLocal {
	public class PlayerStats {
		public static string saveKey = "PlayerStatsKey";
		public static string saveBestSuffix ="_Best";
		
		public static JSONObject getStats(bool best=false) {
			return DataCache.GetJSONObject(saveKey + (best ? saveBestSuffix : string.Empty)) ?? new JSONObject();
		}

		public static void saveStats(JSONObject stats, bool best=false) {
			DataCache.CacheJSONObject(stats, saveKey + (best ? saveBestSuffix : string.Empty));
		}

		public static void setStatsValue(int val, string key, bool best=false) {
			var stats = getStats(best);
			stats[key] = new JSONNumber(val);
			saveStats(stats, best);
		}

		public static void incrementStatsValue(int val, string key, bool best=false) {
			var stats = getStats(best);
			int oldVal = 0;
			var nbObj = stats[key];
			if (nbObj != null) {
				oldVal = nbObj.AsInt;
			}
			stats[key] = new JSONNumber(val + oldVal);
			saveStats(stats, best);
		}
	}
}
