using System;
using System.Collections.Generic;
using PeldeLix.API.NET;

namespace PeldeLix.Module.Rank
{
	/// <summary>
	/// A page of ranks and the player's own rank.
	/// </summary>
	public class RankResponse
	{
		public List<PeldeLixRank> RankList { get; private set; }
		public PeldeLixRank MyRank { get; private set; }

		public RankResponse(APIResponse response, int lastPosition)
		{
			throw new NotImplementedException();
		}

		public RankResponse(List<PeldeLixRank> ranks, PeldeLixRank myRank)
		{
			RankList = ranks;
			MyRank = myRank;
		}
	}
}
