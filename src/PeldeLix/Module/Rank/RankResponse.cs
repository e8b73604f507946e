using PeldeLix.Libs.JSON;
using System.Collections.Generic;

namespace PeldeLix.Module.Rank
{
	/// <summary>
	/// One page of the leaderboard with the player's own line; MyRank is null when the answer has
	/// none, and its position 0 when the player is unranked.
	/// </summary>
	public class RankResponse
	{
		public List<PeldeLixRank> RankList { get; private set; }
		public PeldeLixRank MyRank { get; private set; }
		public string LastPageIndex { get; private set; }

		/// <summary>
		/// LastPageIndex is the page index of the page's last line, or the cursor asked with when
		/// the page is empty.
		/// </summary>
		public RankResponse(JSONObject json, string pageIndex)
		{
			RankList = new List<PeldeLixRank>();
			foreach (JSONNode node in json["ranks"].AsArray)
			{
				RankList.Add(new PeldeLixRank(node.AsObject));
			}
			JSONObject me = json["my_rank"].AsObject;
			MyRank = me == null ? null : new PeldeLixRank(me);
			LastPageIndex = RankList.Count == 0 ? pageIndex : RankList[RankList.Count - 1].pageIndex;
		}
	}
}
