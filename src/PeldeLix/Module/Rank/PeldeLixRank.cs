/*
 * Holds one ranking entry (user id, user name, best score, rank and page index), taken from a JSON
 * object or from plain values. The JSON constructor reads the keys and chains into the value
 * constructor, which fills the properties through the private Init. The public Init(JSONObject)
 * refills an existing instance from the same keys.
 */
using PeldeLix.Libs.JSON;
using System;

namespace PeldeLix.Module.Rank
{

	public class PeldeLixRank : JSONBasedClass
	{
		private JSONObject json;

		public PeldeLixRank() : base()
		{

		}

		public PeldeLixRank(JSONObject json) : this(json["user_id"].AsString,
												  json["username"].AsString,
													json["best_score"].AsInt,
													json["rank"].AsInt,
													json["page_index"].AsString)
		{
			// Only this constructor stores the source object, so ToJSON returns null for instances
			// built any other way.
			this.json = json;
		}

		public PeldeLixRank(string userId,
											string userName,
											int score,
											int position,
											string pageIndex)
		{
			Init(userId, userName, score, position, pageIndex);
		}

		public string userId { get; private set; }
		public string userName { get; private set; }
		public int score { get; private set; }
		public int position { get; private set; }
		public string pageIndex { get; private set; }

		/// <summary>
		/// Reads the stored integer as a fixed-point number: 12345 with the default 3 digits gives
		/// 12.345.
		/// </summary>
		public double ScoreDouble(int nbDigits = 3)
		{			
			var result = (double)score;
			result /= Math.Pow(10, nbDigits);

			return result;
		}

		private void Init(string userId, string userName, int score, int position, string pageIndex)
		{
			this.userId = userId;
			this.userName = userName;
			this.score = score;
			this.position = position;
			this.pageIndex = pageIndex;
		}

		public void Init(JSONObject json)
		{
			Init(json["user_id"].AsString,
					 json["username"].AsString,
					 json["best_score"].AsInt,
					 json["rank"].AsInt,
					 json["page_index"].AsString);
		}

		public JSONObject ToJSON()
		{
			return json;
		}

		public override string ToString()
		{
			return string.Format("[PeldeLixRank: userId={0}, userName={1}, score={2}, position={3}, pageIndex={4}]", userId, userName, score, position, pageIndex);
		}
	}

}
