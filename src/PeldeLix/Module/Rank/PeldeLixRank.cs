using System;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Account;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PeldeLix.Module.Rank{
	/// <summary>
	/// Score info retrieved when getting ranks
	/// </summary>
	public class PeldeLixRank : Libs.JSON.JSONBasedClass{


		/// <summary>
		/// Needed for creating instances from cache, which fills them through Init(JSONObject).
		/// </summary>
		public PeldeLixRank(){}
		/// <summary>
		/// Used to convert JSON as PeldeLixRank
		/// </summary>
		public PeldeLixRank(JSONObject json) : this(json ["user_id"].AsString, json ["username"].AsString, json ["best_score"].AsInt, json ["rank"].AsInt, json ["page_index"].AsString) {
			this.json = json;
		}

		private JSONObject json;
		public PeldeLixRank(string userId, string userName, int score, int position, string pageIndex)
		{
			this.Init (userId, userName, score, position, pageIndex);
		}
		public string userId { get; private set;}
		public string userName { get; private set;}
		public int score { get; private set;}
		public int position { get; private set;}
		public string pageIndex { get; private set;}
		/// <summary>
		/// Scores are stored as integers scaled by 10^nbDigits, e.g. 12345 with 3 digits gives
		/// 12.345.
		/// </summary>
		public double ScoreDouble(int nbDigits = 3){
			double dScore = score;
			return dScore / System.Math.Pow (10, nbDigits);
		}
		private void Init(string userId, string userName, int score, int position, string pageIndex)
		{
			this.userId = userId;
			this.userName = userName;
			this.score = score;
			this.position = position;
			this.pageIndex = pageIndex;
		}
		/// <summary>
		/// Fills the rank from its JSON and keeps it, so ToJSON writes it back.
		/// </summary>
		public void Init(JSONObject json)
		{
			this.json = json;
			this.Init (json ["user_id"].AsString, json ["username"].AsString, json ["best_score"].AsInt, json ["rank"].AsInt, json ["page_index"].AsString);
		}
		/// <summary>
		/// Returns null on an instance built from its fields.
		/// </summary>
		public JSONObject ToJSON ()
		{
			return json;
		}

		// Basic ToString method, mainly for debug purpose
		public override string ToString ()
		{
			return string.Format ("[PeldeLixRank: userId={0}, userName={1}, score={2}, position={3}, pageIndex={4}]", userId, userName, score, position, pageIndex);
		}
	}
}
