using PeldeLix.API;
using PeldeLix.Libs.JSON;
using RSG;

namespace PeldeLix.Module.Rank
{
	/// <summary>
	/// Leaderboard pages from the backend. A page starts after the cursor it is given: the page
	/// index of the last line received (RankResponse.LastPageIndex); null asks for the first page.
	/// </summary>
	public static class Ranks
	{
		public static IPromise<RankResponse> GetGlobalRanks(string pageIndex = null)
		{
			return GetRanks("/rank/get/global", pageIndex);
		}

		/// <summary>
		/// The same page for the player and their friends only.
		/// </summary>
		public static IPromise<RankResponse> GetFriendsRanks(string pageIndex = null)
		{
			return GetRanks("/rank/get/friends", pageIndex);
		}

		private static IPromise<RankResponse> GetRanks(string route, string pageIndex)
		{
			JSONObject param = new JSONObject();
			if (pageIndex != null)
				param.Add("page_index", pageIndex);
			return Request.Post(route, param).Then(response => new RankResponse(response.Data, pageIndex));
		}
	}
}
