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
		public static IPromise<RankResponse> GetGlobalRanks(string pageColor = null)
		{
			return GetRanks("/rank/get/global", pageColor);
		}

		/// <summary>
		/// The same page for the player and their friends only.
		/// </summary>
		public static IPromise<RankResponse> GetFriendsRanks(string pageColor = null)
		{
			return GetRanks("/rank/get/friends", pageColor);
		}

		private static IPromise<RankResponse> GetRanks(string route, string pageColor)
		{
			JSONObject param = new JSONObject();
			if (pageColor != null)
				param.Add("page_index", pageColor);
			return Request.Post(route, param).Then(response => new RankResponse(response.Data, pageColor));
		}
	}
}
