/*
 * Rank line for the top three podium slots, and its Init only calls the base.
 */
using PeldeLix.Module.Rank;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Hub.Rank
{
	public class PodiumElement : RankLine
	{
		[SerializeField]
		private Text Complement;

		public override void Init(PeldeLixRank rank)
		{
			base.Init(rank);
		}
	}
}
