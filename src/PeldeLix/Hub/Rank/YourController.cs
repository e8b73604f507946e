/*
 * Shows the user's own rank row only when the response has one with a nonzero position, and hides
 * it otherwise.
 */
using PeldeLix.Module.Rank;
using UnityEngine;

namespace PeldeLix.Hub.Rank
{
	public class YourController : MonoBehaviour
	{
		[SerializeField]
		private RankLine yourLine;

		public void Init(RankResponse response)
		{
			this.gameObject.SetActive(response.MyRank != null && response.MyRank.position != 0);
			if (response.MyRank == null || response.MyRank.position == 0)
				return;

			yourLine.Init(response.MyRank);
		}
	}
}
