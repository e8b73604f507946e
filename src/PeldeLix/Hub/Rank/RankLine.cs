/*
 * Fills one leaderboard row with the position, name and score. It colors them by rank and by
 * whether the row belongs to the signed-in user.
 */
using PeldeLix.API;
using PeldeLix.Module.Rank;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Hub.Rank
{
	

	[System.Serializable]
	public class RankLineFields
	{
		public Image Profile;
		public Text UserName;
		public Text Score;
		public Text Position;
	}


	[System.Serializable]
	public class Colors
	{
		[SerializeField]
		internal Color Gold;
		[SerializeField]
		internal Color Grey;
		[SerializeField]
		internal Color Coper;
		[SerializeField]
		internal Color MySelf;


		/// <summary>
		/// The user's own row overrides the position color. Positions 1, 2 and 3 get gold, grey and
		/// copper, and all others get grey.
		/// </summary>
		public Color GetColor(int position, bool me = false)
		{
			if (me)
				return MySelf;
			switch (position)
			{
				case 1:
					return Gold;
				case 2:
					return Grey;
				case 3:
					return Coper;
				default:
					return Grey;
			}

		}
	}

	public class RankLine : MonoBehaviour
	{
		[SerializeField]
		private RankLineFields Fields;

		[SerializeField]
		private Colors colors;

		public virtual void Init(PeldeLixRank rank)
		{
			// A row counts as the user's own when its user id equals the current session id.
			bool me = rank.userId == SDK.Instance.Account.Session.Id;
			Fields.Position.text = rank.position.ToString();
			Fields.Position.color = colors.GetColor(rank.position, me);

			Fields.UserName.text = rank.userName;
			Fields.UserName.color = me ?colors.MySelf : colors.Grey;

			Fields.Score.text = rank.score.ToString();
			// The score is always gold, whatever the position.
			Fields.Score.color = colors.Gold;
		}
	}
}
