using System.Collections.Generic;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.Rank
{
	/// <summary>
	/// A page of ranks and the player's own rank.
	/// </summary>
	public class RankResponse
	{
		public List<PeldeLixRank> RankList { get; private set; }
		public PeldeLixRank MyRank { get; private set; }

		/// <summary>
		/// Reads the answer's "ranks", numbered on from lastPosition, and "mine", the player's own
		/// rank, when the player has one.
		/// </summary>
		public RankResponse(APIResponse response, int lastPosition)
		{
			RankList = new List<PeldeLixRank>();
			foreach (JSONNode node in response.Data["ranks"].AsArray.Children)
			{
				JSONObject rank = node.AsObject;
				rank["rank"] = ++lastPosition;
				RankList.Add(new PeldeLixRank(rank));
			}
			if (response.Data["mine"] != null)
				MyRank = new PeldeLixRank(response.Data["mine"].AsObject);
		}

		public RankResponse(List<PeldeLixRank> ranks, PeldeLixRank myRank)
		{
			RankList = ranks;
			MyRank = myRank;
		}
	}
}
