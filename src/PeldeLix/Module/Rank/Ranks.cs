/*
 * Serves leaderboard pages from two caches: an in-memory dictionary keyed by game id and rank
 * type, backed by Cache.DataCache, which keeps entries across runs. SubGetRanks answers first-page
 * reads from cache when it holds ranks. Otherwise it posts to the server, appends the returned
 * page to the cached list and stores the caller's own rank under a separate "-mine" key. Send
 * posts a signed score and, on success, drops that game's cached lists so the next read refetches
 * them.
 */
using System.Collections.Generic;
using PeldeLix.Tools.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PeldeLix.Module.Rank {
	public static class Ranks{

		public static long CacheDuration = 1;
		public static Cache.TIME_UNIT CacheTimeUnit = Cache.TIME_UNIT.Days;

		static string CacheKey = "PeldeLixRanksCacheKeyForGame";
		/// <summary>
		/// AddToList extends the lists held here in place when more pages arrive.
		/// </summary>
		static Dictionary<string, List<PeldeLixRank>> dict = new Dictionary<string, List<PeldeLixRank>>();

		/// <summary>
		/// Key example: game 4, GLOBAL gives "PeldeLixRanksCacheKeyForGame4-GLOBAL"; game -1 gives
		/// "...-1-GLOBAL", so "no game" has its own entries.
		/// </summary>
		static string GetCacheKeyForGame(PELDELIX_RANKTYPE type, int gameId){
			return CacheKey + gameId.ToString () + "-" + type;
		}
		static string GetMyCacheKeyForGame(PELDELIX_RANKTYPE type, int gameId){
			return CacheKey + gameId.ToString () + "-" + type + "-mine";
		}
		/// <summary>
		/// Removes the GLOBAL, FRIENDS and MIXED lists for one game from both caches; the "-mine"
		/// entries are left as they are. The default -1 targets entries stored for requests without
		/// a game id.
		/// </summary>
		public static void ClearCache(short gameId = -1){
			Cache.DataCache.RemoveOne (GetCacheKeyForGame(PELDELIX_RANKTYPE.GLOBAL, gameId));
			dict.Remove (GetCacheKeyForGame(PELDELIX_RANKTYPE.GLOBAL, gameId));
			Cache.DataCache.RemoveOne (GetCacheKeyForGame(PELDELIX_RANKTYPE.FRIENDS, gameId));
			dict.Remove (GetCacheKeyForGame(PELDELIX_RANKTYPE.FRIENDS, gameId));
			Cache.DataCache.RemoveOne (GetCacheKeyForGame(PELDELIX_RANKTYPE.MIXED, gameId));
			dict.Remove (GetCacheKeyForGame(PELDELIX_RANKTYPE.MIXED, gameId));
		}

		/// <summary>
		/// Keeps the whole list in memory but persists at most its first 30 ranks: with 45 ranks
		/// loaded, all 45 stay in dict while only 30 come back after a restart.
		/// </summary>
		static void CacheList(List<PeldeLixRank> list, PELDELIX_RANKTYPE type, int gameId = -1){
			dict.Remove (GetCacheKeyForGame(type, gameId));
			dict.Add (GetCacheKeyForGame(type, gameId), list);

			List<PeldeLixRank> tmp = new List<PeldeLixRank>();
			for (int i = 0; i < 30 && i < list.Count; i++) {
				tmp.Add (list [i]);
			}
			Cache.DataCache.CacheList (tmp.ConvertAll<Libs.JSON.JSONBasedClass>(o => o), GetCacheKeyForGame(type, gameId), CacheDuration, CacheTimeUnit);
		}
		/// <summary>
		/// Position of the last cached rank, or 0 when the list is absent or empty; SubGetRanks
		/// reads it before appending a new page.
		/// </summary>
		static int GetLastPosition(PELDELIX_RANKTYPE type, int gameId = -1){
			string key = GetCacheKeyForGame (type, gameId);
			if (!dict.ContainsKey (key)) {
				return 0;
			}
			if (dict [key].Count == 0) {
				return 0;
			}
			return dict [key].Last ().position;
		}
		/// <summary>
		/// Appends without removing duplicates; when the key exists the cached list itself is
		/// extended, and CacheList then reinserts that same instance.
		/// </summary>
		static void AddToList(List<PeldeLixRank> list, PELDELIX_RANKTYPE type, int gameId = -1){
			string key = GetCacheKeyForGame(type, gameId);
			List<PeldeLixRank> cachedList;
			if (dict.ContainsKey (key)) {
				cachedList = dict [key];
			} else {
				cachedList = new List<PeldeLixRank> ();
			}
			foreach (PeldeLixRank r in list) {
				cachedList.Add (r);
			}
			CacheList (cachedList, type, gameId);
		}

		static void CacheMyRank(PeldeLixRank r, PELDELIX_RANKTYPE type, int gameId = -1){
			if (r == null) {
				return;
			}
			string key = GetMyCacheKeyForGame(type, gameId);
			List<PeldeLixRank> myList = new List<PeldeLixRank> ();
			myList.Add (r);

			dict.Remove (key);
			dict.Add (key, myList);

			Cache.DataCache.CacheList (myList.ConvertAll<Libs.JSON.JSONBasedClass>(o => o), key, CacheDuration, CacheTimeUnit);
		}
		/// <summary>
		/// A hit in DataCache is put into dict so later calls skip the persisted store; null means
		/// neither cache holds the key.
		/// </summary>
		static List<PeldeLixRank> GetCachedRanks(PELDELIX_RANKTYPE type, int gameId = -1){
			string key = GetCacheKeyForGame (type, gameId);
			if (dict.ContainsKey (key)) {
				return dict [key];
			}
			List <PeldeLixRank> l = Cache.DataCache.GetList<PeldeLixRank> (key);
			if (l != null) {
				dict.Add (key, l);
				return l;
			}
			return null;
		}
		static PeldeLixRank GetCachedMyRank(PELDELIX_RANKTYPE type, int gameId = -1){
			string key = GetMyCacheKeyForGame (type, gameId);
			if (dict.ContainsKey (key)) {
				var cdict = dict [key];
				if (cdict.Count > 0) {
					return cdict[0];
				}
			} else {
				List <PeldeLixRank> l = Cache.DataCache.GetList<PeldeLixRank> (key);
				if (l != null && l.Count > 0) {
					dict.Add (key, l);
					return l[0];
				}
			}
			return null;
		}

		/// <summary>
		/// The key from Encryption.Encrypt is built from the score and the same timestamp sent with
		/// it; gameID is sent only when it is zero or more.
		/// </summary>
		public static RSG.IPromise<RankResponse> Send(int score, short gameID = -1){
			var json = new Libs.JSON.JSONObject ();
			json.Add ("score", score);

			double timestamp = PeldeLix.Module.Cache.DataCache.GetTimeStamp ();
			json.Add ("timestamp", timestamp);

			string secure = API.Encryption.Encrypt (score, timestamp);
			json.Add ("scoreKey", secure);

			if (gameID >= 0) {
				json.Add ("gameID", (int)gameID);
			}
			RSG.Promise<RankResponse> request = new RSG.Promise<RankResponse> ();

			API.Request
			.Post ("/score/send", json)
			.ThenInMainThread (js => {
				ClearCache(gameID);
				request.Resolve(new RankResponse(js, 0));

			}).Catch(error => {
					request.Reject(error);
				});
			return request;
		}

		public static  RSG.IPromise<RankResponse> GetRanks(short gameId = -1, string startIndex = null){
			return SubGetRanks ("/score/get/ranks", PELDELIX_RANKTYPE.MIXED, gameId, startIndex);
		}
		public static  RSG.IPromise<RankResponse> GetGlobalRanks(short gameID = -1, string startIndex = null){
			return SubGetRanks ("/score/get/ranks/global", PELDELIX_RANKTYPE.GLOBAL, gameID, startIndex);
		}
		public static  RSG.IPromise<RankResponse> GetFriendsRanks(short gameID = -1, string startIndex = null){
			return SubGetRanks ("/score/get/ranks/friends", PELDELIX_RANKTYPE.FRIENDS, gameID, startIndex);
		}

		static RSG.IPromise<RankResponse> SubGetRanks(string route,  PELDELIX_RANKTYPE type, short gameID = -1, string startIndex = null){
			RSG.Promise<RankResponse> request = new RSG.Promise<RankResponse> ();

			List<PeldeLixRank> list = GetCachedRanks (type, gameID);
			PeldeLixRank myRank = GetCachedMyRank (type, gameID);
			// A first-page request (startIndex null) is answered from cache when its list holds
			// ranks, and the cached own rank may be null. Any startIndex, or an absent or empty
			// list, goes to the server.
			if (startIndex == null && list != null && list.Count > 0) {
				request.Resolve (new RankResponse (list, myRank));
			} else {
				Libs.JSON.JSONObject json = new Libs.JSON.JSONObject ();
				if (gameID >= 0) {
					json.Add ("gameID", (int)gameID);
				}
				if (startIndex != null) {
					json.Add ("startIndex", startIndex);
				}
				API.Request
				.Post (route, json)
				.Then (js => {
					// GetLastPosition must run before AddToList so it reports the end of the
					// earlier pages: with positions 1 to 30 cached, 30 is passed in and the new
					// page is then appended after them.
					RankResponse r = new RankResponse (js, GetLastPosition(type, gameID));
					AddToList (r.RankList, type, gameID);
					CacheMyRank (r.MyRank, type, gameID);
					request.Resolve (r);

				})
				.Catch(error => {
					request.Reject(error);
				});

			}
			return request;
		}
	}
}
